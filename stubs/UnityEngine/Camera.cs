// Stand-in for the Unity engine (UnityEngine.Camera): an orthographic camera's view maths; `main` is the enabled camera on an active object tagged MainCamera.
namespace UnityEngine {
	public class Camera : Behaviour {
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0);
		float? asp;
		/// <summary>width / height; Screen's unless set.</summary>
		public float aspect { get => asp ?? (float)Screen.width / Screen.height; set => asp = value; }
		public void ResetAspect() { asp = null; }
		public static Camera main {
			get {
				foreach (var c in Object.FindObjectsOfType<Camera>())
					if (c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}
		Vector3 Half => new Vector3(orthographicSize * aspect, orthographicSize, 0);
		/// <summary>Screen pixels (z = distance in front) to world, for the orthographic view.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p) {
			Vector3 c = transform.position, h = Half;
			return new Vector3(c.x + (p.x / Screen.width * 2 - 1) * h.x, c.y + (p.y / Screen.height * 2 - 1) * h.y, c.z + p.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 p) {
			Vector3 c = transform.position, h = Half;
			return new Vector3((p.x - c.x) / h.x / 2 + 0.5f, (p.y - c.y) / h.y / 2 + 0.5f, p.z - c.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p) {
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
	}
}
