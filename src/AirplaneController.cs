/*
 * Base for airplane input: every unpaused Update asks the subclass for aileron, elevator and
 * rudder and hands them to the Airplane on the same object, along with a steering value. Tilt and
 * Axis turn the accelerometer, minus the hold captured by Calibrate, into shaped axes. The public
 * methods forward commands to the Airplane, so Awake must find one before any other call.
 */
using System;
using UnityEngine;

public abstract class AirplaneController : MonoBehaviour
{
	[Serializable]
	public class ControllerConfig
	{
		public float TiltRange = 0.4f;
		public float DeadZone = 0.05f;
		public float AutoRudder = 0.5f;
	}

	protected Airplane _airplane;
	protected ControllerConfig _config;
	protected float _rudder;
	protected Vector3 _calibration;
	protected bool _paused;

	protected virtual void Awake()
	{
		_airplane = GetComponent<Airplane>();
		// With no Config on the airplane, the default dead zone, range and auto-rudder values
		// apply.
		_config = _airplane.Config ?? new ControllerConfig();
	}

	protected virtual void Start()
	{
		// Calibrate in Start takes the device's hold at that moment as neutral.
		Calibrate();
	}

	protected virtual void Update()
	{
		if (_paused)
		{
			return;
		}
		float aileron, elevator, rudder;
		ReadInput(out aileron, out elevator, out rudder);
		_airplane.SetAerofoils(aileron, elevator, rudder);
		// Steering takes whichever input is larger in size: aileron 0.3 with rudder -0.5 steers
		// -0.5; a tie uses aileron.
		_airplane.Steer(Mathf.Abs(rudder) > Mathf.Abs(aileron) ? rudder : aileron);
	}

	protected abstract void ReadInput(out float aileron, out float elevator, out float rudder);

	// The device tilt from the calibrated hold, as roll (+ right) and pitch (+ pull), each -1..1 over the configured range.
	protected Vector2 Tilt()
	{
		Vector3 tilt = Input.acceleration - _calibration;
		return new Vector2(Axis(-tilt.y), Axis(-tilt.z));
	}

	protected float Axis(float value)
	{
		float magnitude = Mathf.Abs(value);
		if (magnitude <= _config.DeadZone)
		{
			return 0f;
		}
		// With DeadZone 0.05 and TiltRange 0.4, a value of 0.225 gives (0.225-0.05)/0.35 = 0.5;
		// anything past 0.4 clamps to 1.
		return Mathf.Sign(value) * Mathf.Clamp01((magnitude - _config.DeadZone) / (_config.TiltRange - _config.DeadZone));
	}

	public virtual void SetThrottle(float value)
	{
		_airplane.SetThrottle(value);
	}

	public virtual void SetRudder(float value)
	{
		// Base Update never reads _rudder; only subclasses such as the arcade controller add it.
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
		// While paused, Update returns before reading input or touching the airplane.
		_paused = true;
	}

	public virtual void Resume()
	{
		_paused = false;
	}
}
