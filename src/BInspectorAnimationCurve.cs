using UnityEngine;

/// <summary>
/// A curve set in the inspector, told apart from others on the same object by Context.
/// </summary>
public class BInspectorAnimationCurve : MonoBehaviour
{
	public string Context;
	public AnimationCurve Curve;
}
