/*
 * Swings the object between the local rotation it had at Awake and that rotation turned by
 * _openEulerAngles. PlayForward and PlayBackward only set a direction; Update moves a 0..1
 * position by time over _duration and stops at either end.
 */
using System;
using UnityEngine;

public class AnimationToggle : MonoBehaviour
{
	[SerializeField]
	private Vector3 _openEulerAngles = new Vector3(90f, 0f, 0f);
	[SerializeField]
	private float _duration = 0.5f;

	private Quaternion _closedRotation;
	private float _position;
	private float _direction;

	private void Awake()
	{
		_closedRotation = transform.localRotation;
	}

	public void PlayForward()
	{
		_direction = 1f;
	}

	public void PlayBackward()
	{
		_direction = -1f;
	}

	private void Update()
	{
		if (_direction == 0f)
		{
			return;
		}
		// With _duration 0.5 and a 0.1 s frame, the position moves by 0.2; the Max keeps a zero
		// duration from dividing by zero.
		_position = Mathf.Clamp01(_position + _direction * Time.deltaTime / Mathf.Max(_duration, 0.0001f));
		transform.localRotation = Quaternion.Slerp(_closedRotation, _closedRotation * Quaternion.Euler(_openEulerAngles), _position);
		if (_position == 0f || _position == 1f)
		{
			// Clearing the direction at either end leaves Update idle until the next Play call.
			_direction = 0f;
		}
	}
}
