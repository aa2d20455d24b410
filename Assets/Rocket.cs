/*
 * Flies a rocket along the cubic Bézier from its launch point, through launch + startVelocity and
 * target - endVelocity, to a point or to a target that it follows while the target exists. The
 * path time grows by Speed over the control polygon's length, as AirFighter's does. On arrival,
 * a damaging rocket hurts every object of another team within Radius; then it removes itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class Rocket : MonoBehaviour
{
    public float Speed = 10.0f;
    public int Damage = 10;
    public float Radius = 1.0f;

    private Vector3 StartPos;
    private Vector3 TargetPos;
    private Vector3 StartVelocity;
    private Vector3 EndVelocity;
    private Transform Target;
    private int Team;
    private bool DoDamage;
    private float FlightTime;

    public void Init(Vector3 target, Vector3 startVelocity, Vector3 endVelocity, int team)
    {
        Init(null, startVelocity, endVelocity, team, true);
        TargetPos = target;
    }

    public void Init(Transform target, Vector3 startVelocity, Vector3 endVelocity, int team, bool damage)
    {
        StartPos = transform.position;
        Target = target;
        if (target != null)
        {
            TargetPos = target.position;
        }
        StartVelocity = startVelocity;
        EndVelocity = endVelocity;
        Team = team;
        DoDamage = damage;
        FlightTime = 0.0f;
    }

    void Update()
    {
        if (Target != null)
        {
            TargetPos = Target.position;
        }

        Vector3 p1 = StartPos + StartVelocity;
        Vector3 p2 = TargetPos - EndVelocity;
        float totalDist = (p1 - StartPos).magnitude + (p2 - p1).magnitude + (TargetPos - p2).magnitude;
        FlightTime = Mathf.Min(1.0f, FlightTime + Speed * Time.deltaTime / totalDist);

        float t = FlightTime;
        float u = 1.0f - t;
        Vector3 pos = u * u * u * StartPos + 3.0f * u * u * t * p1 + 3.0f * u * t * t * p2 + t * t * t * TargetPos;
        Vector3 dir = pos - transform.position;
        if (dir.magnitude > 0.00001f)
        {
            transform.rotation = Quaternion.LookRotation(dir);
        }
        transform.position = pos;

        if (FlightTime >= 1.0f)
        {
            if (DoDamage)
            {
                List<GameObject> hits = GameManager.Instance.FindOppositeTeam(pos, Team, Radius, CharacterType.LandAndAir);
                foreach (GameObject go in hits)
                {
                    go.GetComponent<Health>().ReceiveDamage(Damage);
                }
            }
            Destroy(gameObject);
        }
    }
}
