/*
 * Spike block built on the traversable block. It takes its visual from the current PrefabCache's
 * Spike prefab and recycles instances through a static pool shared by all spikes.
 */
using System;
using UnityEngine;

public class SpikeBlock : TraversableBlock
{
    public static readonly ObjectPool SpikePool = new ObjectPool(createBlock, initBlock);

    private static GameObject createBlock()
    {
        return UnityEngine.Object.Instantiate(PrefabCache.CurrentCache.Spike);
    }

    protected override GameObject getPrefab
    {
        get {return PrefabCache.CurrentCache.Spike;}
    }

    public SpikeBlock(int _x, UInt32 _y) : base(_x, _y)
    {
        poolHandle = SpikePool;
    }
}
