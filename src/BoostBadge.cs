/// <summary>
/// Names are collection prefab names and are saved. The sponsored CoinBoost is in the middle, where
/// the collection's sale jump (normalized position 0.6) lands.
/// </summary>
public enum BoostBadge
{
    ElevatorBoost,
    CoinBoost,
    Shield
}
