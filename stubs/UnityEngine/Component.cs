// Stand-in for the Unity engine (UnityEngine.Component, UnityEngine.Behaviour): a part of a GameObject; Behaviour.enabled sends OnEnable/OnDisable.
using System;

namespace UnityEngine {
	/// <summary>
	/// Unity's Component also offers TryGetComponent and BroadcastMessage, and its Behaviour offers
	/// isActiveAndEnabled; this stub has none of them.
	/// </summary>
	public class Component : Object {
		[NonSerialized] internal GameObject go;
		/// <summary>Added by a RequireComponent (a prefab listing the same type reuses it).</summary>
		[NonSerialized] internal bool autoAdded;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public string tag { get => go.tag; set => go.tag = value; }
		public bool CompareTag(string tag) => go.CompareTag(tag);

		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public Component[] GetComponents(Type type) => go.GetComponents(type);
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public Component GetComponentInChildren(Type type, bool includeInactive = false) => go.GetComponentInChildren(type, includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => go.GetComponentsInChildren(type, includeInactive);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
		public Component GetComponentInParent(Type type) => go.GetComponentInParent(type);

		public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessage(methodName, value, options);
		public void SendMessageUpwards(string methodName, SendMessageOptions options) => go.SendMessageUpwards(methodName, options);
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessageUpwards(methodName, value, options);
	}

	public class Behaviour : Component {
		bool _enabled = true;
		public bool enabled {
			get => _enabled;
			set {
				if (_enabled == value) return;
				_enabled = value;
				if (this is MonoBehaviour mb && (object)go != null && go.live && !destroyed) {
					if (value && !mb.engEnabled) { mb.engEnabled = true; Messages.Send(mb, "OnEnable"); }
					else if (!value && mb.engEnabled) { mb.engEnabled = false; Messages.Send(mb, "OnDisable"); }
				}
			}
		}
	}
}
