// Stand-in for the flight kit's AircraftCamera: an inert chase-camera component (its Camera is on the same object); Shake and Reset have nothing to move.
using UnityEngine;

public class AircraftCamera : MonoBehaviour
{
	public void Reset()
	{
	}

	public void Shake(float amount, float duration, int count, bool decay)
	{
	}
}
