/*
 * A traversable block with a single look. Its visuals come from FloatingPool, whose factory
 * instantiates the current cache's Floating prefab.
 */
using System;
using UnityEngine;

public class FloatingBlock : TraversableBlock
{
    public static readonly ObjectPool FloatingPool = new ObjectPool(createBlock, initBlock);

    private static GameObject createBlock()
    {
        return UnityEngine.Object.Instantiate(PrefabCache.CurrentCache.Floating);
    }

    protected override GameObject getPrefab
    {
        get { return PrefabCache.CurrentCache.Floating; }
    }

    public FloatingBlock(int _x, UInt32 _y) : base(_x, _y)
    {
        poolHandle = FloatingPool;
    }
}
