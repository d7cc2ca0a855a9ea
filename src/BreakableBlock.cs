using System;
using UnityEngine;

public class BreakableBlock : Block
{
    public static readonly ObjectPool BreakablePool = new ObjectPool(createBlock, initBlock);
    /// <summary>
    /// Shared by 2-hit and 3-hit crystals; initBlock gives each acquired one its look.
    /// </summary>
    public static readonly ObjectPool CrystalPool = new ObjectPool(createCrystal, initBlock);

    private uint breakCount;

    private static GameObject createBlock()
    {
        return UnityEngine.Object.Instantiate(PrefabCache.CurrentCache.RandomNormal());
    }

    private static GameObject createCrystal()
    {
        return UnityEngine.Object.Instantiate(PrefabCache.CurrentCache.Crystal2Hit);
    }

    /// <summary>
    /// Blocks that take more than one hit are crystals.
    /// </summary>
    public BreakableBlock(int _x, UInt32 _y, uint _breakCount = 1) : base(_x, _y)
    {
        breakCount = _breakCount;
        poolHandle = _breakCount > 1 ? CrystalPool : BreakablePool;
    }

    /// <summary>
    /// The look follows the hits still needed: 3 and 2 are crystals, 1 a normal block.
    /// </summary>
    protected override GameObject getPrefab
    {
        get
        {
            if (breakCount >= 3)
                return PrefabCache.CurrentCache.Crystal3Hit;
            if (breakCount == 2)
                return PrefabCache.CurrentCache.Crystal2Hit;
            return PrefabCache.CurrentCache.RandomNormal();
        }
    }

    public bool IsBroken { get { return breakCount == 0; } }

    /// <summary>
    /// One hit; the block is broken once no hits remain.
    /// </summary>
    public void Break()
    {
        if (breakCount > 0)
            breakCount--;
    }
}
