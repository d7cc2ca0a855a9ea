// Stand-in for the Unity engine (UnityEngine.Input): keys pressed by the host or a test (stand-in only: PressKey) are down during the next stepped frame.
using System.Collections.Generic;

namespace UnityEngine {
	public static partial class Input {
		static HashSet<KeyCode> pending = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

		/// <summary>Stand-in only: the key goes down in the next frame and up in the one after.</summary>
		public static void PressKey(KeyCode key) { pending.Add(key); }
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKey(KeyCode key) => down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => up.Contains(key);

		internal static void NextFrame() { up = down; down = pending; pending = new HashSet<KeyCode>(); }
		internal static void Reset() { pending.Clear(); down.Clear(); up.Clear(); }
	}
}
