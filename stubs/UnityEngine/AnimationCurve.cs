// Stand-in for the Unity engine (UnityEngine.AnimationCurve, UnityEngine.Keyframe): a curve of keys evaluated by Hermite interpolation with the keys' tangents.
using System;

namespace UnityEngine {
	public struct Keyframe {
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) : this(time, value, 0, 0) { }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve {
		Keyframe[] k;
		public AnimationCurve() : this(new Keyframe[0]) { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public Keyframe[] keys { get => (Keyframe[])k.Clone(); set { k = (Keyframe[])(value ?? new Keyframe[0]).Clone(); Array.Sort(k, (a, b) => a.time.CompareTo(b.time)); } }
		public int length => k.Length;
		public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1) { return new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1)); }
		/// <summary>Value at time t; clamped to the first/last key outside their range.</summary>
		public float Evaluate(float t) {
			if (k.Length == 0) return 0;
			if (t <= k[0].time) return k[0].value;
			int i = 1;
			while (i < k.Length && k[i].time < t) i++;
			if (i == k.Length) return k[i - 1].value;
			Keyframe a = k[i - 1], b = k[i];
			float d = b.time - a.time;
			if (d <= 0) return b.value;
			float u = (t - a.time) / d, u2 = u * u, u3 = u2 * u;
			return (2 * u3 - 3 * u2 + 1) * a.value + (u3 - 2 * u2 + u) * d * a.outTangent + (-2 * u3 + 3 * u2) * b.value + (u3 - u2) * d * b.inTangent;
		}
	}
}
