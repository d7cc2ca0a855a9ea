// Stand-in for the 2D Toolkit plug-in (tk2dCamera): the camera's native (design) resolution, shown pixel-perfect
// (one world unit a pixel, so the camera's orthographic size is half the native height).
using UnityEngine;

public class tk2dCamera : MonoBehaviour {
	public Vector2 NativeResolution => new Vector2(1152f, 2048f);
	void Awake() { var c = GetComponent<Camera>(); if (c != null) c.orthographicSize = NativeResolution.y / 2; }
}
