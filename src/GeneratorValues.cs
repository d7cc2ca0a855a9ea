/// <summary>
/// Holds the spawn tuning shared by the generators: fixed chances and distances, search boxes used
/// to keep elevators, turrets, keys and portals apart, and per-level chances assigned from
/// elsewhere. Elevator and coin chances are raised when the matching boost badge is usable.
/// </summary>
public class GeneratorValues
{
    public const uint MinElevatorTravelDistance = 5;
    public const uint MaxElevatorTravelDistance = 10;
    public const float KeySpawnChance = 0.02f;
    public const float PortalSpawnChance = 1;
    public const float DoorSpawnChance = 0.1f;
    public const float CrateSpawnChance = 0.06f;

    /// <summary>
    /// Each pair is columns then rows searched either side of a cell.
    /// </summary>
    public static SpawnConstraints PortalConstraints = new SpawnConstraints(5, 8);
    public static SpawnConstraints KeyConstraints = new SpawnConstraints(12, 10);
    public static SpawnConstraints ElevatorConstraints = new SpawnConstraints(12, 10);
    public static SpawnConstraints TurretConstraints = new SpawnConstraints(5, 7);

    public static float ElevatorSpawnChance;
    public static float Crystal2SpawnChance;
    public static float Crystal3SpawnChance;
    public static float SpikeSpawnChance;
    public static float TurretSpawnChance;
    public static float HRHRChance;

    public static float ElevatorChance {
        get { 
            float elevatorChance = ElevatorSpawnChance;
            float elevatorBadge = Player.IsBadgeUsable(BoostBadge.ElevatorBoost) ? .05f : 0;
            return elevatorChance + elevatorBadge;
        }
    }

    /// <summary>
    /// 0.12 normally, 0.27 with the coin boost badge.
    /// </summary>
    public static float CoinChance {
        get {
            float coinBadge = Player.IsBadgeUsable(BoostBadge.CoinBoost) ? .15f : 0;
            return 0.12f + coinBadge;
        }
    }
}

/// <summary>
/// Half-width and half-height of the box blocksOfTypeInBuffer searches.
/// </summary>
public struct SpawnConstraints
{
    public readonly int BufferX;
    public readonly uint BufferY;

    public SpawnConstraints(int _bufferX, uint _bufferY)
    {
        BufferX = _bufferX;
        BufferY = _bufferY;
    }
}
