// Stand-in for the 2D Toolkit plug-in (tk2dSprite): a sprite's tint, flip and scale, kept as state (no drawing).
using UnityEngine;

public class tk2dSprite : MonoBehaviour {
	public Color color = Color.white;
	public bool FlipX;
	public Vector3 scale = Vector3.one;
}
