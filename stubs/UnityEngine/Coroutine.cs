// Stand-in for the Unity engine (UnityEngine.Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame): coroutines resumed by the stepped frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string method;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal enum Wait { Frame, Seconds, EndOfFrame, Routine }
		internal Wait wait;
		internal float until;
		internal int frame;
		internal bool atEnd, done;
		internal readonly List<Coroutine> waiters = new List<Coroutine>();
		internal Coroutine() { }
	}

	/// <summary>The coroutine scheduler: each frame, after Update, resumes those whose wait is over.</summary>
	internal static class Coroutines {
		static readonly List<Coroutine> all = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method) {
			if (routine == null) throw new ArgumentNullException(nameof(routine));
			if (owner.destroyed || !owner.go.live) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, root = routine, method = method };
			c.stack.Push(routine);
			all.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c) {
			while (!c.done) {
				var e = c.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); c.done = true; return; }
				if (c.done) return;
				if (!more) {
					c.stack.Pop();
					if (c.stack.Count > 0) continue;
					c.done = true;
					foreach (var w in c.waiters.ToArray()) if (!w.done && w.wait == Coroutine.Wait.Routine) Advance(w);
					return;
				}
				object y = e.Current;
				if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
				c.frame = Engine.FrameCount; c.atEnd = Engine.InEndOfFrame; c.wait = Coroutine.Wait.Frame;
				// Any other yielded value resumes after one frame here, while Unity holds some,
				// such as an AsyncOperation, until their own event.
				switch (y) {
					case WaitForSeconds w: c.wait = Coroutine.Wait.Seconds; c.until = Time.time + w.seconds; break;
					case WaitForEndOfFrame _: c.wait = Coroutine.Wait.EndOfFrame; break;
					case Coroutine r when !r.done: c.wait = Coroutine.Wait.Routine; r.waiters.Add(c); break;
				}
				return;
			}
		}

		/// <summary>One pass: after Update (endOfFrame false) or after LateUpdate for WaitForEndOfFrame.</summary>
		internal static void Run(bool endOfFrame) {
			int f = Engine.FrameCount;
			foreach (var c in all.ToArray()) {
				if (c.done) continue;
				bool later = c.frame < f;
				bool ready;
				switch (c.wait) {
					case Coroutine.Wait.Frame: ready = !endOfFrame && later; break;
					case Coroutine.Wait.Seconds: ready = !endOfFrame && later && Time.time >= c.until - 1e-4f; break;
					case Coroutine.Wait.EndOfFrame: ready = endOfFrame && (later || !c.atEnd); break;
					default: ready = false; break;
				}
				if (ready) Advance(c);
			}
			all.RemoveAll(c => c.done);
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match) {
			foreach (var c in all) if (ReferenceEquals(c.owner, owner) && !c.done && match(c)) c.done = true;
		}
		internal static void StopAll(MonoBehaviour owner) => Stop(owner, c => true);
		internal static void Clear() { foreach (var c in all) c.done = true; all.Clear(); }
	}
}
