/*
 * Fires one rocket from every rack, each at a randomly chosen enemy, whenever its Character
 * reports enemies and the reload time has elapsed. The turret stays idle while its Building is
 * still under construction.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissileTurret : MonoBehaviour {

    public GameObject Rocket;
    public List<Transform> RocketRacks;

    float TimeFired;
    public float ReloadTime = 1.0f;

    void Start()
    {
        // Starting at ReloadTime allows the first volley as soon as an enemy appears.
        TimeFired = ReloadTime;
    }

    void Update()
    {
        Building building = GetComponent<Building>();

        if (building.IsBuilding)
            return;

        Character character = GetComponent<Character>();
        List<GameObject> enemies = character.GetEnemies();
        if (enemies.Count > 0 && TimeFired >= ReloadTime)
        {
            foreach (Transform rack in RocketRacks)
            {
                GameObject rocket = (GameObject)Instantiate(Rocket, rack.position + rack.forward * 0.5f, rack.rotation);

                GameObject enemy = enemies[Random.Range(0, enemies.Count)];

                Rocket rocketComp = rocket.GetComponent<Rocket>();
                rocketComp.Init(enemy.transform, rocket.transform.forward * 10.0f,
                   -enemy.transform.up * 10.0f, character.Team, true);
            }

            TimeFired = 0.0f;
        }

        // The timer keeps counting while no enemies are present, so a turret that has waited fires
        // at once.
        TimeFired += Time.deltaTime;
    }
}
