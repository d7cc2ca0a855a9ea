// Stand-in for the Unity engine (UnityEngine.UI.ScrollRect): content, scroll position and velocity as plain state (no dragging physics).
namespace UnityEngine.UI {
	public class ScrollRect : MonoBehaviour {
		public RectTransform content;
		public bool horizontal = true, vertical = true;
		Vector2 vel;
		// Each content keeps its own position (the engine reads it off the content's place); NaN moves nothing.
		readonly System.Collections.Generic.Dictionary<RectTransform, Vector2> pos = new System.Collections.Generic.Dictionary<RectTransform, Vector2>();
		public Vector2 velocity { get => vel; set => vel = value; }
		public Vector2 normalizedPosition { get { pos.TryGetValue(content, out var p); return p; } set { if (!float.IsNaN(value.x) && !float.IsNaN(value.y)) pos[content] = value; } }
		public float horizontalNormalizedPosition { get => normalizedPosition.x; set => normalizedPosition = new Vector2(value, normalizedPosition.y); }
		public float verticalNormalizedPosition { get => normalizedPosition.y; set => normalizedPosition = new Vector2(normalizedPosition.x, value); }
	}
}
