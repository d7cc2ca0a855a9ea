// Stand-in for the Unity engine (UnityEngine.Resources, UnityEngine.TextAsset): assets by path from the Resources folder (prefab JSON, text), blank placeholders where no file is.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public class TextAsset : Object {
		string _text = "";
		public TextAsset() { }
		public TextAsset(string text) { _text = text ?? ""; }
		public string text => _text;
		public override string ToString() => _text;
	}

	public static class Resources {
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		/// <summary>Resources/&lt;path&gt;.json is a prefab (an inactive template); Resources/&lt;path&gt;.txt or .json a text asset (a path given with its extension finds nothing, as in the engine); otherwise a blank placeholder of the type.</summary>
		public static Object Load(string path, Type type) {
			string key = path + "|" + type.FullName;
			if (cache.TryGetValue(key, out var hit) && hit) return hit;
			string root = Engine.ResourcesRoot ?? "", file = Path.Combine(root, path);
			bool wantsObject = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
			Object r = null;
			if (wantsObject && File.Exists(file + ".json")) {
				var g = PrefabJson.Load(path, file + ".json");
				r = type.IsInstanceOfType(g) ? g : g.GetComponent(type);
			} else if (type == typeof(Object) || type == typeof(TextAsset)) {
				foreach (var f in new[] { file + ".txt", file + ".json" })
					if (File.Exists(f)) { r = new TextAsset(File.ReadAllText(f)) { name = Path.GetFileNameWithoutExtension(path) }; break; }
			}
			if ((object)r == null) r = Placeholder(Path.GetFileName(path), type);
			return cache[key] = r;
		}

		static Object Placeholder(string name, Type type) {
			if (wantsGameObject(type)) {
				var g = new GameObject(name, true);
				return type.IsInstanceOfType(g) ? g : g.AddComponent(type);
			}
			var o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}
		static bool wantsGameObject(Type t) => t == typeof(Object) || t == typeof(GameObject) || t.IsAbstract || typeof(Component).IsAssignableFrom(t);

		public static void UnloadAsset(Object assetToUnload) { }
		public static void UnloadUnusedAssets() { }

		/// <summary>Forgets loaded assets (prefab templates are destroyed).</summary>
		internal static void ClearCache() {
			foreach (var o in cache.Values) { var g = o as GameObject ?? (o as Component)?.go; if ((object)g != null && !g.destroyed) g.DestroyTree(); }
			cache.Clear();
			PrefabJson.Clear();
		}
	}
}
