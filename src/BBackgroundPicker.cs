using UnityEngine;

/// <summary>
/// Based on the <see cref="EnvironmentManager.CurrentEnvironment"/>, instantiates the current background prefab. Backgrounds must be attached
/// to the hierarchy so that the parent object has this script.
/// </summary>
public class BBackgroundPicker : MonoBehaviour {

	private GameObject currentBgInstance;

	/// <summary>
	/// Destroys the current background.
	/// </summary>
	public void DestroyCurrentBackground() {
		if (currentBgInstance != null) {
			Destroy(currentBgInstance);
			currentBgInstance = null;
		}
	}

	/// <summary>
	/// Creates the background for <see cref="EnvironmentManager.CurrentEnvironment"/> and places
	/// it as the child of the relevant background object in <see cref="BWorldRenderer"/>.
	/// </summary>
	public void CreateBackgroundForEnvironment() {
		// Only one background exists at a time; calling again while one is present does nothing.
		if (currentBgInstance == null) {
			// The prefab path depends on the environment name, so each environment needs a
			// Background prefab at this location.
			GameObject bg = Resources.Load<GameObject>("Prefabs/Environments/" + EnvironmentManager.CurrentEnvironment + "/Background");
			currentBgInstance = Instantiate(bg);
			// Parented to this object at its origin so the background follows the picker's
			// transform.
			currentBgInstance.transform.parent = transform;
			currentBgInstance.transform.localPosition = Vector3.zero;
		}
	}

}
