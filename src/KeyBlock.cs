/*
 * Pickup block for a key. Its prefab is loaded from Resources on first use and cached in a static
 * field shared by all keys.
 */
using System;
using UnityEngine;

public class KeyBlock : PickupBlock
{
    private static GameObject prefab;
    public KeyBlock(int _x, UInt32 _y) : base(_x,_y)
    {
    }

    protected override GameObject getPrefab
    {
        get
        {
            if(!prefab)
                prefab = Resources.Load<GameObject>("Prefabs/Pickups/Key");
            
            return prefab;
        }
    }
}
