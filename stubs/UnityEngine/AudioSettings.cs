// Stand-in for the Unity engine (UnityEngine.AudioSettings): the audio clock follows the stepped unscaled time.
namespace UnityEngine {
	public static class AudioSettings {
		public static double dspTime => Time.realtimeSinceStartup;
	}
}
