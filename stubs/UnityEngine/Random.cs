// Stand-in for the Unity engine (UnityEngine.Random): seeded, deterministic random numbers (System.Random underneath).
namespace UnityEngine {
	public static class Random {
		static int s;
		static System.Random rng = new System.Random(0);
		static Random() { Engine.OnReset += () => InitState(0); }
		/// <summary>Setting the seed restarts the sequence (as InitState).</summary>
		public static int seed { get => s; set => InitState(value); }
		public static void InitState(int seed) { s = seed; rng = new System.Random(seed); }
		/// <summary>A number in [0, 1] (both ends included).</summary>
		public static float value => (float)(rng.Next(0, 16777217) / 16777216.0);
		/// <summary>Float range, max included.</summary>
		public static float Range(float min, float max) => min + (max - min) * value;
		/// <summary>Int range, max excluded (min when max &lt;= min).</summary>
		public static int Range(int min, int max) => max > min ? rng.Next(min, max) : min;
	}
}
