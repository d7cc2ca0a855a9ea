// Stand-in for the Unity engine (UnityEngine.UI.Button): onClick listeners; a click is onClick.Invoke().
using UnityEngine.Events;

namespace UnityEngine.UI {
	public class Button : Selectable {
		public class ButtonClickedEvent : UnityEvent { }
		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
	}
}
