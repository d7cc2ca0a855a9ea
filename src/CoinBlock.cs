using System;
using UnityEngine;

public class CoinBlock : PickupBlock
{
    private static GameObject prefab;

    /// <summary>
    /// Coins share BPickup's pool once it is loaded; coins made before that instantiate the prefab.
    /// </summary>
    public CoinBlock(int _x, UInt32 _y) : base(_x, _y)
    {
        poolHandle = BPickup.Pool;
    }

    protected override GameObject getPrefab
    {
        get
        {
            if (!prefab)
                prefab = Resources.Load<GameObject>("Prefabs/Pickups/Coin_Static");

            return prefab;
        }
    }
}
