/*
 * Flies an air unit through repeated quadratic Bézier passes over its current enemy and fires
 * rockets from every rack at enemies within range. Each pass starts at the fighter's position,
 * bends through the enemy position at flight height, and ends five units beyond it, turned 45
 * degrees. FlightTime runs from 0 to 1 along the curve, and the points are cleared when a pass
 * ends so a new one can be planned. Firing is gated by TimeFired, which counts up every frame and
 * resets after each volley.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class AirFighter : MonoBehaviour 
{
    public GameObject Rocket;
    public List<Transform> RocketRacks;
    public float Speed = 1.0f;
    public float ReloadTime = 1.0f;

    private List<Vector3> Targets;
    private Vector3 LastPos;
    private float FlightTime;
    private float TimeFired;

    // Use this for initialization
    void Start() 
    {
        FlightTime = 0.0f;
        Targets = new List<Vector3>();
        // The fighter is held at a fixed height of 3, and every path point is flattened to that
        // height.
        this.transform.position = new Vector3(this.transform.position.x, 3.0f, this.transform.position.z);
        LastPos = transform.position;
        // Starting the timer at ReloadTime allows a volley in the first frame an enemy is in
        // range.
        TimeFired = ReloadTime;
    }

    // Update is called once per frame
    void Update() 
    {
        Character ch = GetComponent<Character>();
        if (ch != null)
        {
            List<GameObject> enemies = ch.GetEnemies();

            // generate target points
            if (Targets.Count < 3 && ch.GetEnemy() != null)
            {
                Vector3 P1 = ch.GetEnemy().transform.position;
                P1 = new Vector3(P1.x, this.transform.position.y, P1.z);
                
                Targets.Clear();
                Targets.Add(this.transform.position);
                Targets.Add(P1);

                Vector3 toEnemy = (P1 - this.transform.position).normalized;
                Quaternion turn = Quaternion.Euler(0, 45, 0);
                Targets.Add(P1 + (turn * toEnemy * 5.0f));
            }

            // fire rockets
            List<GameObject> targets = new List<GameObject>();
            foreach (GameObject enemy in enemies)
            {
                if (Vector3.Distance(enemy.transform.position, this.transform.position) <= ch.Range)
                {
                    targets.Add(enemy);
                }
            }
            if (targets.Count > 0 && TimeFired >= ReloadTime)
            {
                foreach (Transform RocketRack in RocketRacks)
                {
                    GameObject go = (GameObject)Instantiate(this.Rocket, RocketRack.position + RocketRack.forward * 0.5f, RocketRack.rotation);
                    // Each rack picks its own target; the integer Random.Range excludes its upper
                    // bound, so every index is valid.
                    GameObject target = targets[Random.Range(0, targets.Count)];
                    Rocket rc = go.GetComponent<Rocket>();
                    rc.Init(target.transform, go.transform.forward * 10.0f, -target.transform.up * 10.0f, ch.Team, true);
                }

                TimeFired = 0;
            }
        }

        if (Targets.Count >= 3)
        {
            // The control-polygon length stands in for the curve length. With legs of 10 and 5 and
            // Speed 1, FlightTime grows by 1/15 per second, so a pass takes about 15 seconds.
            float TotalDist = (Targets[1] - Targets[0]).magnitude + (Targets[2] - Targets[1]).magnitude;
            Vector3 P = Utils.QuadraticBezier(Targets[0], Targets[1], Targets[2], FlightTime);
            this.transform.position = P;
            Vector3 dir = P - LastPos;
            // Rotation is skipped when the position barely changed, so FromToRotation is never
            // given a near-zero direction.
            if (dir.magnitude > 0.00001f)
            {
                LastPos = P;
                Quaternion oldRotation = transform.rotation;
                // Applying the forward-to-direction rotation on top of the old rotation turns the
                // nose onto the direction of travel.
                Quaternion dirQ = Quaternion.FromToRotation(transform.forward, dir);
                Quaternion rot = dirQ * oldRotation;
                transform.rotation = rot;
            }

            FlightTime += Time.deltaTime * Speed / TotalDist;
            if (FlightTime >= 1.0f)
            {
                FlightTime = 0.0f;
                Targets.Clear();
            }
        }

        TimeFired += Time.deltaTime;
        
    }
}
