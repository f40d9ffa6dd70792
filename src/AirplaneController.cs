using System;
using UnityEngine;

public abstract class AirplaneController : MonoBehaviour
{
	[Serializable]
	public class ControllerConfig
	{
	}

	protected Airplane _airplane;
	protected float _rudder;
	protected Vector3 _calibration;
	protected bool _paused;

	protected virtual void Awake()
	{
		_airplane = GetComponent<Airplane>();
	}

	public virtual void SetThrottle(float value)
	{
		_airplane.SetThrottle(value);
	}

	public virtual void SetRudder(float value)
	{
		_rudder = value;
	}

	public virtual void StartEngines()
	{
		_airplane.StartEngines();
	}

	public virtual void StopEngines()
	{
		_airplane.StopEngines();
	}

	public virtual void ActivateWheelsBrake()
	{
		_airplane.ActivateWheelsBrake();
	}

	public virtual void ReleaseWheelsBrake()
	{
		_airplane.ReleaseWheelsBrake();
	}

	public virtual void TogglePowerUp()
	{
		_airplane.TogglePowerUp();
	}

	public virtual void OpenLandingGear()
	{
		_airplane.OpenLandingGear();
	}

	public virtual void CloseLandingGear()
	{
		_airplane.CloseLandingGear();
	}

	public virtual void Calibrate()
	{
		_calibration = Input.acceleration;
	}

	public virtual void Pause()
	{
		_paused = true;
	}

	public virtual void Resume()
	{
		_paused = false;
	}
}
