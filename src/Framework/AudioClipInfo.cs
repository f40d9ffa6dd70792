using System;
using UnityEngine;

namespace Framework
{
	// A sound as set in the inspector: the clip and the volume it plays at.
	[Serializable]
	public class AudioClipInfo
	{
		[SerializeField] AudioClip _clip;
		[SerializeField] float _volume = 1f;

		public AudioClip Clip { get { return _clip; } }
		public float Volume { get { return _volume; } }
	}
}
