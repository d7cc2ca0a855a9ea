// Stand-in for the Unity engine's player loop (stand-in only API: Engine) and UnityEngine.Time: frames stepped by the host and the tests, no real time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public static class Engine {
		public const float FrameTime = 1f / 60f;
		public static int FrameCount { get; private set; }
		internal static bool InFrame, InEndOfFrame;
		/// <summary>Raised by Reset, for other stand-ins to clear their own statics.</summary>
		public static event Action OnReset;

		static string resourcesRoot;
		/// <summary>The Resources folder; default: the first "Resources" folder found walking up from the program's folder.</summary>
		public static string ResourcesRoot {
			get {
				if (resourcesRoot == null)
					for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
						if (Directory.Exists(Path.Combine(d.FullName, "Resources"))) { resourcesRoot = Path.Combine(d.FullName, "Resources"); break; }
				return resourcesRoot;
			}
			set { resourcesRoot = value; Resources.ClearCache(); }
		}

		/// <summary>Runs frames: Start of new behaviours, trigger contacts, Update, coroutines, LateUpdate, end-of-frame coroutines, destroys, scene load.</summary>
		public static void Step(int frames = 1) {
			for (int i = 0; i < frames; i++) {
				InFrame = true;
				try {
					FrameCount++;
					Time.Advance();
					Input.NextFrame();
					RunStarts();
					Contacts.Step();
					Call("Update");
					Coroutines.Run(false);
					Call("LateUpdate");
					InEndOfFrame = true;
					Coroutines.Run(true);
					InEndOfFrame = false;
					Object.ProcessDestroys();
				} finally { InFrame = InEndOfFrame = false; }
				SceneManager.RunPending();
				Registry.Compact();
			}
		}

		public static void Run(float seconds) => Step((int)Math.Ceiling(seconds / (double)FrameTime - 1e-3));

		/// <summary>The app loses (true) or regains (false) focus: OnApplicationFocus and OnApplicationPause to every active behaviour.</summary>
		public static void SetPaused(bool paused) {
			foreach (var mb in Registry.Behaviours.ToArray()) {
				if (mb.destroyed || !mb.go.live) continue;
				if (paused) { Messages.Send(mb, "OnApplicationFocus", false, true); Messages.Send(mb, "OnApplicationPause", true, true); }
				else { Messages.Send(mb, "OnApplicationPause", false, true); Messages.Send(mb, "OnApplicationFocus", true, true); }
			}
		}

		/// <summary>Destroys every object (DontDestroyOnLoad ones and loaded prefabs too) and clears time, input, records; keeps scene builders and registered Java stand-ins.</summary>
		public static void Reset() {
			for (int round = 0; round < 5; round++)
				foreach (var g in Registry.Objects.ToArray())
					if (!g.destroyed && g.transform.parentT == null) { try { g.DestroyTree(); } catch (Exception e) { Debug.LogException(e); } }
			Resources.ClearCache();
			Coroutines.Clear();
			Object.ClearPending();
			Contacts.Clear();
			Registry.Clear();
			FrameCount = 0; InFrame = InEndOfFrame = false;
			Time.Reset(); Input.Reset(); Application.Reset(); Social.Reset(); SceneManager.Reset();
			OnReset?.Invoke();
		}

		static void RunStarts() {
			for (int round = 0; round < 20; round++) {
				bool any = false;
				foreach (var mb in Registry.Behaviours.ToArray()) {
					if (mb.engStarted || mb.destroyed || !mb.engEnabled) continue;
					mb.engStarted = any = true;
					Messages.Send(mb, "Start");
				}
				if (!any) return;
			}
		}

		static void Call(string message) {
			foreach (var mb in Registry.Behaviours.ToArray())
				if (mb.engStarted && mb.engEnabled && !mb.destroyed && Messages.Find(mb.GetType(), message, 0, false) != null)
					Messages.Send(mb, message);
		}
	}

	public static class Time {
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float deltaTime => Engine.FrameTime * timeScale;
		public static float unscaledDeltaTime => Engine.FrameTime;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		internal static void Advance() { time += deltaTime; realtimeSinceStartup += Engine.FrameTime; }
		internal static void Reset() { time = realtimeSinceStartup = 0; timeScale = 1f; fixedDeltaTime = 0.02f; }
	}

	/// <summary>Every object in the scene (not prefab templates), in creation order.</summary>
	internal static class Registry {
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
		internal static readonly List<Collider2D> Colliders = new List<Collider2D>();
		internal static void Register(GameObject g) { Objects.Add(g); foreach (var c in g.components) Register(c); }
		internal static void Register(Component c) {
			if (c is MonoBehaviour mb) Behaviours.Add(mb);
			else if (c is Collider2D col) Colliders.Add(col);
		}
		internal static void Compact() { Objects.RemoveAll(o => o.destroyed); Behaviours.RemoveAll(o => o.destroyed); Colliders.RemoveAll(o => o.destroyed); }
		internal static void Clear() { Objects.Clear(); Behaviours.Clear(); Colliders.Clear(); }
	}

	/// <summary>Script messages by reflection (private ones count), cached per type; exceptions are logged as the engine does.</summary>
	internal static class Messages {
		static readonly Dictionary<(Type, string, int, bool), MethodInfo> cache = new Dictionary<(Type, string, int, bool), MethodInfo>();

		/// <summary>The most derived method of that name taking argCount parameters (or, if fewer is allowed, none).</summary>
		internal static MethodInfo Find(Type type, string name, int argCount, bool allowFewer) {
			var key = (type, name, argCount, allowFewer);
			if (cache.TryGetValue(key, out var m)) return m;
			MethodInfo fewer = null;
			for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
					int n = mi.GetParameters().Length;
					if (n == argCount) { m = mi; break; }
					if (allowFewer && n == 0 && fewer == null) fewer = mi;
				}
			return cache[key] = m ?? fewer;
		}

		/// <summary>Calls the message if the behaviour has it; an IEnumerator result runs as a coroutine.</summary>
		internal static bool Send(MonoBehaviour mb, string name, object arg = null, bool hasArg = false) {
			var m = Find(mb.GetType(), name, hasArg ? 1 : 0, hasArg);
			if (m == null) return false;
			try {
				object[] args = null;
				if (m.GetParameters().Length == 1) {
					var pt = m.GetParameters()[0].ParameterType;
					args = new[] { arg == null && pt.IsValueType ? Activator.CreateInstance(pt) : arg };
				}
				var r = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
				if (r is IEnumerator e && !mb.destroyed && mb.go.live) mb.StartCoroutine(e);
			} catch (Exception e) { Debug.LogException(e); }
			return true;
		}
	}
}
