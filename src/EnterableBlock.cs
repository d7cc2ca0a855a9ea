using System;
using UnityEngine;

/// <summary>
/// A block the player engages by landing under it: doors and portals.
/// </summary>
public class EnterableBlock : Block
{
    public EnterableBlock(int _x, UInt32 _y) : base(_x, _y)
    {
    }
}
