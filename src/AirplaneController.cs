using System;
using UnityEngine;

public abstract class AirplaneController : MonoBehaviour
{
	[Serializable]
	public class ControllerConfig
	{
	}

	public virtual void SetThrottle(float value)
	{
		throw new NotImplementedException();
	}

	public virtual void SetRudder(float value)
	{
		throw new NotImplementedException();
	}

	public virtual void StartEngines()
	{
		throw new NotImplementedException();
	}

	public virtual void StopEngines()
	{
		throw new NotImplementedException();
	}

	public virtual void ActivateWheelsBrake()
	{
		throw new NotImplementedException();
	}

	public virtual void ReleaseWheelsBrake()
	{
		throw new NotImplementedException();
	}

	public virtual void TogglePowerUp()
	{
		throw new NotImplementedException();
	}

	public virtual void OpenLandingGear()
	{
		throw new NotImplementedException();
	}

	public virtual void CloseLandingGear()
	{
		throw new NotImplementedException();
	}

	public virtual void Calibrate()
	{
		throw new NotImplementedException();
	}

	public virtual void Pause()
	{
		throw new NotImplementedException();
	}

	public virtual void Resume()
	{
		throw new NotImplementedException();
	}
}
