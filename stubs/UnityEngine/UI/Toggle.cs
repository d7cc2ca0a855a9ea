// Stand-in for the Unity engine (UnityEngine.UI.Toggle): isOn; a change raises onValueChanged and the prefab's persistent call.
using UnityEngine.Events;

namespace UnityEngine.UI {
	public class Toggle : Selectable {
		public class ToggleEvent : UnityEvent<bool> { }
		[SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();
		[SerializeField] GameObject onValueChangedTarget;
		[SerializeField] string onValueChangedMethod;
		public ToggleEvent onValueChanged { get { m_OnValueChanged.persistent = Persistent; return m_OnValueChanged; } set => m_OnValueChanged = value; }
		void Persistent(bool on) { if (onValueChangedTarget != null) onValueChangedTarget.SendMessage(onValueChangedMethod, on); }
		[SerializeField] bool m_IsOn;
		public bool isOn { get => m_IsOn; set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); } }
	}
}
