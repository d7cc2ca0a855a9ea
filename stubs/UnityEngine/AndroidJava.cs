// Stand-in for the Unity engine (UnityEngine.AndroidJavaClass, AndroidJavaObject): static calls go to a C# stand-in registered by Java class name (stand-in only: Register).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class AndroidJavaObject : IDisposable {
		/// <summary>The C# object standing in for the Java one (null if none is registered).</summary>
		internal readonly object StandIn;
		internal readonly string className;
		internal AndroidJavaObject(object standIn) { StandIn = standIn; }
		internal AndroidJavaObject(string className, object standIn) { this.className = className; StandIn = standIn; }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject {
		static readonly Dictionary<string, object> standIns = new Dictionary<string, object>();

		/// <summary>Stand-in only: CallStatic/GetStatic on that Java class go to the public instance members of standIn.</summary>
		public static void Register(string javaClassName, object standIn) { standIns[javaClassName] = standIn; }

		public AndroidJavaClass(string className) : base(className, standIns.TryGetValue(className, out var s) ? s : null) { }

		public void CallStatic(string methodName, params object[] args) { Call(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) => As<T>(Call(methodName, args));
		public T GetStatic<T>(string fieldName) {
			if (StandIn == null) { Debug.LogWarning("AndroidJavaClass " + className + ": no stand-in"); return default; }
			var t = StandIn.GetType();
			var f = t.GetField(fieldName);
			return As<T>(f != null ? f.GetValue(StandIn) : t.GetProperty(fieldName)?.GetValue(StandIn));
		}

		object Call(string methodName, object[] args) {
			args = args ?? new object[0];
			if (StandIn == null) { Debug.LogWarning("AndroidJavaClass " + className + ": no stand-in for " + methodName); return null; }
			var m = StandIn.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
				.FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length);
			if (m == null) throw new MissingMethodException(className, methodName);
			return m.Invoke(StandIn, BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		static T As<T>(object v) {
			if (v is T t) return t;
			if (v == null) return default;
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(v);
			return (T)Convert.ChangeType(v, typeof(T));
		}
	}
}
