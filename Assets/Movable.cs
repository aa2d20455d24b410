/*
 * Walks a unit on the ground toward its target at Speed, facing where it goes, and stops there.
 * GameManager selects, grabs and sends it; Character makes it shoot. The Animator, when there is
 * one, gets the Walk, Idle, Shoot and Dead triggers. A dead unit ignores every order.
 */
using UnityEngine;

public class Movable : MonoBehaviour
{
    public float Speed = 1.0f;

    private Vector3 TargetPos;
    private bool Moving;
    private bool Shooting;
    private bool Dead;
    private eSelection Selection = eSelection.Deselected;

    private int iWalk = Animator.StringToHash("Walk");
    private int iIdle = Animator.StringToHash("Idle");
    private int iShoot = Animator.StringToHash("Shoot");
    private int iDead = Animator.StringToHash("Dead");

    void Update()
    {
        if (Dead || !Moving)
        {
            return;
        }

        Vector3 dir = TargetPos - transform.position;
        dir.y = 0.0f;
        float step = Speed * Time.deltaTime;

        if (dir.magnitude <= step)
        {
            transform.position = new Vector3(TargetPos.x, transform.position.y, TargetPos.z);
            Moving = false;
            Trigger(iIdle);
        }
        else
        {
            transform.rotation = Quaternion.LookRotation(dir);
            transform.position += dir.normalized * step;
        }
    }

    void Trigger(int id)
    {
        // The Animator is looked up on each call: a unit is ordered as it spawns, before its Start.
        Animator anim = GetComponent<Animator>();
        if (anim != null)
        {
            anim.SetTrigger(id);
        }
    }

    public void SetTargetPos(Vector3 pos)
    {
        if (Dead)
        {
            return;
        }

        TargetPos = pos;
        Moving = true;
        Shooting = false;
        Trigger(iWalk);
    }

    /// <summary>
    /// Selecting steps Deselected to Selected, Selected to Grabbed and Grabbed back to Deselected;
    /// deselecting always gives Deselected.
    /// </summary>
    public eSelection SetSelected(bool selected)
    {
        if (Dead || !selected || Selection == eSelection.Grabbed)
        {
            Selection = eSelection.Deselected;
        }
        else
        {
            Selection = Selection == eSelection.Selected ? eSelection.Grabbed : eSelection.Selected;
        }

        return Selection;
    }

    public void SetGrabbed(bool grabbed)
    {
        if (grabbed)
        {
            Selection = eSelection.Grabbed;
        }
        else if (Selection == eSelection.Grabbed)
        {
            Selection = eSelection.Selected;
        }
    }

    public bool IsGrabbed()
    {
        return Selection == eSelection.Grabbed;
    }

    // Called every frame while an enemy is near: stops and faces it.
    public void SetShooting(Vector3 pos)
    {
        if (Dead)
        {
            return;
        }

        Moving = false;
        Shooting = true;

        Vector3 dir = pos - transform.position;
        dir.y = 0.0f;
        if (dir.magnitude > 0.00001f)
        {
            transform.rotation = Quaternion.LookRotation(dir);
        }
        Trigger(iShoot);
    }

    // Only a shooting unit goes back to Idle, so a walk goes on.
    public void SetShootingToIdle()
    {
        if (Dead || !Shooting)
        {
            return;
        }

        Shooting = false;
        Trigger(iIdle);
    }

    public void SetDead()
    {
        Dead = true;
        Moving = false;
        Trigger(iDead);
    }
}
