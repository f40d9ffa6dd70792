// Stand-in for the flight kit's ControlSurface: input (-1..1) x effectiveness x forward airspeed (m/s) = angular acceleration (rad/s^2) about the aircraft's pitch (+ nose up), roll (+ right wing down) or yaw (+ nose right) axis.
using UnityEngine;

public class ControlSurface : FlightPart
{
	public enum Axis
	{
		Pitch,
		Roll,
		Yaw,
	}

	[SerializeField]
	private Axis _axis = Axis.Pitch;
	[SerializeField]
	private float _effectiveness = 0.02f;

	private InputController _controller;

	public InputController Controller
	{
		get { return _controller ?? (_controller = new InputController()); }
	}

	private void FixedUpdate()
	{
		Rigidbody body = Body;
		if (!Active)
		{
			return;
		}
		Transform frame = body.transform;
		Vector3 axis = _axis == Axis.Pitch ? -frame.right : (_axis == Axis.Roll ? -frame.forward : frame.up);
		float airspeed = Vector3.Dot(body.velocity, frame.forward);
		body.AddTorque(axis * (Controller.GetAxis() * _effectiveness * airspeed * Time.fixedDeltaTime), ForceMode.VelocityChange);
	}
}
