// Stand-in for the Unity engine (UnityEngine.AudioClip): a sound asset known by name and length (no samples).
namespace UnityEngine {
	public class AudioClip : Object {
		/// <summary>Seconds; settable here (placeholder clips are 1 s long).</summary>
		public float length { get; set; } = 1f;
	}
}
