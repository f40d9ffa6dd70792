// Stand-in for the flight kit's per-part input channel: an axis (-1..1) and a button set by the game; parts read them (a press is counted once, so toggles are not lost).
using UnityEngine;

public class InputController
{
	private float _axis;
	private bool _button;
	private int _presses;

	public void SetManualInputMinusOneToOne(float value)
	{
		_axis = Mathf.Clamp(value, -1f, 1f);
	}

	public void SetManualInputButtonPressed(bool pressed)
	{
		if (pressed && !_button)
		{
			_presses++;
		}
		_button = pressed;
	}

	public bool GetButton()
	{
		return _button;
	}

	public float GetAxis()
	{
		return _axis;
	}

	internal int TakePresses()
	{
		int presses = _presses;
		_presses = 0;
		return presses;
	}
}
