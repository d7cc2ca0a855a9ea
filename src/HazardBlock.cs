/*
 * Block subtype that adds no behaviour and only forwards its grid coordinates to Block.
 */
using System;
using UnityEngine;

public class HazardBlock : Block
{
    public HazardBlock(int _x, UInt32 _y) : base(_x, _y) { }
}
