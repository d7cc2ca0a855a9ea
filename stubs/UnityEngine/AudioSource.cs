// Stand-in for the Unity engine (UnityEngine.AudioSource): playback state on the audio clock (AudioSettings.dspTime); no sound.
namespace UnityEngine {
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop, mute, playOnAwake = true;
		[System.NonSerialized] bool playing, paused;
		[System.NonSerialized] double start;
		[System.NonSerialized] float pausedAt;
		float Position { get { if (!playing) return 0; if (paused) return pausedAt; float p = (float)System.Math.Max(0, AudioSettings.dspTime - start); return loop && clip != null && clip.length > 0 ? p % clip.length : p; } }
		/// <summary>True from Play/PlayScheduled until the clip's end (always while looping), not while paused.</summary>
		public bool isPlaying => playing && !paused && clip != null && (loop || AudioSettings.dspTime - start < clip.length);
		public float time { get => Position; set { start = AudioSettings.dspTime - value; pausedAt = value; } }
		public void Play() { PlayScheduled(AudioSettings.dspTime); }
		public void PlayDelayed(float delay) { PlayScheduled(AudioSettings.dspTime + delay); }
		public void PlayScheduled(double time) { playing = true; paused = false; start = time; }
		public void Stop() { playing = paused = false; }
		public void Pause() { if (!playing || paused) return; pausedAt = Position; paused = true; }
		public void UnPause() { if (!paused) return; paused = false; start = AudioSettings.dspTime - pausedAt; }
	}
}
