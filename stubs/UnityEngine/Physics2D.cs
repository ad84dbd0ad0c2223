// Stand-in for Unity's 2D physics: axis-aligned boxes and circles, raycasts, dynamic and kinematic
// bodies pushed out of solid colliders, and the collision and trigger messages. No rotation, no
// friction, no gravity; joints hold nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		internal virtual Vector2 Center => transform.position;
		internal virtual Vector2 HalfSize => Vector2.zero;
		internal bool Solid => !isTrigger && Live;
		internal bool Live => enabled && !destroyed && gameObject.activeInHierarchy;

		/// <summary>The way out of the other collider for this one: a unit normal and a depth.</summary>
		internal virtual bool Overlap(Collider2D other, out Vector2 normal, out float depth)
		{
			if (other is CircleCollider2D c) return BoxCircle(Center, HalfSize, c.Center, c.radius, -1, out normal, out depth);
			Vector2 d = Center - other.Center, h = HalfSize + other.HalfSize;
			float ox = h.x - Mathf.Abs(d.x), oy = h.y - Mathf.Abs(d.y);
			normal = ox < oy ? new Vector2(Mathf.Sign(d.x), 0) : new Vector2(0, Mathf.Sign(d.y));
			depth = Mathf.Min(ox, oy);
			return ox > 0 && oy > 0;
		}

		// The circle's push out of the box (sign 1) or the box's out of the circle (sign -1).
		internal static bool BoxCircle(Vector2 box, Vector2 half, Vector2 c, float r, float sign, out Vector2 normal, out float depth)
		{
			Vector2 d = c - box;
			Vector2 closest = new Vector2(Mathf.Clamp(d.x, -half.x, half.x), Mathf.Clamp(d.y, -half.y, half.y));
			Vector2 away = d - closest;
			if (away.sqrMagnitude > 0)
			{
				normal = away.normalized * sign;
				depth = r - away.magnitude;
				return depth > 0;
			}
			float ox = half.x - Mathf.Abs(d.x), oy = half.y - Mathf.Abs(d.y);
			normal = (ox < oy ? new Vector2(Mathf.Sign(d.x), 0) : new Vector2(0, Mathf.Sign(d.y))) * sign;
			depth = Mathf.Min(ox, oy) + r;
			return true;
		}

		/// <summary>Where a ray from outside enters this collider, as a distance along the unit direction.</summary>
		internal virtual bool Ray(Vector2 o, Vector2 dir, out float t, out Vector2 normal)
		{
			Vector2 lo = Center - HalfSize, hi = Center + HalfSize;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			normal = Vector2.zero;
			for (int axis = 0; axis < 2; axis++)
			{
				float oa = axis == 0 ? o.x : o.y, da = axis == 0 ? dir.x : dir.y;
				float a = axis == 0 ? lo.x : lo.y, b = axis == 0 ? hi.x : hi.y;
				if (Mathf.Abs(da) < 1e-9f) { if (oa < a || oa > b) { t = 0; return false; } continue; }
				float t1 = (a - oa) / da, t2 = (b - oa) / da;
				if (t1 > t2) (t1, t2) = (t2, t1);
				if (t1 > tMin) { tMin = t1; normal = axis == 0 ? new Vector2(-Mathf.Sign(da), 0) : new Vector2(0, -Mathf.Sign(da)); }
				tMax = Mathf.Min(tMax, t2);
			}
			t = tMin;
			return tMin >= 0 && tMin <= tMax;
		}

		internal bool OverlapPoint(Vector2 p) => Overlap(new CircleCollider2D { radius = 1e-4f, point = p }, out _, out _);
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
		internal override Vector2 HalfSize => size * 0.5f;
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal Vector2? point;
		internal override Vector2 Center => point ?? base.Center;

		internal override bool Overlap(Collider2D other, out Vector2 normal, out float depth)
		{
			if (other is CircleCollider2D c)
			{
				Vector2 d = Center - c.Center;
				normal = d.sqrMagnitude > 0 ? d.normalized : new Vector2(0, 1);
				depth = radius + c.radius - d.magnitude;
				return depth > 0;
			}
			return BoxCircle(other.Center, other.HalfSize, Center, radius, 1, out normal, out depth);
		}

		internal override bool Ray(Vector2 o, Vector2 dir, out float t, out Vector2 normal)
		{
			Vector2 m = o - Center;
			float b = Vector2.Dot(m, dir), c = m.sqrMagnitude - radius * radius, disc = b * b - c;
			t = -b - Mathf.Sqrt(Mathf.Max(disc, 0));
			normal = (o + dir * t - Center).normalized;
			return c > 0 && disc >= 0 && t >= 0;
		}
	}

	public class SpringJoint2D : Component { }

	public enum ForceMode2D { Force, Impulse }

	public class Rigidbody2D : Component
	{
		public float drag, gravityScale = 1;
		public bool isKinematic;
		public Vector2 velocity;
		internal Vector2 force;
		internal Vector2? moveTo;

		public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
		{
			// There is no mass in this stub, so both modes act as they would on a Unity body of
			// mass 1.
			if (mode == ForceMode2D.Impulse) velocity += f; else force += f;
		}

		public void MovePosition(Vector2 position) => moveTo = position;
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point, normal;
	}

	public struct ContactPoint2D
	{
		public Vector2 normal;
	}

	public class Collision2D
	{
		public Collider2D collider;
		public GameObject gameObject => collider.gameObject;
		public ContactPoint2D[] contacts;
	}

	public static class Physics2D
	{
		internal static readonly List<Collider2D> colliders = new List<Collider2D>();
		internal static readonly HashSet<(Collider2D, Collider2D)> overlaps = new HashSet<(Collider2D, Collider2D)>();

		static bool OnMask(Collider2D c, int mask) => c.Solid && (mask & (1 << c.gameObject.layer)) != 0;

		static List<RaycastHit2D> Cast(Vector2 origin, Vector2 direction, float distance, int mask)
		{
			var hits = new List<(float t, RaycastHit2D hit)>();
			Vector2 dir = direction.normalized;
			// Colliders that are triggers or not live are skipped through OnMask, and a ray that
			// starts inside a collider misses it, because the entry distance must be zero or more.
			// Unity's queries hit triggers by default and report a collider they start in.
			foreach (Collider2D c in colliders)
				if (OnMask(c, mask) && c.Ray(origin, dir, out float t, out Vector2 n) && t <= distance)
					hits.Add((t, new RaycastHit2D { collider = c, point = origin + dir * t, normal = n }));
			hits.Sort((a, b) => a.t.CompareTo(b.t));
			return hits.ConvertAll(h => h.hit);
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			List<RaycastHit2D> hits = Cast(origin, direction, distance, layerMask);
			return hits.Count > 0 ? hits[0] : new RaycastHit2D();
		}

		public static int LinecastNonAlloc(Vector2 start, Vector2 end, RaycastHit2D[] results, int layerMask)
		{
			List<RaycastHit2D> hits = Cast(start, end - start, (end - start).magnitude, layerMask);
			int n = System.Math.Min(hits.Count, results.Length);
			hits.CopyTo(0, results, 0, n);
			return n;
		}

		/// <summary>Moves the bodies, pushes dynamic ones out of solid colliders and sends the messages.</summary>
		internal static void Step(float dt)
		{
			var contacts = new List<(GameObject body, Collider2D other, Vector2 normal)>();
			var now = new HashSet<(Collider2D, Collider2D)>();
			foreach (Rigidbody2D body in Engine.Find<Rigidbody2D>())
			{
				if (!body.gameObject.activeInHierarchy) continue;
				Transform t = body.transform;
				if (body.isKinematic)
				{
					if (body.moveTo.HasValue) t.position = new Vector3(body.moveTo.Value.x, body.moveTo.Value.y, t.position.z);
					body.moveTo = null;
					continue;
				}
				body.velocity = (body.velocity + body.force * dt) * (1 / (1 + dt * body.drag));
				body.force = Vector2.zero;
				t.position += (Vector3)(body.velocity * dt);
				foreach (Collider2D own in body.gameObject.GetComponents<Collider2D>())
				{
					if (!own.Live) continue;
					foreach (Collider2D other in colliders)
					{
						if (other.gameObject == body.gameObject || !other.Live) continue;
						if (own.isTrigger || other.isTrigger)
						{
							if (!now.Contains((other, own)) && own.Overlap(other, out _, out _)) now.Add((own, other));
						}
						else if (own.Overlap(other, out Vector2 n, out float depth))
						{
							t.position += (Vector3)(n * depth);
							float into = Vector2.Dot(body.velocity, n);
							if (into < 0) body.velocity -= n * into;
							contacts.Add((body.gameObject, other, n));
						}
					}
				}
			}
			// Only OnCollisionStay2D is sent, once per contact in each step; Unity also sends
			// OnCollisionEnter2D and OnCollisionExit2D.
			foreach (var c in contacts)
			{
				Engine.Send(c.body, "OnCollisionStay2D", new Collision2D { collider = c.other, contacts = new[] { new ContactPoint2D { normal = c.normal } } });
				Engine.Send(c.other.gameObject, "OnCollisionStay2D", new Collision2D { collider = c.body.GetComponent<Collider2D>(), contacts = new[] { new ContactPoint2D { normal = -c.normal } } });
			}
			// Triggers get only OnTriggerEnter2D, on the first step of an overlap; Unity also
			// sends OnTriggerStay2D and OnTriggerExit2D.
			foreach (var pair in now)
			{
				if (overlaps.Contains(pair) || overlaps.Contains((pair.Item2, pair.Item1))) continue;
				Engine.Send(pair.Item1.gameObject, "OnTriggerEnter2D", pair.Item2);
				Engine.Send(pair.Item2.gameObject, "OnTriggerEnter2D", pair.Item1);
			}
			overlaps.Clear();
			overlaps.UnionWith(now);
		}
	}
}
