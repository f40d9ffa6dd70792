/*
 * Fakes floating for an object. While playing, it adds a cosine-driven vertical nudge and a
 * rotation about _flowDirection every frame. When stopped, it eases back to the local pose
 * captured in Start over one second of game time, then does nothing until ShouldPlay is called.
 */
using UnityEngine;

public class FakeBuoyance : MonoBehaviour {
	[SerializeField]
	private bool _startPlaying = true;
	[SerializeField]
	private float _rotationMagnitude = 1.25f;

	[SerializeField]
	private UnityEngine.Vector3 _flowDirection;

	private float randomFrequency;
	
	[SerializeField]
	private float frequencyMin = 1.0f; 
	[SerializeField]
	private float frequencyMax = 2.0f;
	
	private float magnitude = 0.0025f;
	
	private Quaternion _startStateRot;
	private Vector3 _startStatePos;
	
	private bool _play = false;
	private bool _fullStop = false;
	
	private float _timer = 0f;
	
	void Start () 
	{
		_startStateRot = transform.localRotation;
		_startStatePos = transform.localPosition;
		
		// Each instance picks its own frequency between the min and max, so several floating
		// objects don't move in step.
		randomFrequency = Random.Range(frequencyMin, frequencyMax);
		
		_flowDirection.Normalize();

		_play = _startPlaying;
		_fullStop = !_startPlaying;
	}
	
	void Update () 
	{
		if(_fullStop)
			return;
		
		if(_play)
		{
			// The cosine is added to the world position every frame rather than set, so the bob is
			// a per-frame increment scaled by the tiny magnitude.
			transform.position += new Vector3(0f, Mathf.Cos(Time.time * randomFrequency) * magnitude, 0f);
			transform.eulerAngles += Mathf.Cos(Time.time * randomFrequency) * _rotationMagnitude * _flowDirection;
		}
		else
		{
			_timer += GameTime.DeltaTime;

			// The lerp factor is the growing timer, so after one second of game time the pose is
			// exactly the start pose.
			transform.localRotation = Quaternion.Lerp(transform.localRotation, _startStateRot, _timer);
			transform.localPosition = Vector3.Lerp(transform.localPosition, _startStatePos, _timer);

			if(_timer >= 1f)
			{
				// Reset here so the next return-to-rest starts its easing from zero.
				_fullStop = true;
				_timer = 0;
			}
		}
		   
	}

	public void ShouldPlay(bool should)
	{
		// Any call clears the full stop, so ShouldPlay(false) from rest runs the one-second return
		// again.
		_play = should;
		_fullStop = false;
	}
}
