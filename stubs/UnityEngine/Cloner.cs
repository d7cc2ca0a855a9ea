// Stand-in for the Unity engine's Instantiate: copies a hierarchy with its components' serialized fields, re-pointing references into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	/// <summary>
	/// Unlike Unity, this cloner leaves a null field null in the copy; Unity's serializer puts a
	/// new instance in a null field of a [Serializable] class type.
	/// </summary>
	internal static class Cloner {
		static readonly Assembly Stubs = typeof(Object).Assembly;
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static Object Clone(Object original, Vector3? pos, Quaternion? rot) {
			if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var srcRoot = original as GameObject ?? (original as Component)?.go;
			if ((object)srcRoot == null) { var o = original.ShallowCopy(); o.name = original.name + "(Clone)"; return o; }
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(GameObject src, GameObject dst)>();
			var root = Build(srcRoot, null, map, pairs);
			root.name = srcRoot.name + "(Clone)";
			foreach (var (s, d) in pairs)
				for (int i = 0; i < s.components.Count; i++) CopyFields(s.components[i], d.components[i], map);
			var t = root.transform;
			if (pos.HasValue) t.position = pos.Value;
			if (rot.HasValue) t.rotation = rot.Value;
			foreach (var (s, d) in pairs) { d.isAsset = false; Registry.Register(d); }
			GameObject.Refresh(root);
			return map[original];
		}

		static GameObject Build(GameObject s, Transform parent, Dictionary<Object, Object> map, List<(GameObject, GameObject)> pairs) {
			var d = new GameObject(s.name, true, s.transform is RectTransform) { tag = s.tag, layer = s.layer, activeSelfField = s.activeSelfField };
			map[s] = d;
			pairs.Add((s, d));
			map[s.transform] = d.transform;
			if (parent != null) { d.transform.parentT = parent; parent.children.Add(d.transform); }
			for (int i = 1; i < s.components.Count; i++) {
				var c = s.components[i];
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = d;
				d.components.Add(n);
				map[c] = n;
			}
			foreach (var ch in s.transform.children) Build(ch.go, d.transform, map, pairs);
			return d;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0) {
			foreach (var f in Fields(src.GetType()))
				if (TryCopy(f.GetValue(src), map, depth, f.DeclaringType.Assembly == Stubs, out var v)) f.SetValue(dst, v);
		}

		/// <summary>Serialized fields: for engine/plug-in stand-ins every field but [NonSerialized] ones (the engine copies its own state); for game types the public and [SerializeField] ones.</summary>
		static FieldInfo[] Fields(Type type) {
			if (fieldCache.TryGetValue(type, out var r)) return r;
			var l = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType) {
				if (t == typeof(MonoBehaviour)) continue;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (t.Assembly == Stubs || (f.IsPublic && !f.IsInitOnly) || f.IsDefined(typeof(SerializeField), true)) l.Add(f);
				}
			}
			return fieldCache[type] = l.ToArray();
		}

		static bool TryCopy(object v, Dictionary<Object, Object> map, int depth, bool engine, out object r) {
			r = v;
			if (v == null) return true;
			if (v is Object o) { if (map.TryGetValue(o, out var m)) r = m; return true; }
			if (v is Delegate) return false;
			var t = v.GetType();
			if (t.IsValueType || v is string) return true;
			if (v is Array a) {
				var na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(TryCopy(a.GetValue(i), map, depth + 1, engine, out var e) ? e : a.GetValue(i), i);
				r = na; return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var x in (IList)v) nl.Add(TryCopy(x, map, depth + 1, engine, out var e) ? e : x);
				r = nl; return true;
			}
			if (t.Namespace != null && t.Namespace.StartsWith("System")) return engine;
			// Nested plain objects deeper than seven levels keep the original's reference here,
			// while Unity's serializer stops at a depth limit of ten.
			if (depth > 7) return true;
			if (t.Assembly != Stubs && !t.IsDefined(typeof(SerializableAttribute), false)) return false;
			r = memberwise.Invoke(v, null);
			CopyFields(v, r, map, depth + 1);
			return true;
		}
	}
}
