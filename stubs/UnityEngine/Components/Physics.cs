// Stand-in for Unity's Physics, Rigidbody, ForceMode and RaycastHit: Physics.Step integrates live rigidbodies each fixed step (no collision solving); Raycast tests live colliders' shapes.
using System;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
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
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, direction, maxDistance, layerMask, null, true, out hitInfo);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray.origin, ray.direction, maxDistance, layerMask, null, true, out hitInfo);
		}

		internal static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, Rigidbody ignore, bool triggers, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			float length = direction.magnitude;
			if (length < 1e-6f)
				return false;
			Vector3 dir = direction / length;
			bool found = false;
			foreach (Collider collider in Object.FindObjectsOfType<Collider>())
			{
				if (!collider.enabled || (!triggers && collider.isTrigger) || (layerMask & (1 << collider.gameObject.layer)) == 0)
					continue;
				if (ignore != null && collider.attachedRigidbody == ignore)
					continue;
				float distance;
				Vector3 normal;
				if (!collider.RaycastShape(origin, dir, out distance, out normal) || distance > maxDistance || (found && distance >= hitInfo.m_Distance))
					continue;
				hitInfo.m_Collider = collider;
				hitInfo.m_Distance = distance;
				hitInfo.m_Normal = normal;
				hitInfo.m_Point = origin + dir * distance;
				found = true;
			}
			return found;
		}

		internal static bool RayBox(Vector3 origin, Vector3 dir, Bounds box, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 min = box.min, max = box.max;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(dir[i]) < 1e-9f)
				{
					if (origin[i] < min[i] || origin[i] > max[i])
						return false;
					continue;
				}
				float t1 = (min[i] - origin[i]) / dir[i], t2 = (max[i] - origin[i]) / dir[i];
				if (t1 > t2)
				{
					float swap = t1;
					t1 = t2;
					t2 = swap;
				}
				if (t1 > near)
				{
					near = t1;
					axis = i;
				}
				far = Math.Min(far, t2);
			}
			if (axis < 0 || near > far || near < 0f)
				return false;
			distance = near;
			normal[axis] = dir[axis] > 0f ? -1f : 1f;
			return true;
		}

		internal static void Step(float dt)
		{
			foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
				body.Integrate(dt);
		}
	}

	public class Rigidbody : Component
	{
		private Vector3 m_Velocity;
		private Vector3 m_AngularVelocity;
		private bool m_IsKinematic;
		private Vector3 m_Acceleration;
		private Vector3 m_AngularAcceleration;

		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool useGravity { get; set; } = true;
		public bool freezeRotation { get; set; }
		/// <summary>
		/// inertiaTensor stays Vector3.one unless it is set, whatever the body's shape or mass.
		/// Unity derives the inertia tensor from the attached colliders and the body's mass.
		/// </summary>
		public Vector3 inertiaTensor { get; set; } = Vector3.one;
		public float maxAngularVelocity { get; set; } = 7f;
		public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
		public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }

		public bool isKinematic
		{
			get { return m_IsKinematic; }
			set
			{
				m_IsKinematic = value;
				if (value)
					m_Velocity = m_AngularVelocity = m_Acceleration = m_AngularAcceleration = Vector3.zero;
			}
		}

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (m_IsKinematic)
				return;
			switch (mode)
			{
				case ForceMode.Force: m_Acceleration += force / mass; break;
				case ForceMode.Acceleration: m_Acceleration += force; break;
				case ForceMode.Impulse: m_Velocity += force / mass; break;
				default: m_Velocity += force; break;
			}
		}

		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			if (m_IsKinematic)
				return;
			switch (mode)
			{
				case ForceMode.Force: m_AngularAcceleration += PerInertia(torque); break;
				case ForceMode.Acceleration: m_AngularAcceleration += torque; break;
				case ForceMode.Impulse: m_AngularVelocity += PerInertia(torque); break;
				default: m_AngularVelocity += torque; break;
			}
		}

		private Vector3 PerInertia(Vector3 torque)
		{
			Quaternion rot = transform.rotation;
			Vector3 local = Quaternion.Inverse(rot) * torque, inertia = inertiaTensor;
			for (int i = 0; i < 3; i++)
				local[i] = inertia[i] > 0f ? local[i] / inertia[i] : 0f;
			return rot * local;
		}

		internal void Integrate(float dt)
		{
			if (m_IsKinematic)
				return;
			Vector3 v = m_Velocity + m_Acceleration * dt;
			if (useGravity)
				v += Physics.gravity * dt;
			v *= 1f / (1f + drag * dt);
			Vector3 w = (m_AngularVelocity + m_AngularAcceleration * dt) * (1f / (1f + angularDrag * dt));
			if (freezeRotation)
				w = Vector3.zero;
			if (w.magnitude > maxAngularVelocity)
				w = w.normalized * maxAngularVelocity;
			m_Velocity = v;
			m_AngularVelocity = w;
			m_Acceleration = m_AngularAcceleration = Vector3.zero;
			Transform t = transform;
			t.position += v * dt;
			float speed = w.magnitude;
			if (speed > 0f)
				t.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, w / speed) * t.rotation;
		}
	}
}
