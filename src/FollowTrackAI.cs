/*
 * Moves a rigidbody along the point path of a Track. Each frame it advances a segment index and a
 * 0–1 fraction along that segment, then steers the velocity toward the interpolated target point.
 * Init must run before Update does anything. Start calls Init itself only when a track is set in
 * the inspector and no other object has called it already. Movement waits for a delayed Invoke to
 * set the ready flag, and roll angle and speed are blended between the two control points around
 * the current path point.
 */
using UnityEngine;

public class FollowTrackAI : MonoBehaviour 
{
	[SerializeField]
	private float _moveSpeed = 10f;
	[SerializeField]
	private bool _loop;
	[SerializeField]
	private bool _currentPositionAsInitial;
	[SerializeField]
	private float _headingDamping = 0.1f;
	[SerializeField]
	private float _moveDamping = 1f;
	[SerializeField]
	private Track _track;
	[SerializeField]
	private float _startDelayInput;

	private int _betweenNodeCount;
	private Vector3[] _pathPoints;
	private int _currentPathPoint;
	private float _currentPathPointFactor;
	private float _currentSpeed;
	private bool _readyToStart;
	private TrackControlPoint[] _controlPoints;
	private Vector3 _currentHeading;
	private Vector3 _currentTargetPosition;
	private Vector3 _savedVelocity;
	private Vector3 _savedAngularVelocity;
	private bool _paused;
	private bool _inited;
	
	private void Start()
	{
		if (_track != null && _inited == false)
		{
			// The usual init will be done here, but it can also be done by another object, but linking the track
			Init(_track, _loop, _currentPositionAsInitial, _startDelayInput,0);
		}
	}

	public void Init(Track track, bool loop, bool currentPositionAsInitial, float startDelay, int initialNode = 0)
	{
		_inited = true;
		_track = track;
		_loop = loop;
		_currentPositionAsInitial = currentPositionAsInitial;
		_pathPoints = _track.GetPath();
		_controlPoints = _track.ControlPoints;
		// Path points per control-point span: the in-between points plus one, so control point i
		// starts at path index i times this stride; with 3 in-between points the stride is 4 and
		// node 2 starts at index 8.
		_betweenNodeCount = _track.BetweenNodeCount+1;
		_currentPathPoint = initialNode*_betweenNodeCount;

		if (_currentPositionAsInitial == false)
		{
			transform.position = _pathPoints[_currentPathPoint];
		}
		
		_currentSpeed = _moveSpeed*_controlPoints[initialNode].SpeedFactor;
		_readyToStart = false;
		// Update stays frozen until StartMovement runs after startDelay seconds; a delay of 0
		// still waits for the next Invoke dispatch.
		Invoke("StartMovement", startDelay);
	}
	
	private void StartMovement()
	{
		_readyToStart = true;
	}
	
	private void Update () 
	{
		if (_paused || _track == null || _readyToStart == false)
		{
			return;
		}
		
		float moveSpeed = _currentSpeed;
		if ( _currentPathPoint < _pathPoints.Length-1) {
			
			float distance = Vector3.Distance(_pathPoints[_currentPathPoint], _pathPoints[_currentPathPoint+1]);
			// Fraction of the current segment covered this frame: speed 10, delta 0.02 and a
			// segment 2 units long give 0.1.
			float factor = moveSpeed*GameTime.DeltaTime/distance;
			_currentPathPointFactor += factor;
			// Positive only once the fraction passes 1, and then it is the overshoot in world
			// units that carries into the next segment.
			float remainingDistance = distance*(_currentPathPointFactor - 1);
			if (remainingDistance > 0f)
			{
				// Advance only while another segment follows; at the last segment the path either
				// restarts at point 0 or is clamped at its end.
				if (_currentPathPoint+1 < _pathPoints.Length-1)
				{
					_currentPathPoint++;
				}
                else if (_loop)
				{
					_currentPathPoint = 0;
					_currentPathPointFactor = 0f;
				}
				else
				{
					remainingDistance = distance;
					_currentPathPointFactor = 1f;
				}
				factor = remainingDistance/Vector3.Distance(_pathPoints[_currentPathPoint], _pathPoints[_currentPathPoint+1]);
				_currentPathPointFactor = factor;
			}
			_currentTargetPosition = Vector3.Lerp(_pathPoints[_currentPathPoint], _pathPoints[_currentPathPoint+1], _currentPathPointFactor);
		}
		
		Vector3 currentHeading = _currentTargetPosition - transform.position;
		// The smoothed heading is not normalized, so the velocity below grows with the distance
		// between the body and its target.
		_currentHeading = Vector3.Lerp(_currentHeading, currentHeading, _headingDamping*GameTime.DeltaTime);

		rigidbody.velocity = _currentHeading*moveSpeed*_moveDamping;
		transform.LookAt(transform.position + _currentHeading);


		// The index is already an integer division: it picks the control point whose span holds
		// the current path point.
		int currentIndex = Mathf.FloorToInt(_currentPathPoint/_betweenNodeCount);
		// Position inside the span in path-point units: stride 4, path point 6 and fraction 0.5
		// give span 1, 2.5 and factorInTotal 0.625.
		float currentInTotal = _currentPathPointFactor + _currentPathPoint%_betweenNodeCount;
		float factorInTotal = currentInTotal/_betweenNodeCount;
		// Past the last control point there is no next one, so angle and speed keep their last
		// values.
		if (currentIndex < _controlPoints.Length - 1)
		{
			// Lerp Angle
			Vector3 angle = transform.localEulerAngles;
			angle.z = Mathf.LerpAngle(_controlPoints[currentIndex].Angle, _controlPoints[currentIndex+1].Angle, factorInTotal);
			transform.localEulerAngles = angle;

			_currentSpeed = _moveSpeed*Mathf.Lerp(_controlPoints[currentIndex].SpeedFactor, _controlPoints[currentIndex+1].SpeedFactor, factorInTotal);
		}
	}
	
	public void Pause()
	{
		_savedVelocity = rigidbody.velocity;
		_savedAngularVelocity = rigidbody.angularVelocity;
		// Kinematic mode stops the physics while paused; Resume reapplies the saved velocities as
		// instant velocity changes.
		rigidbody.isKinematic = true;
		_paused = true;
	}
	
	public void Resume()
	{
		rigidbody.isKinematic = false;
		rigidbody.AddForce(_savedVelocity, ForceMode.VelocityChange);
		rigidbody.AddTorque(_savedAngularVelocity, ForceMode.VelocityChange);
		_paused = false;
	}

	public void OnDrawGizmos()
	{
		Gizmos.DrawSphere(_currentTargetPosition, 0.5f);
	}
}
