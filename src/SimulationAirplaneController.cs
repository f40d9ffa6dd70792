/*
 * Maps Tilt()'s x and y to aileron and elevator; rudder keeps the inherited _rudder.
 */
using UnityEngine;

public class SimulationAirplaneController : AirplaneController
{
	protected override void ReadInput(out float aileron, out float elevator, out float rudder)
	{
		Vector2 tilt = Tilt();
		aileron = tilt.x;
		elevator = tilt.y;
		rudder = _rudder;
	}
}
