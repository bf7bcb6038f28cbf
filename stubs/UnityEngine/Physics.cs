// Stand-in for UnityEngine physics: queries test rays against the live, enabled colliders' world bounds (AABB).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public struct RaycastHit
	{
		internal Vector3 m_Point, m_Normal;
		internal float m_Distance;
		internal Collider m_Collider;
		public Vector3 point { get { return m_Point; } set { m_Point = value; } }
		public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }
		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		static Vector3 _gravity = new Vector3(0f, -9.81f, 0f);
		public static Vector3 gravity { get { return _gravity; } set { _gravity = value; } }

		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(ray, out hit, maxDistance, layerMask);
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return SphereCast(ray.origin, 0f, ray.direction, out hitInfo, maxDistance, layerMask);
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			// Hits come back sorted by distance here, whereas Unity gives RaycastAll results in no
			// guaranteed order.
			return Cast(new Ray(origin, direction), 0f, maxDistance, layerMask).ToArray();
		}
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = Cast(new Ray(origin, direction), radius, maxDistance, layerMask);
			hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
			return hits.Count > 0;
		}

		// Hits sorted by distance; a collider the cast starts inside is not hit (Unity rule).
		static List<RaycastHit> Cast(Ray ray, float radius, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>()) {
				if (!c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				RaycastHit h;
				if (CastBounds(c, c.bounds, ray, radius, maxDistance, out h)) hits.Add(h);
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		internal static bool CastBounds(Collider c, Bounds b, Ray ray, float radius, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			b.Expand(radius * 2f);
			Vector3 o = ray.origin, d = ray.direction, min = b.min, max = b.max;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1;
			for (int i = 0; i < 3; i++) {
				if (Math.Abs(d[i]) < 1E-08f) { if (o[i] < min[i] || o[i] > max[i]) return false; continue; }
				float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > tmin) { tmin = t1; axis = i; }
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			if (axis < 0 || tmin < 0f || tmin > maxDistance) return false;
			Vector3 n = Vector3.zero;
			n[axis] = d[axis] > 0f ? -1f : 1f;
			hit.m_Distance = tmin;
			hit.m_Normal = n;
			hit.m_Point = ray.GetPoint(tmin) - n * radius;
			hit.m_Collider = c;
			return true;
		}
	}

	public class Collider : Component
	{
		bool _enabled = true;
		public bool enabled { get { return _enabled; } set { _enabled = value; } }

		protected virtual Vector3 localCenter { get { return Vector3.zero; } }
		protected virtual Vector3 localSize { get { return Vector3.one; } }

		// World AABB of the local box through the transform.
		public Bounds bounds {
			get {
				Vector3 c = localCenter, e = localSize * 0.5f;
				Bounds b = new Bounds(transform.TransformPoint(c - e), Vector3.zero);
				for (int i = 1; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
				return b;
			}
		}
	}

	public class BoxCollider : Collider
	{
		Vector3 _size = Vector3.one;
		public Vector3 center { get; set; }
		public Vector3 size { get { return _size; } set { _size = value; } }
		protected override Vector3 localCenter { get { return center; } }
		protected override Vector3 localSize { get { return _size; } }
	}

	public class SphereCollider : Collider
	{
		float _radius = 0.5f;
		public Vector3 center { get; set; }
		protected override Vector3 localCenter { get { return center; } }
		/// <summary>
		/// The sphere is tested as its bounding cube. A ray that passes near the cube's corners
		/// therefore hits here, while Unity's test against the actual sphere would miss.
		/// </summary>
		protected override Vector3 localSize { get { return Vector3.one * (_radius * 2f); } }
	}

	public class CapsuleCollider : Collider
	{
		float _radius = 0.5f, _height = 2f;
		int _direction = 1;
		public Vector3 center { get; set; }
		protected override Vector3 localCenter { get { return center; } }
		protected override Vector3 localSize {
			// The capsule is likewise tested as its bounding box, so rays near its rounded ends
			// can hit here where Unity's capsule test would miss.
			get { Vector3 s = Vector3.one * (_radius * 2f); s[_direction] = Math.Max(_height, _radius * 2f); return s; }
		}
	}

	// Its box is the mesh's bounds (none without a mesh).
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		protected override Vector3 localCenter { get { return sharedMesh != null ? sharedMesh.bounds.center : Vector3.zero; } }
		protected override Vector3 localSize { get { return sharedMesh != null ? sharedMesh.bounds.size : Vector3.zero; } }
	}

	// Keeps what is set; forces change the velocity by Unity's ForceMode rules, and the body moves by its
	// velocity (and gravity) whenever its state is read or changed.
	public class Rigidbody : Component
	{
		Vector3 _velocity, _angularVelocity;
		bool _kinematic, _useGravity = true;
		float _mass = 1f, _last = -1f;

		void Sync()
		{
			float now = Time.time, dt = _last < 0f ? 0f : now - _last;
			_last = now;
			if (_kinematic || dt <= 0f) return;
			if (_useGravity) _velocity += Physics.gravity * dt;
			if (drag > 0f) _velocity *= 1f / (1f + drag * dt);
			transform.position += _velocity * dt;
		}

		public Vector3 velocity { get { Sync(); return _velocity; } set { Sync(); _velocity = value; } }
		public Vector3 angularVelocity { get { return _angularVelocity; } set { _angularVelocity = value; } }
		public bool isKinematic { get { return _kinematic; } set { Sync(); _kinematic = value; } }
		public float drag { get; set; }
		public Vector3 centerOfMass { get; set; }
		public Vector3 position { get { Sync(); return transform.position; } set { Sync(); transform.position = value; } }

		static Vector3 Delta(Vector3 v, ForceMode mode, float mass)
		{
			switch (mode) {
				// Force and Acceleration are spread over Time.deltaTime here. Unity applies them
				// over the physics step, Time.fixedDeltaTime, so the velocity change differs
				// whenever the two step lengths differ.
				case ForceMode.Force: return v / mass * Time.deltaTime;
				case ForceMode.Acceleration: return v * Time.deltaTime;
				case ForceMode.Impulse: return v / mass;
				default: return v;
			}
		}
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			Sync();
			if (!_kinematic) _velocity += Delta(force, mode, _mass);
		}
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			// Torque is divided by mass here as if it were a force. Unity scales it by the body's
			// inertia tensor and turns the body by its angular velocity, whereas this stub only
			// stores the angular velocity and never rotates the transform.
			if (!_kinematic) _angularVelocity += Delta(torque, mode, _mass);
		}
		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(transform.rotation * torque, mode); }
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - transform.TransformPoint(centerOfMass), force), mode);
		}
		// Unity's rule: the push points from the (lowered) explosion centre, fading linearly to zero at radius.
		public void AddExplosionForce(float force, Vector3 explosionPosition, float radius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
		{
			Vector3 d = transform.position - (explosionPosition - Vector3.up * upwardsModifier);
			float dist = Vector3.Distance(transform.position, explosionPosition);
			if (radius > 0f && dist > radius) return;
			float f = radius > 0f ? 1f - dist / radius : 1f;
			AddForce(d.normalized * force * f, mode);
		}
	}

	public class WindZone : Component
	{
		public float windMain { get; set; }
	}
}
