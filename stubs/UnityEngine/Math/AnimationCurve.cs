// Stand-in for Unity's AnimationCurve and Keyframe: keys sorted by time, Hermite interpolation with the keys' tangents, clamped outside the key range.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's, this Keyframe has no weights or weighted mode, so curves are always
	/// unweighted.
	/// </summary>
	public struct Keyframe
	{
		private float m_Time;
		private float m_Value;
		private float m_InTangent;
		private float m_OutTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f)
		{
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = inTangent;
			m_OutTangent = outTangent;
		}

		public float time { get { return m_Time; } set { m_Time = value; } }
		public float value { get { return m_Value; } set { m_Value = value; } }
		public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
		public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
	}

	[Serializable]
	public sealed class AnimationCurve
	{
		private Keyframe[] m_Curve;

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public AnimationCurve() : this(new Keyframe[0])
		{
		}

		public Keyframe[] keys
		{
			get { return (Keyframe[])m_Curve.Clone(); }
			set
			{
				Keyframe[] sorted = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				Array.Sort(sorted, (a, b) => a.time.CompareTo(b.time));
				m_Curve = sorted;
			}
		}

		/// <summary>
		/// Always clamps outside the keys; Unity's curve can also loop or ping-pong via preWrapMode
		/// and postWrapMode.
		/// </summary>
		public float Evaluate(float time)
		{
			Keyframe[] k = m_Curve;
			if (k == null || k.Length == 0)
				return 0f;
			if (time <= k[0].time)
				return k[0].value;
			if (time >= k[k.Length - 1].time)
				return k[k.Length - 1].value;
			int i = 1;
			while (k[i].time < time)
				i++;
			Keyframe k0 = k[i - 1], k1 = k[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f)
				return k1.value;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
				return k0.value;
			float t = (time - k0.time) / dt;
			float t2 = t * t, t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * k0.outTangent * dt + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * k1.inTangent * dt;
		}
	}
}
