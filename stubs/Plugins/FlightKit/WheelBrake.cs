// Stand-in for the flight kit's WheelBrake: while its button is held and the aircraft is on the ground, takes up to a deceleration (m/s^2) off the horizontal velocity.
using UnityEngine;

public class WheelBrake : FlightPart
{
	[SerializeField]
	private float _deceleration = 6f;

	private InputController _controller;

	public InputController Controller
	{
		get { return _controller ?? (_controller = new InputController()); }
	}

	private void FixedUpdate()
	{
		Rigidbody body = Body;
		if (!Controller.GetButton() || !OnGround)
		{
			return;
		}
		Vector3 velocity = body.velocity;
		velocity.y = 0f;
		float speed = velocity.magnitude;
		if (speed > 0f)
		{
			body.AddForce(velocity * (-Mathf.Min(speed, _deceleration * Time.fixedDeltaTime) / speed), ForceMode.VelocityChange);
		}
	}
}
