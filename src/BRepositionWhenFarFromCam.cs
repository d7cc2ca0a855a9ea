using UnityEngine;
using System.Linq;

/// <summary>
/// Detects when the main camera is too far from my position, reposition myself by varying
/// a specified width and / or height depending on which check booleans are set.
/// </summary>
public class BRepositionWhenFarFromCam : MonoBehaviour {

	/// <summary>
	/// True if reposition on horizontal check is desired. False if not.
	/// </summary>
	public bool CheckWidth;

	/// <summary>
	/// The amount of horizontal space that I should use for repositioning if I'm far away.
	/// </summary>
	public int WidthToUse;

	/// <summary>
	/// True if reposition on vertical check is desired. False if not.
	/// </summary>
	public bool CheckHeight;

	/// <summary>
	/// The amount of vertical space that I should use for repositioning if I'm far away.
	/// </summary>
	public int HeightToUse;

	private GameObject mainCam;

	private void Awake() {
		mainCam = GameObject.FindGameObjectWithTag("MainCamera");
	}

	private void Update() {
		if (CheckWidth) {
			// When the camera drifts more than 1.5 widths (times scale) away, the object jumps 3
			// widths toward it, so three such objects leapfrog to cover the view; e.g. WidthToUse
			// 100 at scale 1 triggers at 150 and moves 300.
			if (mainCam.transform.position.x - transform.position.x < -1 * WidthToUse * transform.localScale.x * 1.5) {
				transform.position -= new Vector3(WidthToUse * transform.localScale.x * 3f, 0f, 0f);
			}
			else if (mainCam.transform.position.x - transform.position.x > (WidthToUse * transform.localScale.x * 1.5)) {
				transform.position += new Vector3(WidthToUse * transform.localScale.x * 3f, 0f, 0f);
			}
		}

		if (CheckHeight) {
			if (mainCam.transform.position.y - transform.position.y < -1 * HeightToUse * transform.localScale.y * 1.5) {
				transform.position -= new Vector3(0f, HeightToUse * transform.localScale.y * 3f, 0f);
			}
			else if (mainCam.transform.position.y - transform.position.y > (HeightToUse * transform.localScale.y * 1.5)) {
				transform.position += new Vector3(0f, HeightToUse * transform.localScale.y * 3f, 0f);
			}
		}
	}
}
