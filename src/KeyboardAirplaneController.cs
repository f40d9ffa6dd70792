/*
 * Maps the Horizontal and Vertical input axes to aileron and elevator; rudder keeps the inherited
 * _rudder.
 */
using UnityEngine;

public class KeyboardAirplaneController : AirplaneController
{
	protected override void ReadInput(out float aileron, out float elevator, out float rudder)
	{
		aileron = Input.GetAxis("Horizontal");
		elevator = Input.GetAxis("Vertical");
		rudder = _rudder;
	}
}
