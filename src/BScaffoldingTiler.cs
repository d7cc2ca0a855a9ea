using UnityEngine;

/// <summary>
/// Simple script that is attached to the scaffoldMgr in the hierachy that tiles the scaffold prefab.
/// </summary>
public class BScaffoldingTiler : MonoBehaviour {

	private GameObject scaffoldingPrefab;

	/// <summary>
	/// Tiles the scaffolding prefab around where the camera is based on the prefab's scale.
	/// </summary>
	private void Start() {
		scaffoldingPrefab = Resources.Load<GameObject>("Prefabs/Environments/Scaffolding");

		// Same 3 by 3 grid as the particle tiler; the spacing is in prefab units scaled by the
		// prefab's local scale.
		float deltaX = (-384 * scaffoldingPrefab.transform.localScale.x);
		float deltaY = (683 * scaffoldingPrefab.transform.localScale.y);

		float x = -1 * deltaX;
		float y = deltaY;

		for (int i = 1; i <= 9; i++) {
			GameObject newEffect = Instantiate(scaffoldingPrefab);
			newEffect.transform.parent = transform;

			// Z of 400 keeps scaffolding behind gameplay objects.
			newEffect.transform.localPosition = new Vector3(x, y, 400);

			x += deltaX;
			if (i%3 == 0) {
				y -= deltaY;
				x = -1 * deltaX;
			}
		}
	}

	private void Update() {

	}
}
