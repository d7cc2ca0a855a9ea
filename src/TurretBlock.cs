/*
 * Turret variant of the traversable block, with its own pool and the cache's Turret prefab.
 */
using System;
using UnityEngine;

public class TurretBlock : TraversableBlock
{
    public static readonly ObjectPool TurretPool = new ObjectPool(createBlock, initBlock);

    private static GameObject createBlock()
    {
        return UnityEngine.Object.Instantiate(PrefabCache.CurrentCache.Turret);
    }

    protected override GameObject getPrefab
    {
        get { return PrefabCache.CurrentCache.Turret; }
    }

    public TurretBlock(int _x, UInt32 _y) : base(_x, _y)
    {
        poolHandle = TurretPool;
    }

    public override void SetActive(bool _active)
    {
        if (_active)
        {
            base.SetActive(true);
        }
        else
        {
            // Deactivation never calls base.SetActive(false). It only interrupts and disables the
            // BTurretHazard when a visual carrying one exists, and otherwise does nothing.
            if (TransformHandle != null)
            {
                var turret = TransformHandle.GetComponent<BTurretHazard>();
                if (turret != null)
                    turret.InterruptAndDisable();
            }
        }
    }
}
