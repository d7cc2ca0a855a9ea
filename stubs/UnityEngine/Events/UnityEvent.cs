// Stand-in for the Unity engine (UnityEngine.Events): UnityAction and UnityEvent with runtime listeners and one persistent call.
using System.Collections.Generic;

namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent {
		readonly List<UnityAction> calls = new List<UnityAction>();
		/// <summary>The persistent call wired in a prefab (target and method), run before the runtime listeners.</summary>
		internal UnityAction persistent;
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void RemoveListener(UnityAction call) { calls.Remove(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		public void Invoke() { persistent?.Invoke(); foreach (var c in calls.ToArray()) c(); }
	}

	public class UnityEvent<T0> {
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		internal UnityAction<T0> persistent;
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		public void Invoke(T0 arg0) { persistent?.Invoke(arg0); foreach (var c in calls.ToArray()) c(arg0); }
	}
}
