using UnityEngine;

public class BuildPanel : MonoBehaviour
{
    public GameObject SelectedObject;

    /// <summary>
    /// Called by the build buttons with a building prefab. It is selected only when every building
    /// it depends on is built and its energy cost can be paid; otherwise the selection is empty.
    /// </summary>
    public void Select(GameObject building)
    {
        SelectedObject = null;
        Building b = building.GetComponent<Building>();

        foreach (BuildingType dependency in b.Dependecies)
        {
            if (!GameManager.Instance.IsBuilt(dependency))
            {
                return;
            }
        }

        if (b.EnergyCost <= GameManager.Instance.Energy)
        {
            SelectedObject = building;
        }
    }
}
