/// <summary>
/// Selection states of a unit, which Movable steps through.
/// </summary>
public enum eSelection
{
    Selected,
    Deselected,
    Grabbed
}
