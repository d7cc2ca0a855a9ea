// Stand-in for the Unity engine's 2D physics (Collider2D, BoxCollider2D, CircleCollider2D, Rigidbody2D): trigger contacts from overlapping world bounds, no dynamics.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public abstract class Collider2D : Behaviour {
		public bool isTrigger;
		public Vector2 offset;
		internal Vector2 Center => transform.TransformPoint(offset);
		internal Rigidbody2D Body => GetComponentInParent<Rigidbody2D>();
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2(1, 1);
	}

	public class CircleCollider2D : Collider2D {
		public float radius = 0.5f;
	}

	/// <summary>
	/// Empty here, so nothing moves and there is no velocity, mass or gravity, unlike Unity's
	/// Rigidbody2D, which the physics engine simulates.
	/// </summary>
	public class Rigidbody2D : Component { }

	/// <summary>Each frame: OnTriggerEnter2D when two enabled colliders on active objects (one a trigger) start to overlap, OnTriggerExit2D when they stop.</summary>
	internal static class Contacts {
		static List<(Collider2D a, Collider2D b)> current = new List<(Collider2D, Collider2D)>();

		internal static void Step() {
			var cols = Registry.Colliders.FindAll(c => !c.destroyed && c.enabled && c.go.live);
			var now = new List<(Collider2D, Collider2D)>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++) {
					Collider2D a = cols[i], b = cols[j];
					// A pair needs only one trigger here, while Unity also needs a Rigidbody2D on
					// at least one of the two colliders before it sends trigger messages.
					if (!a.isTrigger && !b.isTrigger || ReferenceEquals(a.go, b.go)) continue;
					if (Overlap(a, b)) now.Add((a, b));
				}
			var old = current;
			current = now;
			foreach (var p in old) if (!now.Contains(p)) { Send(p.a, "OnTriggerExit2D", p.b); Send(p.b, "OnTriggerExit2D", p.a); }
			foreach (var p in now) if (!old.Contains(p)) { Send(p.Item1, "OnTriggerEnter2D", p.Item2); Send(p.Item2, "OnTriggerEnter2D", p.Item1); }
		}

		static void Send(Collider2D to, string message, Collider2D other) {
			if (to.destroyed || !to.go.live) return;
			var body = to.Body;
			foreach (var g in body != null && !ReferenceEquals(body.go, to.go) ? new[] { to.go, body.go } : new[] { to.go })
				foreach (var c in g.components.ToArray())
					if (c is MonoBehaviour mb && !mb.destroyed && g.live) Messages.Send(mb, message, other, true);
		}

		static bool Overlap(Collider2D a, Collider2D b) {
			if (a is CircleCollider2D ca && b is CircleCollider2D cb) {
				float r = Radius(ca) + Radius(cb);
				return (ca.Center - cb.Center).sqrMagnitude < r * r;
			}
			if (a is CircleCollider2D c1) return CircleBox(c1, b);
			if (b is CircleCollider2D c2) return CircleBox(c2, a);
			// Boxes are treated as axis-aligned and ignore the object's rotation, unlike Unity's
			// BoxCollider2D, which turns with its transform.
			Vector2 ha = Half(a), hb = Half(b), d = a.Center - b.Center;
			return Math.Abs(d.x) < ha.x + hb.x && Math.Abs(d.y) < ha.y + hb.y;
		}
		static bool CircleBox(CircleCollider2D c, Collider2D box) {
			Vector2 h = Half(box), bc = box.Center, cc = c.Center;
			var q = new Vector2(Mathf.Clamp(cc.x, bc.x - h.x, bc.x + h.x), Mathf.Clamp(cc.y, bc.y - h.y, bc.y + h.y));
			float r = Radius(c);
			return (cc - q).sqrMagnitude < r * r;
		}
		static Vector2 Half(Collider2D c) {
			Vector3 s = c.transform.lossyScale;
			Vector2 size = c is BoxCollider2D b ? b.size : Vector2.zero;
			return new Vector2(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2);
		}
		static float Radius(CircleCollider2D c) { Vector3 s = c.transform.lossyScale; return c.radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); }

		internal static void Clear() { current.Clear(); }
	}
}
