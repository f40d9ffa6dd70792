// Stand-in for the flight kit's AircraftCamera: an inert chase-camera component (its Camera is on the same object) that keeps the last Shake request until Reset.
using UnityEngine;

public class AircraftCamera : MonoBehaviour
{
	public float ShakeAmount { get; private set; }
	public float ShakeDuration { get; private set; }
	public int ShakeCount { get; private set; }
	public bool ShakeDecay { get; private set; }

	public void Reset()
	{
		Shake(0f, 0f, 0, false);
	}

	public void Shake(float amount, float duration, int count, bool decay)
	{
		ShakeAmount = amount;
		ShakeDuration = duration;
		ShakeCount = count;
		ShakeDecay = decay;
	}
}
