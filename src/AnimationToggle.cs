using System;
using UnityEngine;

public class AnimationToggle : MonoBehaviour
{
	public void PlayForward()
	{
		throw new NotImplementedException();
	}

	public void PlayBackward()
	{
		throw new NotImplementedException();
	}
}
