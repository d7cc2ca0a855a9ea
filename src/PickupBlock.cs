/*
 * Base for pickup blocks. A move snaps the transform straight to the new world position, pausing
 * the BPickup bob animation around the jump. Creating the visual tags the object with a
 * BReverseLookUp that points back to this block.
 */
using System;
using UnityEngine;

public class PickupBlock : Block
{
    public PickupBlock(int _x, UInt32 _y) : base(_x, _y)
    {
    }

    /// <summary>
    /// _immediate is not read: every move is instant, so the start and end callbacks run
    /// synchronously, in that order.
    /// </summary>
    public override void UpdateLocationAndTransform(int _x, UInt32 _y, bool _immediate = false,
        Action _onUpdateStart = null, Action _onUpdateEnd = null)
    {
        x = _x;
        y = _y;

        if (_onUpdateStart != null)
            _onUpdateStart();

        BPickup pickup = TransformHandle.GetComponent<BPickup>();
        pickup.StopBobAnimation();
        TransformHandle.position = BlockSpaceToWorldSpace(_x, _y);
        pickup.StartBobAnimation();

        if (_onUpdateEnd != null)
            _onUpdateEnd();
    }

    public override GameObject CreateVisual(bool _forceNonPool = false)
    {
        var gameobject = base.CreateVisual(_forceNonPool);

        BReverseLookUp look = gameobject.GetComponent<BReverseLookUp>();
        if (look == null)
            look = gameobject.AddComponent<BReverseLookUp>();
        look.BlockRef = this;

        return gameobject;
    }
}
