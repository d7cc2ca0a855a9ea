// Stand-in for the Unity engine's prefab assets: reads Resources/<path>.json (objects, tags, components by type name, field values, children) into an inactive template.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine {
	internal static class PrefabJson {
		static readonly Dictionary<string, GameObject> loaded = new Dictionary<string, GameObject>();
		static Dictionary<string, Type> types;
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static GameObject Load(string path, string file) {
			if (loaded.TryGetValue(path, out var done) && !done.destroyed) return done;
			JsonElement json;
			using (var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
				json = doc.RootElement.Clone();
			var fields = new List<(Component, JsonElement)>();
			var root = Build(json, null, Path.GetFileName(path), fields, path);
			loaded[path] = root;
			foreach (var (c, f) in fields)
				foreach (var p in f.EnumerateObject()) SetMember(c, p.Name, p.Value, root, path);
			return root;
		}

		static GameObject Build(JsonElement e, Transform parent, string defaultName, List<(Component, JsonElement)> fields, string path) {
			var g = new GameObject(e.TryGetProperty("name", out var n) ? n.GetString() : defaultName, true);
			if (e.TryGetProperty("tag", out var v)) g.tag = v.GetString();
			if (e.TryGetProperty("layer", out v)) g.layer = v.GetInt32();
			if (e.TryGetProperty("active", out v)) g.activeSelfField = v.GetBoolean();
			var t = g.transform;
			if (parent != null) { t.parentT = parent; parent.children.Add(t); }
			if (e.TryGetProperty("position", out v)) t.localPosition = (Vector3)Convert(v, typeof(Vector3), g, path);
			if (e.TryGetProperty("rotation", out v)) t.localRotation = (Quaternion)Convert(v, typeof(Quaternion), g, path);
			if (e.TryGetProperty("scale", out v)) t.localScale = (Vector3)Convert(v, typeof(Vector3), g, path);
			if (e.TryGetProperty("components", out v))
				foreach (var ce in v.EnumerateArray()) {
					string tn = ce.GetProperty("type").GetString();
					var type = FindType(tn);
					if (type == null) { Debug.LogWarning("Resources/" + path + ": no component type " + tn); continue; }
					var c = g.components.Find(x => x.autoAdded && x.GetType() == type) ?? g.AddComponent(type);
					c.autoAdded = false;
					if (ce.TryGetProperty("fields", out var f)) fields.Add((c, f));
				}
			if (e.TryGetProperty("children", out v))
				foreach (var ch in v.EnumerateArray()) Build(ch, g.transform, "GameObject", fields, path);
			return g;
		}

		static void SetMember(object target, string name, JsonElement v, GameObject root, string path) {
			try {
				for (var t = target.GetType(); t != null; t = t.BaseType) {
					// Any field, private or not, and any writable property can be set here; Unity
					// serialization fills only public or [SerializeField] fields.
					var f = t.GetField(name, Members);
					if (f != null) { f.SetValue(target, Convert(v, f.FieldType, root, path)); return; }
					var p = t.GetProperty(name, Members);
					if (p != null && p.CanWrite) { p.SetValue(target, Convert(v, p.PropertyType, root, path)); return; }
				}
				Debug.LogWarning("Resources/" + path + ": " + target.GetType().Name + " has no member " + name);
			} catch (Exception e) { Debug.LogWarning("Resources/" + path + ": " + target.GetType().Name + "." + name + ": " + e.Message); }
		}

		static object Convert(JsonElement v, Type type, GameObject root, string path) {
			var u = Nullable.GetUnderlyingType(type) ?? type;
			switch (v.ValueKind) {
				case JsonValueKind.Null: return null;
				case JsonValueKind.True: case JsonValueKind.False: return v.GetBoolean();
				case JsonValueKind.String:
					if (u.IsEnum) return Enum.Parse(u, v.GetString(), true);
					if (u == typeof(string) || u == typeof(object)) return v.GetString();
					return System.Convert.ChangeType(v.GetString(), u, CultureInfo.InvariantCulture);
				case JsonValueKind.Number:
					if (u.IsEnum) return Enum.ToObject(u, v.GetInt64());
					if (u == typeof(object)) return v.GetDouble();
					return System.Convert.ChangeType(v.TryGetInt64(out long l) ? l : v.GetDouble(), u, CultureInfo.InvariantCulture);
				case JsonValueKind.Array:
					var items = v.EnumerateArray().ToList();
					if (u == typeof(Vector2) || u == typeof(Vector3) || u == typeof(Vector4) || u == typeof(Quaternion) || u == typeof(Color) || u == typeof(Rect)) {
						var f = items.Select(x => x.GetSingle()).ToArray();
						float F(int i, float d = 0) => i < f.Length ? f[i] : d;
						if (u == typeof(Vector2)) return new Vector2(F(0), F(1));
						if (u == typeof(Vector3)) return new Vector3(F(0), F(1), F(2));
						if (u == typeof(Vector4)) return new Vector4(F(0), F(1), F(2), F(3));
						if (u == typeof(Color)) return new Color(F(0), F(1), F(2), F(3, 1));
						if (u == typeof(Rect)) return new Rect(F(0), F(1), F(2), F(3));
						return f.Length == 4 ? new Quaternion(F(0), F(1), F(2), F(3)) : Quaternion.Euler(F(0), F(1), F(2));
					}
					if (u.IsArray) {
						var a = Array.CreateInstance(u.GetElementType(), items.Count);
						for (int i = 0; i < items.Count; i++) a.SetValue(Convert(items[i], u.GetElementType(), root, path), i);
						return a;
					}
					var list = (IList)Activator.CreateInstance(u);
					var et = u.IsGenericType ? u.GetGenericArguments()[0] : typeof(object);
					foreach (var x in items) list.Add(Convert(x, et, root, path));
					return list;
				default:
					if (v.TryGetProperty("load", out var lp))
						return Resources.Load(lp.GetString(), typeof(Object).IsAssignableFrom(u) ? u : typeof(Object));
					if (v.TryGetProperty("ref", out var rp)) {
						var t = root.transform.Find(rp.GetString());
						if (t == null) { Debug.LogWarning("Resources/" + path + ": no object at " + rp.GetString()); return null; }
						return u == typeof(GameObject) || u == typeof(Object) ? (object)t.go : t.go.GetComponent(u);
					}
					var o = Activator.CreateInstance(u, true);
					foreach (var p in v.EnumerateObject()) SetMember(o, p.Name, p.Value, root, path);
					return o;
			}
		}

		/// <summary>A component type by full or short name (game types in the global namespace first, then engine ones).</summary>
		static Type FindType(string name) {
			if (types == null || !types.ContainsKey(name)) {
				types = new Dictionary<string, Type>();
				var stubs = typeof(Object).Assembly;
				foreach (var a in AppDomain.CurrentDomain.GetAssemblies()) {
					if (a.IsDynamic || (a != stubs && !a.GetReferencedAssemblies().Any(r => r.Name == stubs.GetName().Name))) continue;
					Type[] ts;
					try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(x => x != null).ToArray(); }
					foreach (var t in ts) {
						if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract) continue;
						types[t.FullName] = t;
						if (!types.TryGetValue(t.Name, out var had) || Rank(t) < Rank(had)) types[t.Name] = t;
					}
				}
			}
			return types.TryGetValue(name, out var r) ? r : null;
		}
		static int Rank(Type t) => t.Namespace == null ? 0 : t.Namespace.StartsWith("UnityEngine") ? 1 : 2;

		internal static void Clear() {
			foreach (var g in loaded.Values) if (!g.destroyed) g.DestroyTree();
			loaded.Clear();
		}
	}
}
