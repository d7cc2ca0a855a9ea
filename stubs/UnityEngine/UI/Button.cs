// Stand-in for the Unity engine (UnityEngine.UI.Button): onClick listeners and the prefab's persistent call (onClickTarget, onClickMethod); a click is onClick.Invoke().
using UnityEngine.Events;

namespace UnityEngine.UI {
	public class Button : Selectable {
		public class ButtonClickedEvent : UnityEvent { }
		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		[SerializeField] GameObject onClickTarget;
		[SerializeField] string onClickMethod;
		public ButtonClickedEvent onClick { get { m_OnClick.persistent = Persistent; return m_OnClick; } set => m_OnClick = value; }
		void Persistent() { if (onClickTarget != null) onClickTarget.SendMessage(onClickMethod); }
	}
}
