using UnityEngine;
using System;

/// <summary>
/// Attachable controller used to denote that a block in the scene is allowed to preform a jump motion.
/// </summary>
[Obsolete("This older version is no longer being used. See BBlockJumpAndMoveAnimInfo")]
public class BJumpMotion : MonoBehaviour {

    /// <summary>
    /// Animation curve that has been filled out with an <see cref="AnimationCurve"/> that 
    /// represents a jump motion path. Can be viewed via Unity GUI.
    /// </summary>
	public AnimationCurve MotionPath;
    /// <summary>
    /// The <see cref="MotionType"/> that describes how the block
    /// that has this visual behaviour should visually behave.
    /// </summary>
	public MotionType CharMotionType;

    /// <summary>
    /// Used for cards with <see cref="MotionType.AltJump"/>. Other objects are unaffected.
    /// </summary>
	public float AltJumpTime;
}
