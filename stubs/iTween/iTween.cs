// Stand-in for the iTween plug-in: each tween is an iTween component on the tweened object that moves its
// values over the stepped frames (scaled or unscaled time), then sends oncomplete and removes itself.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour {
	public enum EaseType { easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo, easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic, punch }
	public enum LoopType { none, loop, pingPong }
	enum Kind { Move, Scale, Rotate, Shake, ShakeRotation, Value, Audio }

	static readonly List<iTween> live = new List<iTween>();
	Kind kind; Hashtable args; int mode, mask, dims; // mode 0 To, 1 From, 2 By; mask: axes written; dims of a ValueTo value (0 = int)
	bool local, unscaled, started, paused, done;
	float time = 1f, delay, elapsed;
	EaseType ease = EaseType.easeOutExpo; LoopType loop;
	Vector3 a, b, last; AudioSource source;

	/// <summary>Key/value pairs to a table; keys are case-insensitive.</summary>
	public static Hashtable Hash(params object[] args) {
		var h = new Hashtable();
		// Pairs are read two at a time and a trailing key with no value is dropped. iTween's own
		// Hash logs an error and returns null when the argument count is odd.
		for (int i = 0; i + 1 < args.Length; i += 2) h[((string)args[i]).ToLowerInvariant()] = args[i + 1];
		return h;
	}
	public static void MoveTo(GameObject target, Hashtable args) => Launch(target, args, Kind.Move, 0);
	public static void MoveFrom(GameObject target, Hashtable args) => Launch(target, args, Kind.Move, 1);
	public static void MoveBy(GameObject target, Hashtable args) => Launch(target, args, Kind.Move, 2);
	public static void ScaleTo(GameObject target, Hashtable args) => Launch(target, args, Kind.Scale, 0);
	public static void ScaleFrom(GameObject target, Hashtable args) => Launch(target, args, Kind.Scale, 1);
	public static void RotateTo(GameObject target, Hashtable args) => Launch(target, args, Kind.Rotate, 0);
	public static void RotateBy(GameObject target, Hashtable args) => Launch(target, args, Kind.Rotate, 2);
	public static void ValueTo(GameObject target, Hashtable args) => Launch(target, args, Kind.Value, 0);
	public static void AudioTo(GameObject target, Hashtable args) => Launch(target, args, Kind.Audio, 0);
	public static void ShakePosition(GameObject target, Vector3 amount, float time) => Launch(target, Hash("amount", amount, "time", time), Kind.Shake, 0);
	public static void ShakeRotation(GameObject target, Vector3 amount, float time) => Launch(target, Hash("amount", amount, "time", time), Kind.ShakeRotation, 0);
	public static void ShakeRotation(GameObject target, Hashtable args) => Launch(target, args, Kind.ShakeRotation, 0);
	/// <summary>Ends every tween on the object, without oncomplete.</summary>
	public static void Stop(GameObject target) { foreach (var t in target.GetComponents<iTween>()) t.Kill(); }
	/// <summary>Freezes every running tween; tweens made later run.</summary>
	public static void Pause() { live.RemoveAll(t => t == null); foreach (var t in live) t.paused = true; }
	public static void Resume() { live.RemoveAll(t => t == null); foreach (var t in live) t.paused = false; }

	static void Launch(GameObject target, Hashtable h, Kind kind, int mode) {
		var t = target.AddComponent<iTween>();
		t.kind = kind; t.args = h; t.mode = mode;
		if (h.Contains("time")) t.time = F(h["time"]);
		if (h.Contains("delay")) t.delay = F(h["delay"]);
		object e = h["easetype"], l = h["looptype"];
		if (e != null) t.ease = e is string s ? (EaseType)Enum.Parse(typeof(EaseType), s, true) : (EaseType)e;
		if (l != null) t.loop = l is string s2 ? (LoopType)Enum.Parse(typeof(LoopType), s2, true) : (LoopType)l;
		t.local = h["islocal"] is bool b && b;
		t.unscaled = h["ignoretimescale"] is bool u && u;
		live.Add(t);
		if (mode == 1) t.Begin(); // a From tween jumps to the given values at once, then runs back after its delay
	}

	static float F(object o) => Convert.ToSingle(o);
	static Vector3 V(object o) => o is Vector3 v ? v : o is Vector2 w ? new Vector3(w.x, w.y, 0f) : new Vector3(F(o), 0f, 0f);
	static float C(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
	static Vector3 Mix(Vector3 v, Vector3 w, int mask) => new Vector3((mask & 1) != 0 ? w.x : v.x, (mask & 2) != 0 ? w.y : v.y, (mask & 4) != 0 ? w.z : v.z);

	int Channel => kind == Kind.Scale ? 1 : kind == Kind.Rotate || kind == Kind.ShakeRotation ? 2 : 0;
	Vector3 Get() {
		var tr = transform;
		switch (Channel) {
			case 0: return local ? tr.localPosition : tr.position;
			case 1: return tr.localScale;
			default: return local ? tr.localEulerAngles : tr.eulerAngles;
		}
	}
	void Put(Vector3 v) {
		var tr = transform; v = Mix(Get(), v, mask);
		switch (Channel) {
			case 0: if (local) tr.localPosition = v; else tr.position = v; break;
			case 1: tr.localScale = v; break;
			default: if (local) tr.localEulerAngles = v; else tr.eulerAngles = v; break;
		}
	}

	void Begin() {
		started = true;
		if (kind == Kind.Value) {
			object f = args["from"], t = args["to"];
			a = V(f); b = V(t);
			dims = f is int && t is int ? 0 : f is Vector3 ? 3 : f is Vector2 ? 2 : 1;
			return;
		}
		if (kind == Kind.Audio) {
			source = args["audiosource"] as AudioSource ?? GetComponent<AudioSource>();
			a = new Vector3(source != null ? source.volume : 0f, 0f, 0f); b = new Vector3(F(args["volume"] ?? 1f), 0f, 0f);
			return;
		}
		Vector3 cur = Get(), v = mode == 2 || kind >= Kind.Shake ? Vector3.zero : cur;
		object whole = args[kind == Kind.Move ? "position" : kind == Kind.Scale ? "scale" : kind == Kind.Rotate ? "rotation" : "amount"] ?? args["amount"];
		if (whole != null) { v = V(whole); mask = 7; }
		for (int i = 0; i < 3; i++) {
			object o = args[i == 0 ? "x" : i == 1 ? "y" : "z"];
			if (o != null) { v = Mix(v, new Vector3(F(o), F(o), F(o)), 1 << i); mask |= 1 << i; }
		}
		if (kind == Kind.Shake || kind == Kind.ShakeRotation) { b = v; mask = 7; return; }
		foreach (var o in GetComponents<iTween>()) // a newer tween of the same kind takes over the axes it drives
			if (o != this && o.started && !o.done && o.kind == kind && (o.mask & mask) != 0) o.Kill();
		if (mode == 2) { a = cur; b = cur + v * (kind == Kind.Rotate ? 360f : 1f); return; }
		a = mode == 1 ? v : cur; b = mode == 1 ? cur : v;
		if (kind == Kind.Rotate) // the shorter way round
			for (int i = 0; i < 3; i++) { float d = ((C(b, i) - C(a, i)) % 360f + 540f) % 360f - 180f; b = Mix(b, new Vector3(C(a, 0) + d, C(a, 1) + d, C(a, 2) + d), 1 << i); }
		if (mode == 1) Put(a);
	}

	void Kill() { done = true; Destroy(this); }
	void OnDestroy() => live.Remove(this);

	void Update() {
		if (args == null) { Destroy(this); return; } // a copy made by Instantiate carries no tween
		if (paused || done) return;
		float dt = unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
		if (delay > 0f) { delay -= dt; return; }
		if (!started) Begin();
		elapsed += dt;
		float p = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
		Apply(p);
		if (p < 1f) return;
		if (loop != LoopType.none) {
			elapsed = 0f;
			if (loop == LoopType.pingPong) { var s = a; a = b; b = s; }
			return;
		}
		Kill();
		Send(args["oncompletetarget"], args["oncomplete"] as string, args["oncompleteparams"]);
	}

	void Apply(float p) {
		Vector3 v = p >= 1f ? b : a + (b - a) * Ease(ease, p);
		switch (kind) {
			case Kind.Value:
				Send(args["onupdatetarget"], args["onupdate"] as string, dims == 0 ? (object)(int)Math.Round(v.x) : dims == 1 ? (object)v.x : dims == 2 ? (object)new Vector2(v.x, v.y) : v);
				break;
			case Kind.Audio: if (source != null) source.volume = v.x; break;
			case Kind.Shake: case Kind.ShakeRotation:
				// Shake offsets here follow fixed sine waves that shrink with 1 - p, so a run
				// repeats exactly. iTween itself picks random offsets within the amount.
				Vector3 off = p >= 1f ? Vector3.zero : new Vector3(b.x * Mathf.Sin(elapsed * 97f), b.y * Mathf.Sin(elapsed * 89f + 1f), b.z * Mathf.Sin(elapsed * 83f + 2f)) * (1f - p);
				Put(Get() - last + off); last = off;
				break;
			default: Put(v); break;
		}
	}

	void Send(object target, string method, object value) {
		if (method == null) return;
		var go = target as GameObject ?? gameObject;
		if (go == null) return;
		if (value == null) go.SendMessage(method, SendMessageOptions.DontRequireReceiver);
		else go.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
	}

	static float Ease(EaseType e, float t) {
		int i = (int)e;
		if (e == EaseType.linear || e == EaseType.punch) return t;
		if (e == EaseType.spring) return 1f - Mathf.Cos(t * Mathf.PI * 4.5f) * (1f - t) * (1f - t);
		int family = i < 21 ? i / 3 : 7 + (i - 23) / 3, form = i < 21 ? i % 3 : (i - 23) % 3;
		return form == 0 ? In(family, t) : form == 1 ? 1f - In(family, 1f - t) : t < .5f ? In(family, 2f * t) / 2f : 1f - In(family, 2f - 2f * t) / 2f;
	}
	/// <summary>The ease-in curve of a family: quad, cubic, quart, quint, sine, expo, circ, bounce, back, elastic.</summary>
	static float In(int family, float t) {
		switch (family) {
			case 0: case 1: case 2: case 3: return Mathf.Pow(t, family + 2);
			case 4: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
			case 5: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
			case 6: return 1f - Mathf.Sqrt(1f - t * t);
			case 7: return 1f - BounceOut(1f - t);
			case 8: return t * t * (2.70158f * t - 1.70158f);
			default: return t <= 0f || t >= 1f ? t : -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * 2f * Mathf.PI / .3f);
		}
	}
	static float BounceOut(float x) {
		const float k = 7.5625f, d = 2.75f;
		if (x < 1f / d) return k * x * x;
		if (x < 2f / d) { x -= 1.5f / d; return k * x * x + .75f; }
		if (x < 2.5f / d) { x -= 2.25f / d; return k * x * x + .9375f; }
		x -= 2.625f / d; return k * x * x + .984375f;
	}
}
