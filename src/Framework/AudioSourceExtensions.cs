using System;
using UnityEngine;

namespace Framework
{
	public static class AudioSourceExtensions
	{
		// A sound left unset in the inspector plays nothing.
		public static void PlayOneShot(this AudioSource source, AudioClipInfo clip)
		{
			if (clip == null || clip.Clip == null)
			{
				return;
			}

			source.PlayOneShot(clip.Clip, clip.Volume);
		}
	}
}
