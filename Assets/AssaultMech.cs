/*
 * Drives an assault mech's weapons through public methods that take int flags. The two
 * muzzle-flash setters show or hide a flash with a random spin and scale. When showing a flash,
 * they also deal damage through Character.SendDamage and play the shot sound. FireRockets launches
 * one rocket per rack at a random enemy; for each rocket there is a chance it homes on the main
 * camera instead and tells the Tutorial. Start looks up the flash objects once, so the setters
 * depend on those children existing.
 */
using UnityEngine;
using System.Collections.Generic;

public class AssaultMech : MonoBehaviour 
{
    public GameObject Rocket;
    public AudioClip ShootSound;
    public List<Transform> RocketRacks;

    private GameObject LeftMF;
    private GameObject RightMF;

    // Use this for initialization
    void Start()
    {
        Transform left = Utils.GetChild(transform, "MuzzleFlashLeft", true);
        if (left)
        {
            LeftMF = left.gameObject;
        }
        Transform right = Utils.GetChild(transform, "MuzzleFlashRight", true);
        if (right)
        {
            RightMF = right.gameObject;
        }
    }

    /// <summary>
    /// Any nonzero value shows the flash; spin and scale are randomized even when it is being
    /// hidden.
    /// </summary>
    public void SetLeftMFVisible(int visible)
    {
        LeftMF.SetActive(visible != 0);
        Vector3 rot = LeftMF.transform.rotation.eulerAngles;
        rot.z = Random.Range(0, 360);
        LeftMF.transform.rotation = Quaternion.Euler(rot);
        // The integer range gives 7 to 11, so the scale is 0.7 to 1.1.
        float rnd = Random.Range(7, 12) / 10.0f;
        LeftMF.transform.localScale = new Vector3(rnd, rnd, rnd);

        if (visible != 0)
        {
            Character ch = GetComponent<Character>();
            ch.SendDamage();
            AudioSource.PlayClipAtPoint(ShootSound, this.transform.position);
        }
    }

    /// <summary>
    /// Mirrors SetLeftMFVisible for the right flash, with the same damage and sound on showing.
    /// </summary>
    public void SetRightMFVisible(int visible)
    {
        RightMF.SetActive(visible != 0);
        Vector3 rot = RightMF.transform.rotation.eulerAngles;
        rot.z = Random.Range(0, 360);
        RightMF.transform.rotation = Quaternion.Euler(rot);
        float rnd = Random.Range(7, 12) / 10.0f;
        RightMF.transform.localScale = new Vector3(rnd, rnd, rnd);

        if (visible != 0)
        {
            Character ch = GetComponent<Character>();
            ch.SendDamage();
            AudioSource.PlayClipAtPoint(ShootSound, this.transform.position);
        }
    }

    public void FireRockets()
    {
        Character ch = GetComponent<Character>();
        List<GameObject> enemies = ch.GetEnemies();
        // With no enemies, no rockets are spawned at all.
        if (enemies.Count == 0)
        {
            return;
        }
        
        foreach (Transform RocketRack in RocketRacks)
        {
            // Rockets appear half a unit behind each rack, pointing along it.
            GameObject go = (GameObject)Instantiate(this.Rocket, RocketRack.position - RocketRack.forward * 0.5f, RocketRack.rotation);
            Rocket rc = go.GetComponent<Rocket>();
            GameObject target = enemies[Random.Range(0, enemies.Count)];

            // The draw is 1 to 99, so values 1 to 29 (about 29%) aim the rocket at the camera.
            int prob = Random.Range(1, 100);
            if (prob < 30)
            {
                rc.Init(Camera.main.transform, go.transform.forward * 5.0f, -Camera.main.transform.forward * 5.0f, ch.Team, false);
                Camera.main.GetComponent<Tutorial>().FireAtCamera();
            }
            else
            {
                rc.Init(target.transform, go.transform.forward * 5.0f, -target.transform.forward * 5.0f, ch.Team, true);
            }
        }
    }
}
