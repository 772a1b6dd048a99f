// Stands in for the Unity engine's physics: Collider (Sphere/Box/Capsule/Mesh), CharacterController, Rigidbody,
// Physics (raycasts, trigger messages), RaycastHit, CollisionFlags, ForceMode. No dynamics, no collision response.
// Rules of this stand-in:
// - Every collider is its world-space axis-aligned box: the collider's local box (centre/size, sphere 2r, capsule
//   2r x height along its axis, CharacterController the same upright) through the transform (position, rotation,
//   scale). MeshCollider: its sharedMesh's bounds, else its object's renderer bounds, else a unit box.
// - Raycasts test those boxes (nearest hit; layer mask 1 << layer; triggers are hit as in Unity 3; a ray that
//   starts inside a box does not hit it). The normal is the face of the box the ray enters.
// - Triggers: each frame (Physics.Internal_Step, called by the core) every enabled collider on an active object is
//   paired with every other one on another object when at least one of the two is a trigger and their boxes
//   overlap; both objects get OnTriggerEnter(other) the first frame, OnTriggerStay while it lasts and OnTriggerExit
//   when the boxes part or one collider is disabled or deactivated (none when one is destroyed). Unity's rule that
//   one of the two needs a Rigidbody or CharacterController is NOT applied, so scenes work without extra bodies.
// - CharacterController.Move moves the transform by the motion with no collisions. Ground is the height the
//   object stood at when a Move began after the object was placed by other code (or on its first Move); a
//   downward motion stops there and reports CollisionFlags.Below (isGrounded). Rising is free, so a jump or
//   levitation comes back down to that ground. SimpleMove moves by speed * deltaTime on x/z plus gravity.
// - IgnoreCollision is only recorded; Rigidbody keeps its fields and AddForce changes only its velocity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5
	}

	[Flags]
	public enum CollisionFlags
	{
		None = 0, Sides = 1, CollidedSides = 1, Above = 2, CollidedAbove = 2, Below = 4, CollidedBelow = 4
	}

	public struct RaycastHit
	{
		internal Vector3 m_Point;
		internal Vector3 m_Normal;
		internal float m_Distance;
		internal Collider m_Collider;

		public Vector3 point { get { return m_Point; } set { m_Point = value; } }
		public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }
		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
		public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
	}

	public class Collider : Component
	{
		private bool m_Enabled = true;
		public bool isTrigger;

		public bool enabled {
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public Rigidbody attachedRigidbody {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody rb = t.GetComponent(typeof(Rigidbody)) as Rigidbody;
					if (rb != null) return rb;
				}
				return null;
			}
		}

		// Local box of the collider (before the transform).
		internal virtual void Internal_LocalBox(out Vector3 center, out Vector3 size) {
			center = Vector3.zero;
			size = Vector3.one;
		}

		// World-space axis-aligned bounds.
		public virtual Bounds bounds {
			get {
				Vector3 c, s;
				Internal_LocalBox(out c, out s);
				return Physics.Internal_WorldBounds(transform, c, s);
			}
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) {
			hitInfo = new RaycastHit();
			float d;
			Vector3 n;
			if (!Physics.Internal_RayBox(ray, bounds, distance, out d, out n)) return false;
			hitInfo.m_Point = ray.GetPoint(d);
			hitInfo.m_Normal = n;
			hitInfo.m_Distance = d;
			hitInfo.m_Collider = this;
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override void Internal_LocalBox(out Vector3 c, out Vector3 s) {
			c = center;
			s = Vector3.one * (2f * radius);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override void Internal_LocalBox(out Vector3 c, out Vector3 s) {
			c = center;
			s = size;
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;			// 0 x, 1 y, 2 z

		internal override void Internal_LocalBox(out Vector3 c, out Vector3 s) {
			c = center;
			float d = 2f * radius, l = Mathf.Max(height, d);
			s = new Vector3(direction == 0 ? l : d, direction == 1 ? l : d, direction == 2 ? l : d);
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		public override Bounds bounds {
			get {
				if (sharedMesh != null && sharedMesh.bounds.size.sqrMagnitude > 0f)
					return Physics.Internal_WorldBounds(transform, sharedMesh.bounds.center, sharedMesh.bounds.size);
				Renderer r = GetComponent(typeof(Renderer)) as Renderer;
				if (r != null) return r.bounds;
				return base.bounds;
			}
		}
	}

	public class CharacterController : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		public float slopeLimit = 45f;
		public float stepOffset = 0.3f;
		[NonSerialized] private CollisionFlags m_Flags;
		[NonSerialized] private Vector3 m_Velocity;
		[NonSerialized] private bool m_HasGround;
		[NonSerialized] private float m_GroundY;
		[NonSerialized] private float m_LastY;

		internal override void Internal_LocalBox(out Vector3 c, out Vector3 s) {
			c = center;
			float d = 2f * radius;
			s = new Vector3(d, Mathf.Max(height, d), d);
		}

		public CollisionFlags collisionFlags { get { return m_Flags; } }
		public bool isGrounded { get { return (m_Flags & CollisionFlags.Below) != 0; } }
		public Vector3 velocity { get { return m_Velocity; } }

		public CollisionFlags Move(Vector3 motion) {
			Transform t = transform;
			Vector3 start = t.position;
			// Placed elsewhere by other code (or first move): it stands on ground where it is now.
			if (!m_HasGround || Mathf.Abs(start.y - m_LastY) > 0.001f) {
				m_HasGround = true;
				m_GroundY = start.y;
			}
			Vector3 p = start + motion;
			CollisionFlags flags = CollisionFlags.None;
			if (motion.y < 0f && p.y <= m_GroundY) {
				p.y = Mathf.Min(start.y, m_GroundY);
				flags |= CollisionFlags.Below;
			}
			t.position = p;
			m_LastY = p.y;
			m_Flags = flags;
			m_Velocity = Time.deltaTime > 0f ? (p - start) / Time.deltaTime : Vector3.zero;
			return flags;
		}

		public bool SimpleMove(Vector3 speed) {
			Move(new Vector3(speed.x, Physics.gravity.y, speed.z) * Time.deltaTime);
			return isGrounded;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool isKinematic;
		public bool freezeRotation;
		[NonSerialized] private bool m_Sleeping;

		public void AddForce(Vector3 force) {
			AddForce(force, ForceMode.Force);
		}

		public void AddForce(Vector3 force, ForceMode mode) {
			switch (mode) {
				case ForceMode.Force: velocity += force / mass * Time.deltaTime; break;
				case ForceMode.Acceleration: velocity += force * Time.deltaTime; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				case ForceMode.VelocityChange: velocity += force; break;
			}
			m_Sleeping = false;
		}

		public void Sleep() {
			m_Sleeping = true;
		}

		public void WakeUp() {
			m_Sleeping = false;
		}

		public bool IsSleeping() {
			return m_Sleeping;
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;		// all but layer 2 (Ignore Raycast)

		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		private static readonly HashSet<long> s_Ignored = new HashSet<long>();
		// Trigger pairs overlapping last frame, by the pair of instance ids.
		private static Dictionary<long, Collider[]> s_Touching = new Dictionary<long, Collider[]>();

		private static long Key(Collider a, Collider b) {
			int x = a.GetInstanceID(), y = b.GetInstanceID();
			if (x > y) { int t = x; x = y; y = t; }
			return ((long)x << 32) | (uint)y;
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2) {
			IgnoreCollision(collider1, collider2, true);
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore) {
			if (collider1 == null || collider2 == null) return;
			if (ignore) s_Ignored.Add(Key(collider1, collider2));
			else s_Ignored.Remove(Key(collider1, collider2));
		}

		// Box through the transform: the 8 corners of the local box, in world space, enclosed.
		internal static Bounds Internal_WorldBounds(Transform t, Vector3 center, Vector3 size) {
			Vector3 e = size * 0.5f;
			Bounds b = new Bounds(t.TransformPoint(center - e), Vector3.zero);
			for (int i = 1; i < 8; i++) {
				Vector3 corner = new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z);
				b.Encapsulate(t.TransformPoint(center + corner));
			}
			return b;
		}

		private static float C(Vector3 v, int i) {
			return i == 0 ? v.x : (i == 1 ? v.y : v.z);
		}

		// Slab test: distance to where the ray enters the box, and that face's normal.
		internal static bool Internal_RayBox(Ray ray, Bounds b, float maxDistance, out float distance, out Vector3 normal) {
			distance = 0f;
			normal = Vector3.zero;
			Vector3 o = ray.origin, d = ray.direction, mn = b.min, mx = b.max;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity, sign = 0f;
			int axis = -1;
			for (int i = 0; i < 3; i++) {
				float oi = C(o, i), di = C(d, i), lo = C(mn, i), hi = C(mx, i);
				if (Math.Abs(di) < 1e-9f) {
					if (oi < lo || oi > hi) return false;
					continue;
				}
				float t1 = (lo - oi) / di, t2 = (hi - oi) / di, s = -1f;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; s = 1f; }
				if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			if (axis < 0 || tmin < 0f || tmin > maxDistance) return false;
			distance = tmin;
			normal = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
			return true;
		}

		private static List<Collider> Live() {
			List<Collider> list = new List<Collider>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider))) {
				Collider c = (Collider)o;
				if (c.enabled) list.Add(c);
			}
			return list;
		}

		public static bool Raycast(Ray ray) {
			RaycastHit hit;
			return Raycast(ray, out hit, float.PositiveInfinity, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, float distance) {
			RaycastHit hit;
			return Raycast(ray, out hit, distance, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, float distance, int layerMask) {
			RaycastHit hit;
			return Raycast(ray, out hit, distance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) {
			return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) {
			return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers);
		}

		// The nearest collider box on a layer in the mask.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) {
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider c in Live()) {
				if (((1 << c.gameObject.layer) & layerMask) == 0) continue;
				RaycastHit h;
				if (c.Raycast(ray, out h, distance) && (!found || h.m_Distance < hitInfo.m_Distance)) {
					hitInfo = h;
					found = true;
				}
			}
			return found;
		}

		private static bool Overlap(Bounds a, Bounds b) {
			Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
			return amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y && amin.z <= bmax.z && amax.z >= bmin.z;
		}

		private static void Send(Collider to, string message, Collider other) {
			if (to == null || !to.gameObject.activeInHierarchy) return;
			to.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
		}

		// Called by the core once a frame after LateUpdate: OnTriggerEnter/Stay/Exit.
		internal static void Internal_Step() {
			List<Collider> all = Live();
			Bounds[] boxes = new Bounds[all.Count];
			for (int i = 0; i < all.Count; i++) boxes[i] = all[i].bounds;
			Dictionary<long, Collider[]> now = new Dictionary<long, Collider[]>();
			for (int i = 0; i < all.Count; i++) {
				for (int j = i + 1; j < all.Count; j++) {
					Collider a = all[i], b = all[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					if ((object)a.gameObject == (object)b.gameObject) continue;
					if (Overlap(boxes[i], boxes[j])) now[Key(a, b)] = new Collider[] { a, b };
				}
			}
			Dictionary<long, Collider[]> before = s_Touching;
			s_Touching = now;
			foreach (KeyValuePair<long, Collider[]> p in now) {
				string message = before.ContainsKey(p.Key) ? "OnTriggerStay" : "OnTriggerEnter";
				Collider a = p.Value[0], b = p.Value[1];
				if (a == null || b == null) continue;
				Send(a, message, b);
				if (a == null || b == null) continue;
				Send(b, message, a);
			}
			foreach (KeyValuePair<long, Collider[]> p in before) {
				if (now.ContainsKey(p.Key) || p.Value[0] == null || p.Value[1] == null) continue;
				Send(p.Value[0], "OnTriggerExit", p.Value[1]);
				Send(p.Value[1], "OnTriggerExit", p.Value[0]);
			}
		}
	}
}
