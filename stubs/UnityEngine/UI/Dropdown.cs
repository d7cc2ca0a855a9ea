// Stand-in for the Unity engine (UnityEngine.UI.Dropdown): options and value; a change raises onValueChanged and the prefab's persistent call.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI {
	public class Dropdown : Selectable {
		public class OptionData {
			public string text;
			public Sprite image;
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
		}
		public class DropdownEvent : UnityEvent<int> { }
		[SerializeField] List<OptionData> m_Options = new List<OptionData>();
		[SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();
		[SerializeField] int m_Value;
		public List<OptionData> options { get => m_Options; set => m_Options = value; }
		[SerializeField] GameObject onValueChangedTarget;
		[SerializeField] string onValueChangedMethod;
		public DropdownEvent onValueChanged { get { m_OnValueChanged.persistent = Persistent; return m_OnValueChanged; } set => m_OnValueChanged = value; }
		void Persistent(int v) { if (onValueChangedTarget != null) onValueChangedTarget.SendMessage(onValueChangedMethod, v); }
		public int value {
			get => m_Value;
			set { int v = Mathf.Clamp(value, 0, Mathf.Max(0, m_Options.Count - 1)); if (v == m_Value) return; m_Value = v; onValueChanged.Invoke(v); }
		}
		/// <summary>
		/// The body is empty here, so the caption never changes; in Unity this call copies the
		/// selected option's text and image into the caption.
		/// </summary>
		public void RefreshShownValue() { }
	}
}
