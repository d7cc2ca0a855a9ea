// Stand-in for the 2D Toolkit plug-in (tk2dCamera): the camera's native (design) resolution.
using UnityEngine;

public class tk2dCamera : MonoBehaviour {
	public Vector2 NativeResolution => new Vector2(1152f, 2048f);
}
