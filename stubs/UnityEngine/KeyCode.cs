// Stand-in for the Unity engine (UnityEngine.KeyCode): the keys the game uses (values as Unity's).
namespace UnityEngine {
	public enum KeyCode { None = 0, Escape = 27 }
}
