// Stand-in for Unity's colliders, Collision and ContactPoint: shapes give world bounds and ray hits for Physics.Raycast; collision messages are sent by hosts/tests with a constructed Collision.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		public Bounds bounds { get { return GetBounds(); } }

		internal virtual Bounds GetBounds() { return new Bounds(transform.position, Vector3.zero); }

		internal virtual bool RaycastShape(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
		{
			return Physics.RayBox(origin, dir, GetBounds(), out distance, out normal);
		}

		internal static Bounds BoxBounds(Transform t, Vector3 center, Vector3 size)
		{
			Vector3 e = size * 0.5f;
			Bounds result = new Bounds(t.TransformPoint(center - e), Vector3.zero);
			for (int i = 1; i < 8; i++)
				result.Encapsulate(t.TransformPoint(center + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
			return result;
		}

		internal static float MaxScale(Transform t)
		{
			Vector3 s = t.lossyScale;
			return Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		/// <summary>
		/// Rays test the world axis-aligned bounds, so a rotated box is hit over its larger
		/// enclosing box, not the oriented box Unity tests.
		/// </summary>
		internal override Bounds GetBounds() { return BoxBounds(transform, center, size); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal override Bounds GetBounds() { return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * radius * MaxScale(transform))); }

		internal override bool RaycastShape(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 c = transform.TransformPoint(center), oc = origin - c;
			float r = radius * MaxScale(transform), b = Vector3.Dot(oc, dir), q = oc.sqrMagnitude - r * r;
			if (q < 0f || b > 0f || b * b < q)
				return false;
			distance = -b - (float)Math.Sqrt(b * b - q);
			normal = (origin + dir * distance - c).normalized;
			return true;
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;

		/// <summary>
		/// Rays hit this capsule as its bounding box through the base RaycastShape, so corners give
		/// hits that Unity's rounded capsule misses.
		/// </summary>
		internal override Bounds GetBounds()
		{
			Vector3 size = Vector3.one * (2f * radius);
			size[direction] = Math.Max(height, 2f * radius);
			return BoxBounds(transform, center, size);
		}
	}

	public struct WheelHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float force { get; set; }
		public Collider collider { get; set; }
	}

	public class WheelCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float suspensionDistance { get; set; } = 0.3f;

		internal override Bounds GetBounds() { return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * radius * MaxScale(transform))); }

		internal override bool RaycastShape(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			return false;
		}

		public bool GetGroundHit(out WheelHit hit)
		{
			hit = new WheelHit();
			Rigidbody body = attachedRigidbody;
			RaycastHit ray;
			if (!enabled || !gameObject.activeInHierarchy)
				return false;
			if (!Physics.Cast(transform.TransformPoint(center), transform.rotation * Vector3.down, radius * MaxScale(transform) + suspensionDistance, Physics.DefaultRaycastLayers, body, false, out ray))
				return false;
			hit.point = ray.point;
			hit.normal = ray.normal;
			hit.collider = ray.collider;
			// A rest estimate, unlike Unity's suspension force: the body's weight shared evenly,
			// e.g. mass 1000, gravity 9.81 and four wheels give about 2452.5.
			hit.force = body != null ? body.mass * Physics.gravity.magnitude / Math.Max(1, body.GetComponentsInChildren<WheelCollider>().Length) : 0f;
			return true;
		}
	}

	public class TerrainCollider : Collider
	{
		public TerrainData terrainData { get; set; }

		internal override Bounds GetBounds()
		{
			Vector3 size = terrainData != null ? terrainData.size : Vector3.zero;
			return new Bounds(transform.position + new Vector3(size.x * 0.5f, 0f, size.z * 0.5f), new Vector3(size.x, 0f, size.z));
		}

		internal override bool RaycastShape(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.up;
			Bounds b = GetBounds();
			if (terrainData == null || Math.Abs(dir.y) < 1e-9f)
				return false;
			// The terrain is a flat rectangle at the object's height; terrain heights are ignored,
			// unlike Unity.
			distance = (b.center.y - origin.y) / dir.y;
			Vector3 p = origin + dir * distance;
			return distance >= 0f && p.x >= b.min.x && p.x <= b.max.x && p.z >= b.min.z && p.z <= b.max.z;
		}
	}

	public class Collider2D : Behaviour
	{
		public Bounds bounds { get { return GetBounds(); } }

		internal virtual Bounds GetBounds() { return new Bounds(transform.position, Vector3.zero); }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 center { get; set; }
		public Vector2 size { get; set; } = new Vector2(1f, 1f);

		internal override Bounds GetBounds() { return Collider.BoxBounds(transform, new Vector3(center.x, center.y, 0f), new Vector3(size.x, size.y, 0f)); }
	}

	public struct ContactPoint
	{
		public ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider)
		{
			this.point = point;
			this.normal = normal;
			this.thisCollider = thisCollider;
			this.otherCollider = otherCollider;
		}

		public Vector3 point { get; private set; }
		public Vector3 normal { get; private set; }
		public Collider thisCollider { get; private set; }
		public Collider otherCollider { get; private set; }
	}

	public class Collision
	{
		private Collider m_Collider;
		private ContactPoint[] m_Contacts;

		public Collision(Collider collider, ContactPoint[] contacts = null)
		{
			m_Collider = collider;
			m_Contacts = contacts ?? new ContactPoint[0];
		}

		public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
		public GameObject gameObject { get { Rigidbody body = rigidbody; return body != null ? body.gameObject : (m_Collider != null ? m_Collider.gameObject : null); } }
		public ContactPoint[] contacts { get { return m_Contacts; } }
	}
}
