using UnityEngine;

/// <summary>
/// Simple script that controls the parallax effect of the side backgrounds in relation to the camera's movement.
/// This simply operates on the X and Y axis, always making the GameObject I am attached to move a specified percent of the 
/// camera's movement
/// </summary>
public class BParallaxWithCamMovement : MonoBehaviour {

	/// <summary>
	/// If true, the X axis (side to side) will be affected by camera movement.
	/// </summary>
	public bool HasHorizontalParallax = true;

	/// <summary>
	/// X axis scalar to cam movement. Determines how much of the percent I'm changed on the X axis.
	/// </summary>
	public float XDeltaScalar;


	/// <summary>
	/// If true, the Y axis (up and down) will be affected by camera movement.
	/// </summary>
	public bool HasVerticalParallax = false;

	/// <summary>
	/// Y axis scalar to cam movement. Determines how much of the percent I'm changed on the Y axis.
	/// </summary>
	public float YDeltaScalar;
    

	private GameObject mainCam;

	/// <summary>
	/// Both start positions are captured in Start, after all Awake calls, so later movement is
	/// measured from here.
	/// </summary>
	private Vector3 originalCamPos;
	private Vector3 originalObjectPos;

	private void Awake() {
		mainCam = GameObject.FindGameObjectWithTag("MainCamera");
	}

	private void Start() {
		originalCamPos = mainCam.transform.position;
		originalObjectPos = transform.localPosition;
	}

	private void Update() {
		if (mainCam != null) {
			if (HasHorizontalParallax && HasVerticalParallax) {
				// The object moves by the scalar times the opposite of camera travel; with
				// XDeltaScalar 0.5 and the camera moving +100 in x, it shifts -50 locally.
				transform.localPosition = originalObjectPos + new Vector3(XDeltaScalar * (originalCamPos.x - mainCam.transform.position.x), YDeltaScalar * (originalCamPos.y - mainCam.transform.position.y), 0f);
			}
			else if (HasHorizontalParallax) {
				transform.localPosition = originalObjectPos + new Vector3(XDeltaScalar * (originalCamPos.x - mainCam.transform.position.x), 0f, 0f);
			}
			else if (HasVerticalParallax) {
				// With both flags false the object never moves.
				transform.localPosition = originalObjectPos + new Vector3(0f, YDeltaScalar * (originalCamPos.y - mainCam.transform.position.y), 0f);
			}
		}
	}
}
