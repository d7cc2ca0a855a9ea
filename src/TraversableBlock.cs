/*
 * Walkable block whose pooled instances come from TraversablePool. The spike and turret blocks
 * derive from it.
 */
using System;
using UnityEngine;

public class TraversableBlock : Block
{
    public static readonly ObjectPool TraversablePool = new ObjectPool(createBlock, initBlock);

    private static GameObject createBlock()
    {
        return (GameObject)UnityEngine.Object.Instantiate(PrefabCache.CurrentCache.RandomTop(1, 3));
    }

    protected override GameObject getPrefab
    {
        get
        {
            // The prefab is picked at random: a roll up to 0.78 returns RandomTop(1,2), otherwise
            // Top3. Pool-created instances use RandomTop(1,3) instead.
            var odds = UnityEngine.Random.Range(0f, 1f);
            if (odds <= .78)
                return PrefabCache.CurrentCache.RandomTop(1,2);
            else
                return PrefabCache.CurrentCache.Top3;
        }
    }
    public TraversableBlock(int _x, UInt32 _y) : base(_x, _y)
    {
        poolHandle = TraversablePool;
    }
}
