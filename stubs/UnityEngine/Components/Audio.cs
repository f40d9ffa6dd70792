// Stand-in for Unity's AudioSource, AudioClip and the reverb behaviours: no sound; sources keep their settings and play state (a non-looping clip stops after its length in real time).
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal int m_Samples;
		internal int m_Frequency = 44100;

		internal AudioClip()
		{
		}

		public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }
	}

	public class AudioSource : Behaviour
	{
		private bool m_Playing;
		private float m_StartTime;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;

		public bool isPlaying
		{
			get
			{
				if (!m_Playing || clip == null || !isActiveAndEnabled)
					return false;
				return loop || Time.realtimeSinceStartup < m_StartTime + clip.length / Math.Max(Math.Abs(pitch), 0.01f);
			}
		}

		public void Play() { PlayDelayed(0f); }

		public void PlayDelayed(float delay)
		{
			m_Playing = true;
			m_StartTime = Time.realtimeSinceStartup + delay;
		}

		public void Stop() { m_Playing = false; }
		/// <summary>
		/// Ignores its arguments here; Unity plays the clip once at volumeScale.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
		{
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.volume = volume;
			source.Play();
			Destroy(go, clip != null ? clip.length : 0f);
		}
	}

	public class AudioReverbFilter : Behaviour
	{
	}

	public class AudioReverbZone : Behaviour
	{
	}
}
