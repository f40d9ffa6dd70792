/*
 * Parents the rain to a camera at a fixed local offset, by default 20 up and 30 ahead, so it moves
 * and turns with the view.
 */
using System;
using UnityEngine;

public class Rain : MonoBehaviour
{
	[SerializeField]
	private Vector3 _offset = new Vector3(0f, 20f, 30f);

	public void InitAirplaneRain(Airplane airplane)
	{
		Follow(airplane.Aircraft.AircraftCamera.transform);
	}

	public void InitCameraRain()
	{
		Follow(Camera.main.transform);
	}

	private void Follow(Transform target)
	{
		transform.parent = target;
		transform.localPosition = _offset;
		transform.localRotation = Quaternion.identity;
	}
}
