// Stand-in for the Unity 4 engine (UnityEngine): physics. No simulation: every collider is its
// world-space box (collider.bounds); raycasts test those boxes and triggers fire when boxes overlap.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		// The rigidbody on this object or the nearest one up the hierarchy.
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody r = t.GetComponent<Rigidbody>();
					if (r != null) return r;
				}
				return null;
			}
		}

		// World axis-aligned box around the collider's local box (corners through the transform).
		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBox();
				Vector3 c = local.center, e = local.extents;
				Bounds world = new Bounds(transform.TransformPoint(c - e), Vector3.zero);
				for (int i = 1; i < 8; i++) {
					Vector3 corner = new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z);
					world.Encapsulate(transform.TransformPoint(c + corner));
				}
				return world;
			}
		}

		// The collider's shape as a box in its object's local space (a unit box for a mesh).
		internal virtual Bounds LocalBox() { return new Bounds(Vector3.zero, Vector3.one); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override Bounds LocalBox() { return new Bounds(center, size); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal override Bounds LocalBox() { return new Bounds(center, Vector3.one * (radius * 2f)); }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		// The capsule's axis: 0 X, 1 Y, 2 Z.
		public int direction { get; set; } = 1;

		internal override Bounds LocalBox()
		{
			Vector3 size = Vector3.one * (radius * 2f);
			size[direction] = Math.Max(height, radius * 2f);
			return new Bounds(center, size);
		}
	}

	public class MeshCollider : Collider
	{
	}

	// State only: the body does not move by itself.
	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public float mass { get; set; } = 1f;

		// Pushes the body away from explosionPosition, weaker with distance, none beyond explosionRadius.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
		{
			Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
			Vector3 d = transform.position - from;
			float dist = d.magnitude;
			if (explosionRadius > 0f && dist > explosionRadius) return;
			float strength = explosionForce * (explosionRadius > 0f ? 1f - dist / explosionRadius : 1f);
			if (mode == ForceMode.Force || mode == ForceMode.Impulse) strength /= mass;
			velocity += d.normalized * strength;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		// Nearest collider box the ray enters within distance; a ray starting inside a box does not hit it.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero) return false;
			bool hit = false;
			foreach (Collider c in LiveColliders()) {
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				float d;
				Vector3 n;
				if (!c.bounds.IntersectRay(origin, dir, out d, out n) || n == Vector3.zero || d > distance) continue;
				if (hit && d >= hitInfo.distance) continue;
				hitInfo = new RaycastHit { point = origin + dir * d, normal = n, distance = d, collider = c };
				hit = true;
			}
			return hit;
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
		{
			Vector3 d = end - start;
			return Raycast(start, d, out hitInfo, d.magnitude, layerMask);
		}

		// Enabled colliders on active objects.
		static List<Collider> LiveColliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider))) {
				Collider c = (Collider)o;
				if (c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
			}
			return list;
		}

		// Pairs of colliders whose boxes overlapped at the last step (a trigger on at least one side).
		static List<KeyValuePair<Collider, Collider>> touching = new List<KeyValuePair<Collider, Collider>>();

		// Once a frame: OnTriggerEnter(Collider) for pairs that start overlapping, OnTriggerExit(Collider)
		// for pairs that stop (or whose collider was disabled, deactivated or destroyed), to each side's
		// object and to its rigidbody's object when that is another one.
		internal static void Step()
		{
			List<Collider> cs = LiveColliders();
			Bounds[] boxes = new Bounds[cs.Count];
			for (int i = 0; i < cs.Count; i++) boxes[i] = cs[i].bounds;
			List<KeyValuePair<Collider, Collider>> now = new List<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < cs.Count; i++) {
				for (int j = i + 1; j < cs.Count; j++) {
					Collider a = cs[i], b = cs[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					if (a.gameObject == b.gameObject || !boxes[i].Intersects(boxes[j])) continue;
					Rigidbody ra = a.attachedRigidbody;
					if (ra != null && ra == b.attachedRigidbody) continue;
					now.Add(new KeyValuePair<Collider, Collider>(a, b));
				}
			}
			HashSet<KeyValuePair<Collider, Collider>> nowSet = new HashSet<KeyValuePair<Collider, Collider>>(now, SamePair.instance);
			HashSet<KeyValuePair<Collider, Collider>> oldSet = new HashSet<KeyValuePair<Collider, Collider>>(touching, SamePair.instance);
			foreach (KeyValuePair<Collider, Collider> p in touching) {
				if (nowSet.Contains(p)) continue;
				Send(p.Key, p.Value, "OnTriggerExit");
				Send(p.Value, p.Key, "OnTriggerExit");
			}
			touching = now;
			foreach (KeyValuePair<Collider, Collider> p in now) {
				if (oldSet.Contains(p)) continue;
				Send(p.Key, p.Value, "OnTriggerEnter");
				Send(p.Value, p.Key, "OnTriggerEnter");
			}
		}

		// The same two colliders in either order.
		class SamePair : IEqualityComparer<KeyValuePair<Collider, Collider>>
		{
			public static readonly SamePair instance = new SamePair();

			public bool Equals(KeyValuePair<Collider, Collider> p, KeyValuePair<Collider, Collider> q)
			{
				return ReferenceEquals(p.Key, q.Key) && ReferenceEquals(p.Value, q.Value) || ReferenceEquals(p.Key, q.Value) && ReferenceEquals(p.Value, q.Key);
			}

			public int GetHashCode(KeyValuePair<Collider, Collider> p)
			{
				return RuntimeHelpers.GetHashCode(p.Key) ^ RuntimeHelpers.GetHashCode(p.Value);
			}
		}

		static void Send(Collider self, Collider other, string message)
		{
			if (self == null) return;
			GameObject go = self.gameObject;
			go.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
			Rigidbody r = self.attachedRigidbody;
			if (r != null && r.gameObject != go) r.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
		}
	}
}
