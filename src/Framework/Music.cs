/*
 * Every playing call goes through one AudioSource, made on first use. _mute is kept apart from the
 * source, so a source created later starts with the mute state already set. Play asks Stopped
 * whether anything is playing before reading _source.
 */
using System;
using UnityEngine;

namespace Framework
{
	// The background music: one looping source on an object kept across scenes. Mute silences it without stopping it.
	public static class Music
	{
		static AudioSource _source;
		static bool _mute;

		public static bool Mute
		{
			get { return _mute; }
			set
			{
				// The value is stored even when no source exists yet.
				_mute = value;

				if (_source != null)
				{
					_source.mute = value;
				}
			}
		}

		public static bool Stopped
		{
			// With no source created yet, the music counts as stopped.
			get { return _source == null || !_source.isPlaying; }
		}

		public static void Play(AudioClipInfo clip)
		{
			if (clip == null || clip.Clip == null)
			{
				Debug.LogWarning("Music: no clip to play");
				return;
			}

			// Asking for the clip already playing does nothing; a different clip replaces it and
			// restarts.
			if (!Stopped && _source.clip == clip.Clip)
			{
				return;
			}

			AudioSource source = GetSource();
			source.clip = clip.Clip;
			source.volume = clip.Volume;
			source.mute = _mute;
			source.Play();
		}

		public static void Stop()
		{
			if (_source != null)
			{
				_source.Stop();
			}
		}

		static AudioSource GetSource()
		{
			if (_source == null)
			{
				GameObject go = new GameObject("Music");
				// The Music object is kept across scene loads.
				UnityEngine.Object.DontDestroyOnLoad(go);

				_source = go.AddComponent<AudioSource>();
				_source.playOnAwake = false;
				_source.loop = true;
			}

			return _source;
		}
	}
}
