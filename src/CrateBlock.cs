/*
 * A breakable block with crate visuals. Each visual picks one of two looks at random, and all of
 * them come from a single crate pool.
 */
using System;
using UnityEngine;

public class CrateBlock : BreakableBlock
{
    public static readonly ObjectPool CratePool = new ObjectPool(createBlock, initBlock);

    private static GameObject createBlock()
    {
        return UnityEngine.Object.Instantiate(PrefabCache.CurrentCache.Crate1);
    }

    protected override GameObject getPrefab
    {
        get { return UnityEngine.Random.value <= .5f ? PrefabCache.CurrentCache.Crate1 : PrefabCache.CurrentCache.Crate2; }
    }

    public CrateBlock(int _x, UInt32 _y, uint _breakCount = 1) : base(_x, _y, _breakCount)
    {
        // This replaces the pool chosen by the BreakableBlock constructor, so multi-hit crates
        // also use CratePool.
        poolHandle = CratePool;
    }
}
