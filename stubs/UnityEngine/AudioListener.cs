// Stand-in for the Unity engine (UnityEngine.AudioListener): marks the hearing object; global volume and pause as state.
namespace UnityEngine {
	public class AudioListener : Behaviour {
		public static float volume = 1f;
		public static bool pause;
		static AudioListener() { Engine.OnReset += () => { volume = 1f; pause = false; }; }
	}
}
