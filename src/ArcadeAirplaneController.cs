/*
 * Squares each tilt axis with its sign, so 0.5 gives 0.25 and small tilts steer gently. The rudder
 * is the AutoRudder share of aileron plus the value from SetRudder, clamped to -1..1.
 */
using UnityEngine;

public class ArcadeAirplaneController : AirplaneController
{
	protected override void ReadInput(out float aileron, out float elevator, out float rudder)
	{
		Vector2 tilt = Tilt();
		aileron = tilt.x * Mathf.Abs(tilt.x);
		elevator = tilt.y * Mathf.Abs(tilt.y);
		rudder = Mathf.Clamp(aileron * _config.AutoRudder + _rudder, -1f, 1f);
	}
}
