using System;
using UnityEngine;

public class ElevatorBlock : TraversableBlock
{
    public static readonly ObjectPool ElevatorPool = new ObjectPool(createBlock, initBlock);
    /// <summary>
    /// The middle segments that fill the column under the rising top.
    /// </summary>
    public static readonly ObjectPool ElevatorMidPool = new ObjectPool(createMid, initBlock);

    private static GameObject createBlock()
    {
        return UnityEngine.Object.Instantiate(PrefabCache.CurrentCache.ElevatorIdle);
    }

    private static GameObject createMid()
    {
        return UnityEngine.Object.Instantiate(PrefabCache.CurrentCache.ElevatorMid);
    }

    protected override GameObject getPrefab
    {
        get { return PrefabCache.CurrentCache.ElevatorIdle; }
    }

    public ElevatorBlock(int _x, UInt32 _y) : base(_x, _y)
    {
        poolHandle = ElevatorPool;
    }

    /// <summary>
    /// Turns the idle visual into the moving base and returns a new moving top for the ride; the
    /// caller places the top and later destroys both.
    /// </summary>
    public GameObject SetImageToBase()
    {
        initBlock(TransformHandle.gameObject, PrefabCache.CurrentCache.ElevatorBase);
        return UnityEngine.Object.Instantiate(PrefabCache.CurrentCache.ElevatorTop);
    }
}
