/*
 * Counts a UILabel's number from its current value to a new goal over a set real time, formatting
 * each step with _stringFormat.
 */
using System;
using UnityEngine;

public class AnimatedNumericalText : MonoBehaviour
{
	[SerializeField] private string _stringFormat = null;

	private UILabel _myLabel = null;
	private float _currentValue;
	private float _goalValue;
	private float _animationTime;
	private float _currentAnimationTime;
	private bool _animating;

	void Awake()
	{
		_myLabel = GetComponent<UILabel>();
		_animating = false;
		_currentValue = 0;
	}

	void Update()
	{
		if(_animating)
		{
			_currentAnimationTime += Time.unscaledDeltaTime;
			if(_currentAnimationTime < _animationTime)
			{
				// Unscaled time keeps counting while Time.timeScale is zero; e.g. 0 to 500 over 1
				// second shows 150 at 0.3 seconds.
				int setValue = Mathf.RoundToInt(Mathf.Lerp(_currentValue, _goalValue, _currentAnimationTime / _animationTime));

				_myLabel.text = String.Format(_stringFormat, setValue);
			}
			else
			{
				_currentValue = _goalValue;
				_myLabel.text = String.Format(_stringFormat, _currentValue);
				_animating = false;
			}
		}
	}

	public void SetNonAnimatedValue(int setValue)
	{
		_currentValue = setValue;
		_myLabel.text = String.Format(_stringFormat, _currentValue);
	}

	public void SetValue(float setValue, float animationTime = 1)
	{
		if (_animating)
		{
			// A new target mid-count restarts from the value on screen now, so the label doesn't
			// jump back to the old start.
			_currentValue = Mathf.Lerp(_currentValue, _goalValue, _currentAnimationTime / _animationTime);
		}
		_animating = true;
		_animationTime = animationTime;
		_currentAnimationTime = 0;
		_goalValue = setValue;
	}
}
