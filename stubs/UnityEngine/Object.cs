// Stand-in for the Unity engine (UnityEngine.Object): names, destroy at frame end, Instantiate, Find, and "destroyed equals null".
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	public class Object {
		[NonSerialized] string _name;
		[NonSerialized] internal bool destroyed;

		public string name {
			get { return this is Component c && (object)c.go != null ? c.go.name : _name ?? ""; }
			set { if (this is Component c && (object)c.go != null) c.go.name = value; else _name = value; }
		}

		static bool Alive(Object o) => (object)o != null && !o.destroyed;
		public static implicit operator bool(Object o) => Alive(o);
		public static bool operator ==(Object a, Object b) {
			if ((object)b == null) return !Alive(a);
			if ((object)a == null) return !Alive(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object u ? this == u : o == null && !Alive(this);
		public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
		public override string ToString() => name + " (" + GetType().FullName + ")";

		// ---- destroy ----
		static readonly List<(Object obj, float at)> pending = new List<(Object, float)>();

		/// <summary>Destroyed at the end of the frame in which Time.time reaches now + t.</summary>
		public static void Destroy(Object obj, float t = 0f) { if ((object)obj != null) pending.Add((obj, Time.time + t)); }

		internal static void ProcessDestroys() {
			for (int round = 0; round < 100; round++) {
				var due = pending.FindAll(p => p.at <= Time.time);
				if (due.Count == 0) return;
				pending.RemoveAll(p => p.at <= Time.time);
				foreach (var p in due) DestroyNow(p.obj);
			}
		}

		internal static void DestroyNow(Object obj) {
			if (obj.destroyed) return;
			// Destroying a Transform is silently ignored in this stub, while Unity refuses it and
			// logs an error.
			if (obj is GameObject g) g.DestroyTree();
			else if (obj is Component c) { if (!(c is Transform)) c.go.RemoveComponent(c); }
			else obj.destroyed = true;
		}

		// ---- instantiate ----
		public static Object Instantiate(Object original) => Cloner.Clone(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);

		internal Object ShallowCopy() { var o = (Object)MemberwiseClone(); o.destroyed = false; return o; }

		// ---- find ----
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) { var a = FindObjectsOfType(type); return a.Length > 0 ? a[0] : null; }
		public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T));
		/// <summary>Components of the type on active objects in the scene (the array's element type is the asked type).</summary>
		public static Object[] FindObjectsOfType(Type type) {
			var found = new List<Object>();
			foreach (var g in Registry.Objects) {
				if (g.destroyed || !g.live) continue;
				if (type.IsInstanceOfType(g)) found.Add(g);
				foreach (var c in g.components) if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			var arr = (Object[])Array.CreateInstance(type, found.Count);
			for (int i = 0; i < arr.Length; i++) arr[i] = found[i];
			return arr;
		}

		public static void DontDestroyOnLoad(Object target) {
			var g = target as GameObject ?? (target as Component)?.go;
			// The flag is set on any object, child or root, while Unity applies DontDestroyOnLoad
			// only to root objects and warns for others.
			if ((object)g != null) g.dontDestroy = true;
		}

		internal static void ClearPending() { pending.Clear(); }
	}
}
