// Stand-in for the Unity engine (UnityEngine.Sprite, Texture, Texture2D): images known by size only.
namespace UnityEngine {
	public class Texture : Object {
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture {
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Sprite : Object {
		Texture2D tex;
		Rect? r;
		/// <summary>A blank sprite has a 1x1 texture.</summary>
		public Texture2D texture => tex ?? (tex = new Texture2D(1, 1));
		/// <summary>Pixels of the texture it shows (the whole texture unless created with a rect).</summary>
		public Rect rect => r ?? new Rect(0, 0, texture.width, texture.height);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { tex = texture, r = rect };
	}
}
