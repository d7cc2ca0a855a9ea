/// <summary>
/// Names are collection prefab names and are saved.
/// </summary>
public enum BoostBadge
{
    CoinBoost,
    ElevatorBoost,
    Shield
}
