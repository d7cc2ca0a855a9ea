// Stand-in for the Unity engine (UnityEngine.ParticleSystem): play state over scaled time for `duration` seconds (or forever when looping); no particles.
namespace UnityEngine {
	public class ParticleSystem : Component {
		public float duration = 1f;
		public bool loop;
		[System.NonSerialized] bool playing;
		[System.NonSerialized] float start;
		public bool isPlaying => playing && (loop || Time.time - start < duration);
		public void Play(bool withChildren = true) { playing = true; start = Time.time; if (withChildren) Each(p => { if (p != this) p.Play(false); }); }
		public void Stop(bool withChildren = true) { playing = false; if (withChildren) Each(p => { if (p != this) p.Stop(false); }); }
		public bool IsAlive(bool withChildren = true) {
			if (isPlaying) return true;
			if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>()) if (p != this && p.isPlaying) return true;
			return false;
		}
		void Each(System.Action<ParticleSystem> a) { foreach (var p in GetComponentsInChildren<ParticleSystem>()) a(p); }
	}
}
