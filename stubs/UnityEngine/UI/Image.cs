// Stand-in for the Unity engine (UnityEngine.UI.Image): holds sprite and fill amount.
namespace UnityEngine.UI {
	public class Image : MaskableGraphic {
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;
		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
		public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
		/// <summary>Sizes the RectTransform to the sprite's pixel size.</summary>
		public void SetNativeSize() { if (m_Sprite != null) rectTransform.sizeDelta = m_Sprite.rect.size; }
	}
}
