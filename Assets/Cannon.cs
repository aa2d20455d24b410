/*
 * Turns a cannon's tower toward its Character's current enemy and switches the Animator between
 * Idle and Shoot. Nothing happens while its Building is still being built. With no enemy, the
 * tower spins at a steady speed. The animation calls PlaySound.
 */
using UnityEngine;

public class Cannon : MonoBehaviour
{
    public GameObject Tower;
    public AudioClip ShootSound;

    private Animator Anim;

    private int iIdle = Animator.StringToHash("Idle");
    private int iShoot = Animator.StringToHash("Shoot");

    private Quaternion FromRot;
    private float RotationTime;

    public float RotationSpeed = 60f;

    // Use this for initialization
    void Start () {
        Anim = gameObject.GetComponent<Animator>();
    }
	
	// Update is called once per frame
	void Update () {
        // Get the building
        Building building = GetComponent<Building>();

        // If it is still being built, just don't do anything else
        if (building.IsBuilding)
        {
            return;
        }

        Character character = gameObject.GetComponent<Character>();

        if (character.GetEnemy() != null)
        {
            // Check if it is looking at the ennemy
            Vector3 dir = (character.GetEnemy().transform.position - transform.position).normalized;

            // Fires only when the tower's negative right axis is within about 8° of the enemy
            // direction, because acos(0.99) ≈ 8.1°.
            if (Vector3.Dot(dir, -Tower.transform.right) > 0.99f)
            {
                Anim.SetTrigger(iShoot);
                Anim.ResetTrigger(iIdle);
            } else
            {
                Anim.ResetTrigger(iShoot);
                Anim.SetTrigger(iIdle);

                // RotationTime counts seconds since aiming began. Lerp clamps t at 1, so the turn
                // from FromRot finishes after one second.
                RotationTime += Time.deltaTime;
                Quaternion toRot = Quaternion.LookRotation(dir, Tower.transform.up) *
                    Quaternion.AngleAxis(90, Vector3.up);
                Tower.transform.localRotation = Quaternion.Lerp(FromRot, toRot, RotationTime);
            }
           
        } else
        {
            Anim.ResetTrigger(iShoot);
            Anim.SetTrigger(iIdle);

            // Do a rotation on the tower
            Quaternion additionalRotation = Quaternion.AngleAxis(RotationSpeed * Time.deltaTime,
                Vector3.up);
            Tower.transform.localRotation *= additionalRotation;

            // Reset Time
            FromRot = Tower.transform.localRotation;
            RotationTime = 0f; 
        }

	}

    // Event for code animations
    public void PlaySound() 
    {
        AudioSource.PlayClipAtPoint(ShootSound, transform.position);
    }
}
