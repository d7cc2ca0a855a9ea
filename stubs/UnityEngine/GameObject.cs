// Stand-in for the Unity engine (UnityEngine.GameObject, SendMessageOptions): components, activation with OnEnable/OnDisable, tags, Find, messages.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfField = true, live, isAsset, dontDestroy, dying;
		string _tag = "Untagged";
		/// <summary>
		/// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
		/// defined in the project's tag list.
		/// </summary>
		public string tag { get => _tag; set => _tag = value; }
		public int layer { get; set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components) {
			this.name = name;
			AttachTransform(Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform());
			Registry.Register(this);
			Refresh(this);
			foreach (var t in components) if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
		}
		/// <summary>An object outside the scene (a prefab template or a clone being built).</summary>
		internal GameObject(string name, bool asset, bool rect = false) {
			this.name = name; isAsset = asset;
			AttachTransform(rect ? new RectTransform() : new Transform());
		}
		void AttachTransform(Transform t) { t.go = this; components.Add(t); }

		public GameObject gameObject => this;
		public Transform transform => (Transform)components[0];
		public bool activeSelf => activeSelfField;
		public bool activeInHierarchy => !destroyed && !dying && !isAsset && activeSelfField && (transform.parentT == null || transform.parentT.go.activeInHierarchy);
		/// <summary>Active ignoring whether it is a template (for searches inside prefabs).</summary>
		internal bool ActiveChain => activeSelfField && (transform.parentT == null || transform.parentT.go.ActiveChain);

		public void SetActive(bool value) {
			if (activeSelfField == value) return;
			activeSelfField = value;
			Refresh(this);
		}

		/// <summary>Brings Awake/OnEnable/OnDisable and coroutine stops in line with activeInHierarchy, for g and below.</summary>
		internal static void Refresh(GameObject g) {
			bool now = g.activeInHierarchy;
			if (now != g.live) {
				g.live = now;
				foreach (var c in g.components.ToArray()) {
					if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
					if (g.live != now) break;
					if (now) {
						if (!mb.engAwoken) { mb.engAwoken = true; Messages.Send(mb, "Awake"); }
						if (mb.enabled && g.live && !mb.destroyed) { mb.engEnabled = true; Messages.Send(mb, "OnEnable"); }
					} else {
						Coroutines.StopAll(mb);
						if (mb.engEnabled) { mb.engEnabled = false; Messages.Send(mb, "OnDisable"); }
					}
				}
			}
			foreach (var ch in g.transform.children.ToArray()) Refresh(ch.go);
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type) {
			if (typeof(Transform).IsAssignableFrom(type)) return type == typeof(RectTransform) ? transform.ToRect() : transform;
			// Only the first required type is added here, while Unity's RequireComponent can name
			// up to three types and adds each one that is missing.
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (r.m_Type0 != null && !r.m_Type0.IsAbstract && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0).autoAdded = true;
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (!isAsset) Registry.Register(c);
			if (live && c is MonoBehaviour mb) {
				mb.engAwoken = true; Messages.Send(mb, "Awake");
				if (mb.enabled && live && !mb.destroyed) { mb.engEnabled = true; Messages.Send(mb, "OnEnable"); }
			}
			return c;
		}

		internal void RemoveComponent(Component c) {
			if (c is MonoBehaviour mb) {
				Coroutines.StopAll(mb);
				if (mb.engEnabled) { mb.engEnabled = false; Messages.Send(mb, "OnDisable"); }
				if (mb.engAwoken) Messages.Send(mb, "OnDestroy");
			}
			components.Remove(c);
			c.destroyed = true;
		}

		internal void DestroyTree() {
			dying = true;
			Refresh(this);
			var all = new List<GameObject>();
			Collect(this, all, true);
			foreach (var g in all)
				foreach (var c in g.components.ToArray())
					if (c is MonoBehaviour mb && mb.engAwoken && !mb.destroyed) Messages.Send(mb, "OnDestroy");
			var p = transform.parentT;
			if (p != null) { p.children.Remove(transform); transform.parentT = null; }
			foreach (var g in all) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
		}

		internal static void Collect(GameObject g, List<GameObject> into, bool includeInactive) {
			if (!includeInactive && !g.ActiveChain) return;
			into.Add(g);
			foreach (var ch in g.transform.children) Collect(ch.go, into, includeInactive);
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) {
			foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>() => ToArray<T>(Find(type: typeof(T), self: true));
		public Component[] GetComponents(Type type) => ToArray<Component>(Find(type, true));
		public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		public Component GetComponentInChildren(Type type, bool includeInactive = false) { var l = Find(type, false, includeInactive); return l.Count > 0 ? l[0] : null; }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => ToArray<T>(Find(typeof(T), false, includeInactive));
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => ToArray<Component>(Find(type, false, includeInactive));
		public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
		public Component GetComponentInParent(Type type) {
			for (var t = transform; t != null; t = t.parentT) { var c = t.go.GetComponent(type); if (c != null) return c; }
			return null;
		}

		List<Component> Find(Type type, bool self, bool includeInactive = true) {
			var gs = new List<GameObject>();
			// The object itself is always searched; includeInactive decides only which children are.
			if (self || !includeInactive && !ActiveChain) gs.Add(this); else Collect(this, gs, includeInactive);
			var l = new List<Component>();
			foreach (var g in gs) foreach (var c in g.components) if (!c.destroyed && type.IsInstanceOfType(c)) l.Add(c);
			return l;
		}
		static T[] ToArray<T>(List<Component> l) { var a = new T[l.Count]; for (int i = 0; i < a.Length; i++) a[i] = (T)(object)l[i]; return a; }

		// ---- tags and find ----
		public bool CompareTag(string tag) => _tag == tag;
		/// <summary>An active object by name, or by path "A/B" (leading "/" = from a root).</summary>
		public static GameObject Find(string name) {
			if (name.Contains("/")) {
				string p = name.TrimStart('/'); int i = p.IndexOf('/');
				string first = i < 0 ? p : p.Substring(0, i);
				foreach (var g in Registry.Objects) {
					if (!g.live || g.transform.parentT != null || g.name != first) continue;
					var t = i < 0 ? g.transform : g.transform.Find(p.Substring(i + 1));
					if (t != null && t.go.live) return t.go;
				}
				return null;
			}
			foreach (var g in Registry.Objects) if (g.live && g.name == name) return g;
			return null;
		}
		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
		public static GameObject FindGameObjectWithTag(string tag) {
			// A tag that is not defined gives null in this stub, unlike Unity, which throws.
			foreach (var g in Registry.Objects) if (g.live && g._tag == tag) return g;
			return null;
		}

		// ---- messages ----
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName, SendMessageOptions options) => SendMessageUpwards(methodName, null, options);
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			bool any = false;
			for (var t = transform; t != null; t = t.parentT) any |= t.go.Deliver(methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		bool Deliver(string method, object value) {
			bool any = false;
			foreach (var c in components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) any |= Messages.Send(mb, method, value, true);
			return any;
		}
	}
}
