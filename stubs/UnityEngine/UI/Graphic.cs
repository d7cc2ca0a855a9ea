// Stand-in for the Unity engine (UnityEngine.UI.Graphic, MaskableGraphic, VertexHelper): a UI element with a colour; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.UI {
	public class Graphic : MonoBehaviour {
		[SerializeField] protected Color m_Color = Color.white;
		public bool raycastTarget = true;
		public virtual Color color { get => m_Color; set => m_Color = value; }
		public RectTransform rectTransform => GetComponent<RectTransform>();
		/// <summary>Sets the alpha at once (clamped to 0..1; the game passes 255 for opaque).</summary>
		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { Color c = color; c.a = Mathf.Clamp01(alpha); color = c; }
		public virtual void SetMaterialDirty() { }
		public virtual void SetVerticesDirty() { }
		protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
	}

	public class MaskableGraphic : Graphic {
		public bool maskable = true;
	}

	public class VertexHelper {
		readonly List<Vector3> verts = new List<Vector3>();
		public int currentVertCount => verts.Count;
		public void Clear() { verts.Clear(); }
	}
}
