using UnityEngine;

/// <summary>
/// Marks a pickup as a coin; BPickup counts it toward Player.CoinCount instead of the keys.
/// </summary>
public class BCoinPickup : MonoBehaviour
{
}
