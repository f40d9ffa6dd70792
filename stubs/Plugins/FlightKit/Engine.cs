// Stand-in for the flight kit's Engine: runs while its start button is held, thrust along its forward = throttle (0..1) x max thrust (N), spooling at a rate; Reverse flips it.
using UnityEngine;

public class Engine : FlightPart
{
	[SerializeField]
	private float _maxThrust = 20000f;
	[SerializeField]
	private float _spoolRate = 0.5f;

	private InputController _engineStartController;
	private InputController _throttleController;
	private bool _reversed;
	private float _power;

	public InputController EngineStartController
	{
		get { return _engineStartController ?? (_engineStartController = new InputController()); }
	}

	public InputController ThrottleController
	{
		get { return _throttleController ?? (_throttleController = new InputController()); }
	}

	public bool Running
	{
		get { return EngineStartController.GetButton(); }
	}

	public float Thrust
	{
		get { return (_reversed ? -1f : 1f) * _power * _maxThrust; }
	}

	public void Reverse(bool reverse)
	{
		_reversed = reverse;
	}

	public void Stop(bool immediate)
	{
		EngineStartController.SetManualInputButtonPressed(false);
		if (immediate)
		{
			_power = 0f;
		}
	}

	private void FixedUpdate()
	{
		Rigidbody body = Body;
		bool active = Active;
		float target = Running && active ? Mathf.Clamp01(ThrottleController.GetAxis()) : 0f;
		_power = _spoolRate > 0f ? Mathf.MoveTowards(_power, target, _spoolRate * Time.fixedDeltaTime) : target;
		if (body != null && !body.isKinematic && _power > 0f)
		{
			body.AddForce(transform.forward * Thrust);
		}
	}
}
