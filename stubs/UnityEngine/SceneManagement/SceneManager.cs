// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes are C# builders registered by name (stand-in only: Register); loading replaces the scene's objects.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement {
	public struct Scene {
		public string name { get; internal set; }
	}

	public static class SceneManager {
		static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
		static Scene active = new Scene { name = "" };
		static string pending;

		/// <summary>Stand-in only: the builder that creates the named scene's objects.</summary>
		public static void Register(string sceneName, Action build) {
			int i = scenes.FindIndex(s => s.name == sceneName);
			if (i >= 0) scenes[i] = (sceneName, build); else scenes.Add((sceneName, build));
		}

		/// <summary>Destroys every root object not marked DontDestroyOnLoad, then runs the builder; called during a frame, this happens at the frame's end.</summary>
		public static void LoadScene(string sceneName) {
			if (scenes.FindIndex(s => s.name == sceneName) < 0) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered"); return; }
			if (Engine.InFrame) pending = sceneName; else Load(sceneName);
		}

		public static Scene GetActiveScene() => active;

		static void Load(string sceneName) {
			int i = scenes.FindIndex(s => s.name == sceneName);
			foreach (var g in Registry.Objects.ToArray())
				if (!g.destroyed && !g.dontDestroy && g.transform.parentT == null) g.DestroyTree();
			active = new Scene { name = sceneName };
			scenes[i].build?.Invoke();
		}

		internal static void RunPending() {
			for (int n = 0; pending != null && n < 10; n++) {
				var s = pending; pending = null;
				try { Load(s); } catch (Exception e) { Debug.LogException(e); }
			}
		}

		internal static void Reset() { active = new Scene { name = "" }; pending = null; }
	}
}
