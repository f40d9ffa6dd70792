/*
 * Per-airplane values set in the inspector for the hangar: the camera's allowed distance range and
 * the max speed, handling and weight figures, exposed read-only.
 */
using UnityEngine;

public class HangarAirplane : MonoBehaviour
{
	[SerializeField]
	private float _cameraDistanceMin;
	[SerializeField]
	private float _cameraDistanceMax;
	[SerializeField]
	private float _maxSpeed;
	[SerializeField]
	private float _handling;
	[SerializeField]
	private float _weight;

	public float CameraDistanceMin { get { return _cameraDistanceMin; } }
	public float CameraDistanceMax { get { return _cameraDistanceMax; } }
	public float MaxSpeed { get { return _maxSpeed; } }
	public float Handling { get { return _handling; } }
	public float Weight { get { return _weight; } }
}
