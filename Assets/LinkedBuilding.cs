using UnityEngine;

/// <summary>
/// Sits on a building menu and passes its buttons on to the building that opened it. TargetPoint is
/// set while the player moves the rally point: GameManager moves it on the next ground click.
/// </summary>
public class LinkedBuilding : MonoBehaviour
{
    public Transform TargetPoint;

    private Building Linked;

    public void SetBuilding(Building building)
    {
        Linked = building;
    }

    public void HideTargetPoint()
    {
        if (Linked != null && Linked.GetTargetPoint() != null)
        {
            Linked.GetTargetPoint().gameObject.SetActive(false);
        }
    }

    public void Spawn(int index)
    {
        Linked.Spawn(index);
    }

    public void Upgrade()
    {
        Linked.Upgrade();
    }

    public void Destroy()
    {
        Linked.Destroy();
    }

    public void SetTargetPoint()
    {
        TargetPoint = Linked.GetTargetPoint();
    }
}
