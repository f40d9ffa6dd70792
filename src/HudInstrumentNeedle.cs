/*
 * Rotates a gauge needle in proportion to a value and plays an alert tween when the value drops
 * below the selected airplane's cruise speed while above 10 units of altitude. Init must run
 * first, to capture the rest rotation and configure the speed markers.
 */
using UnityEngine;

public class HudInstrumentNeedle : MonoBehaviour
{
[SerializeField] private float _minValue = 0.0f;
[SerializeField] private float _maxValue = 1.0f;
[SerializeField] private float _minAngleDegrees = 0.0f;
[SerializeField] private float _maxAngleDegrees = 360.0f;
[SerializeField] private Vector3 _rotationAxis = new Vector3(0, 0, 1);
[SerializeField] private SpeedHelper _cruiseSpeed;
[SerializeField] private SpeedHelper _dangerSpeed;
[SerializeField] private TweenAlpha _alertTween;

private Quaternion _initialRotation = Quaternion.identity;

public void Init()
{
_rotationAxis.Normalize();
_initialRotation = this.gameObject.transform.localRotation;
_cruiseSpeed.SetValues(App.User.SelectedAirplane, true, _maxValue, _minValue, _minAngleDegrees, _maxAngleDegrees);
_dangerSpeed.SetValues(App.User.SelectedAirplane, false, _maxValue, _minValue, _minAngleDegrees, _maxAngleDegrees);
}

public void SetNeedleValue(float instrumentValue, float altitude)
{
// *** Alert
if (instrumentValue < App.User.SelectedAirplane.CruiseSpeedStart && altitude > 10f)
{
	if (!_alertTween.enabled)
	{
		_alertTween.PlayForward();
	}
}
else
{
	if (_alertTween.enabled)
	{
		_alertTween.ResetToBeginning();
		_alertTween.enabled = false;
	}
}

// The value is clamped, then mapped linearly to an angle. For example, with range 0–1 and angles
// 0–360, a value of 0.25 gives ratio 0.25 and 90 degrees.
instrumentValue = Mathf.Clamp(instrumentValue, _minValue, _maxValue);

float valueRatio = (instrumentValue - _minValue) / (_maxValue - _minValue);

valueRatio = Mathf.Clamp(valueRatio, 0.0f, 1.0f);

float needleRotation = _minAngleDegrees + (_maxAngleDegrees - _minAngleDegrees) * valueRatio;

// Restoring the rest rotation before Rotate stops rotations from accumulating across frames.
this.gameObject.transform.localRotation = _initialRotation;
this.gameObject.transform.Rotate(_rotationAxis, needleRotation);
}
}
