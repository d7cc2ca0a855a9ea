// Stand-in for the Unity engine (UnityEngine.Renderer, MeshRenderer): enabled, sorting, and visibility to a camera.
namespace UnityEngine {
	public class Renderer : Component {
		public bool enabled = true;
		public string sortingLayerName = "Default";
		public int sortingOrder;
		/// <summary>Enabled on an active object whose position is inside the view of an active, enabled camera.</summary>
		public bool isVisible {
			get {
				if (!enabled || !gameObject.activeInHierarchy) return false;
				foreach (var c in Object.FindObjectsOfType<Camera>()) {
					if (!c.enabled || !c.gameObject.activeInHierarchy) continue;
					Vector3 v = c.WorldToViewportPoint(transform.position);
					if (v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1) return true;
				}
				return false;
			}
		}
	}

	public class MeshRenderer : Renderer { }
}
