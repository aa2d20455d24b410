/*
 * Picks a target for a unit or structure from the opposite team and drives its movement. Every
 * frame, Character asks GameManager for opposing objects within reach and sorts them nearest-first
 * with DistanceComparer. It then tells an attached Movable to approach or shoot. The Animator
 * calls SendDamage to hurt the chosen Enemy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class DistanceComparer : IComparer<GameObject>
{
    Vector3 Target;

    public DistanceComparer (Vector3 target)
    {
        Target = target;
    }

    /// <summary>
    /// Compares squared distances, which keeps the same order without a square root. Nearer objects
    /// sort first, and ties return 0.
    /// </summary>
    public int Compare (GameObject x, GameObject y)
    {
        float xDistance = (Target - x.transform.position).sqrMagnitude;
        float yDistance = (Target - y.transform.position).sqrMagnitude;

        if (xDistance < yDistance)
        {
            return -1;
        }
        if (xDistance == yDistance)
        {
            return 0;
        }
        
        return 1;
    }
}

public class Character : MonoBehaviour {
    public float Range = 2.0f;
    public int Damage = 20;

    public int EnergyCost;
    public int SupplyCost;

    public int Team;
    public bool AutoAttack;

    public CharacterType Type;
    public CharacterType CanAttack;

    private List<GameObject> Enemies;
    private GameObject Enemy;

    public List<GameObject> GetEnemies ()
    {
        return Enemies;
    }

    public GameObject GetEnemy ()
    {
        return Enemy;
    }

    // Use this for initialization
    void Start()
    {
        Enemies = new List<GameObject>();
    }

    // Update is called once per frame
    void Update()
    {
        // AutoAttack units search at unlimited range. All others see only enemies within Range.
        Enemies = GameManager.Instance.FindOppositeTeam(transform.position, Team, AutoAttack? float.MaxValue : Range, CanAttack);
        Enemies.Sort(new DistanceComparer(transform.position));

        // Get move if the character is moving
        Movable move = GetComponent<Movable>();
        if (move != null)
        {
            if (AutoAttack)
            {
                if (Enemies.Count > 0)
                {
                    // The target stays the same while it exists: a new nearest enemy replaces it
                    // only after Enemy compares equal to null, which Unity's == also reports for a
                    // destroyed object.
                    if (Enemy == null)
                    {
                        Enemy = Enemies[0];
                    }
                    // The kept Enemy is approached until it is within Range, then shot.
                    if (Vector3.Distance(Enemy.transform.position, transform.position) > Range)
                    {
                        move.SetTargetPos(Enemy.transform.position);
                    }
                    else
                    {
                        move.SetShooting(Enemy.transform.position);
                    }
                }
                else
                {
                    Enemy = null;
                    move.SetShootingToIdle();
                }
            } else
            {
                if (Enemies.Count > 0)
                {
                    // An Enemy that has left Range gives way to the nearest one within it.
                    if (Enemy == null || !Enemies.Contains(Enemy))
                    {
                        Enemy = Enemies[0];
                    }
                    move.SetShooting(Enemy.transform.position);
                }
                else
                {
                    Enemy = null;
                    move.SetShootingToIdle();
                }
            }
        }  else
        {
            // Without a Movable, Enemy is replaced once it compares equal to null or has left
            // Range, and cleared when no enemy is within it.
            if (Enemy == null || !Enemies.Contains(Enemy))
            {
                Enemy = Enemies.Count > 0 ? Enemies[0] : null;
            }
        }
    }

    // Event called by Animator
    public void SendDamage ()
    {
       // Damage is applied only while a target is set. The Health component is looked up on each
       // hit.
       if (Enemy != null)
        {
            Health health = Enemy.GetComponent<Health>();
            health.ReceiveDamage(Damage);
        }
    }
}
