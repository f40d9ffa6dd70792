/*
 * Holds the camera's minimum and maximum distance, set in the inspector and replaceable at run
 * time.
 */
using UnityEngine;

public class HangarCamera : MonoBehaviour
{
	[SerializeField]
	private float _distanceMin;
	[SerializeField]
	private float _distanceMax;

	public float DistanceMin { get { return _distanceMin; } set { _distanceMin = value; } }
	public float DistanceMax { get { return _distanceMax; } set { _distanceMax = value; } }
}
