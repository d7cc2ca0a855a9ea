// Stand-in for the Unity engine (UnityEngine.UI.Text): holds the shown string.
namespace UnityEngine.UI {
	public class Text : MaskableGraphic {
		[SerializeField] protected string m_Text = "";
		public int fontSize = 14;
		public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
	}
}
