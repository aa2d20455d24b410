/// <summary>
/// What a unit is or may attack: land, air, or both.
/// </summary>
public enum CharacterType
{
    Land,
    Air,
    LandAndAir
}
