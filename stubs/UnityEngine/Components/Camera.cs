// Stand-in for Unity's Camera: nothing is drawn; main is the first active enabled camera tagged "MainCamera", and the point conversions use a real projection from the camera's transform and Screen size.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		private float[] m_LayerCullDistances = new float[32];
		private float m_Aspect;

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public bool layerCullSpherical { get; set; }

		public float[] layerCullDistances
		{
			get { return (float[])m_LayerCullDistances.Clone(); }
			// Any length or null is accepted here, padded or cut to 32 entries; Unity requires
			// exactly 32.
			set
			{
				float[] copy = new float[32];
				if (value != null)
					Array.Copy(value, copy, Math.Min(32, value.Length));
				m_LayerCullDistances = copy;
			}
		}

		public Rect pixelRect { get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); } }
		public float aspect { get { Rect p = pixelRect; return m_Aspect > 0f ? m_Aspect : (p.height > 0f ? p.width / p.height : 1f); } set { m_Aspect = value; } }

		public static Camera main
		{
			get
			{
				foreach (Camera camera in FindObjectsOfType<Camera>())
					if (camera.enabled && camera.gameObject.tag == "MainCamera")
						return camera;
				return null;
			}
		}

		private float HalfHeight(float distance) { return orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = HalfHeight(p.z);
			return new Vector3(0.5f + p.x / (2f * h * aspect), 0.5f + p.y / (2f * h), p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			Rect r = pixelRect;
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}
	}
}
