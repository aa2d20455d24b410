/// <summary>
/// Building kinds; Count comes last, so its value is seven.
/// </summary>
public enum BuildingType
{
    CommandCenter,
    Barracks,
    EnergyBlock,
    Warehouse,
    LightCannon,
    MissileTurretSmall,
    MissileTurretMedium,
    Count
}
