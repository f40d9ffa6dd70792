// Stand-in for Unity 4's ParticleSystem: no particles; keeps its settings and play state (playOnAwake counts as playing while active until Play or Stop is called).
using System;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		private int m_State;

		public float emissionRate { get; set; } = 10f;
		public bool enableEmission { get; set; } = true;
		public float startSpeed { get; set; } = 5f;
		public Color startColor { get; set; } = Color.white;
		public bool playOnAwake { get; set; } = true;
		public bool isPlaying { get { return (m_State == 1 || (m_State == 0 && playOnAwake)) && gameObject.activeInHierarchy; } }

		public void Play(bool withChildren = true) { SetState(1, withChildren); }
		public void Stop(bool withChildren = true) { SetState(3, withChildren); }

		private void SetState(int state, bool withChildren)
		{
			m_State = state;
			if (withChildren)
				foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
					system.m_State = state;
		}
	}
}
