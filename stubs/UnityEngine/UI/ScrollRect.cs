// Stand-in for the Unity engine (UnityEngine.UI.ScrollRect): content, scroll position and velocity as plain state (no dragging physics).
namespace UnityEngine.UI {
	public class ScrollRect : MonoBehaviour {
		public RectTransform content;
		public bool horizontal = true, vertical = true;
		Vector2 pos, vel;
		public Vector2 velocity { get => vel; set => vel = value; }
		public Vector2 normalizedPosition { get => pos; set => pos = value; }
		public float horizontalNormalizedPosition { get => pos.x; set => pos.x = value; }
		public float verticalNormalizedPosition { get => pos.y; set => pos.y = value; }
	}
}
