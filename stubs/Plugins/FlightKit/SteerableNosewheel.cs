// Stand-in for the flight kit's SteerableNosewheel: on the ground, sets the yaw rate to input x max turn rate (deg/s), scaled by rolling speed up to a full-turn speed (m/s).
using UnityEngine;

public class SteerableNosewheel : FlightPart
{
	[SerializeField]
	private float _maxTurnRate = 30f;
	[SerializeField]
	private float _fullTurnSpeed = 5f;

	private InputController _controller;

	public InputController Controller
	{
		get { return _controller ?? (_controller = new InputController()); }
	}

	private void FixedUpdate()
	{
		Rigidbody body = Body;
		if (!OnGround)
		{
			return;
		}
		Transform frame = body.transform;
		float rolling = Mathf.Clamp(Vector3.Dot(body.velocity, frame.forward) / Mathf.Max(_fullTurnSpeed, 0.01f), -1f, 1f);
		float rate = Controller.GetAxis() * _maxTurnRate * Mathf.Deg2Rad * rolling;
		body.AddTorque(frame.up * (rate - Vector3.Dot(body.angularVelocity, frame.up)), ForceMode.VelocityChange);
	}
}
