// Stand-in for the Unity engine (UnityEngine.Input): keys pressed by the host or a test (stand-in only: PressKey) are down during the next stepped frame.
using System.Collections.Generic;

namespace UnityEngine {
	public static partial class Input {
		static HashSet<KeyCode> pending = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

		/// <summary>Stand-in only: the key is down during the next stepped frame.</summary>
		public static void PressKey(KeyCode key) { pending.Add(key); }
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);

		internal static void NextFrame() { down = pending; pending = new HashSet<KeyCode>(); }
		internal static void Reset() { pending.Clear(); down.Clear(); }
	}
}
