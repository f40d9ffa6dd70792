// Stand-in for the flight kit's Aircraft: instruments from the Rigidbody, plain lift (speed squared, at most 1 g) with the velocity turning toward the nose, ground contact by a downward raycast (triggers and own colliders skipped), and camera switching.
using UnityEngine;

public class Aircraft : MonoBehaviour
{
	private const float KnotsPerMetrePerSecond = 1.943844f;
	private const float FeetPerMinutePerMetrePerSecond = 196.85f;

	[SerializeField]
	private AircraftCamera[] _cameras = new AircraftCamera[0];
	[SerializeField]
	private float _fullLiftSpeed = 40f;
	[SerializeField]
	private float _alignRate = 1.5f;
	[SerializeField]
	private float _groundClearance = 1.5f;
	[SerializeField]
	private float _groundGrip = 5f;
	[SerializeField]
	private int _groundMask = Physics.DefaultRaycastLayers;
	[SerializeField]
	private float _stoppedSpeed = 0.2f;

	private AircraftCamera[] _cameraList;
	private int _cameraIndex = -1;
	private bool _controlEnabled = true;
	private Rigidbody _body;

	public AircraftCamera AircraftCamera
	{
		get
		{
			AircraftCamera[] cameras = Cameras();
			return cameras.Length == 0 ? null : cameras[Mathf.Clamp(_cameraIndex, 0, cameras.Length - 1)];
		}
	}

	public bool ControlEnabled
	{
		get { return _controlEnabled; }
	}

	public bool Grounded { get; private set; }

	private Rigidbody Body
	{
		get { return _body ?? (_body = GetComponentInParent<Rigidbody>()); }
	}

	private Vector3 Velocity
	{
		get { return Body == null ? Vector3.zero : Body.velocity; }
	}

	public float GetAirspeedKnots()
	{
		return Velocity.magnitude * KnotsPerMetrePerSecond;
	}

	public float GetHeadingDegrees()
	{
		Vector3 forward = transform.forward;
		float heading = Mathf.Atan2(forward.x, forward.z) * Mathf.Rad2Deg;
		return heading < 0f ? heading + 360f : heading;
	}

	public float GetRateOfClimbFPM()
	{
		return Velocity.y * FeetPerMinutePerMetrePerSecond;
	}

	public bool GetStopped()
	{
		return Velocity.magnitude < _stoppedSpeed;
	}

	public void EnableControl(bool enable)
	{
		_controlEnabled = enable;
	}

	public void ChangeCamera()
	{
		AircraftCamera[] cameras = Cameras();
		if (cameras.Length > 0)
		{
			_cameraIndex = (_cameraIndex + 1) % cameras.Length;
			for (int i = 0; i < cameras.Length; i++)
			{
				SetCameraActive(cameras[i], i == _cameraIndex);
			}
		}
	}

	public void DisableAllCameras()
	{
		foreach (AircraftCamera aircraftCamera in Cameras())
		{
			SetCameraActive(aircraftCamera, false);
		}
		_cameraIndex = -1;
	}

	private AircraftCamera[] Cameras()
	{
		if (_cameraList == null)
		{
			_cameraList = _cameras != null && _cameras.Length > 0 ? _cameras : GetComponentsInChildren<AircraftCamera>(true);
		}
		return _cameraList;
	}

	private static void SetCameraActive(AircraftCamera aircraftCamera, bool active)
	{
		if (aircraftCamera == null)
		{
			return;
		}
		aircraftCamera.enabled = active;
		if (aircraftCamera.camera != null)
		{
			aircraftCamera.camera.enabled = active;
		}
	}

	private void FixedUpdate()
	{
		Rigidbody body = Body;
		if (body == null || body.isKinematic)
		{
			Grounded = false;
			return;
		}
		Transform frame = body.transform;
		Vector3 velocity = body.velocity;
		float dt = Time.fixedDeltaTime;
		float forwardSpeed = Vector3.Dot(velocity, frame.forward);
		float lift = forwardSpeed > 0f ? Mathf.Clamp01(forwardSpeed * forwardSpeed / (_fullLiftSpeed * _fullLiftSpeed)) : 0f;
		Vector3 change = frame.up * (lift * Physics.gravity.magnitude * dt);
		change -= (velocity - frame.forward * forwardSpeed) * Mathf.Clamp01(_alignRate * lift * dt);
		float depth;
		Grounded = FindGround(body, frame.position + Vector3.up * _groundClearance, _groundClearance * 2f + 0.1f, out depth);
		if (Grounded)
		{
			float height = depth - _groundClearance;
			if (height < _groundClearance)
			{
				frame.position += Vector3.up * (_groundClearance - height);
			}
			change -= frame.right * (Vector3.Dot(velocity, frame.right) * Mathf.Clamp01(_groundGrip * dt));
			float fall = velocity.y + change.y + (body.useGravity ? Physics.gravity.y * dt : 0f);
			if (fall < 0f)
			{
				change.y -= fall;
			}
		}
		body.AddForce(change, ForceMode.VelocityChange);
	}

	private bool FindGround(Rigidbody body, Vector3 origin, float maxDistance, out float distance)
	{
		distance = 0f;
		RaycastHit hit;
		for (int i = 0; i < 8 && Physics.Raycast(origin, Vector3.down, out hit, maxDistance - distance, _groundMask); i++)
		{
			distance += hit.distance;
			if (!hit.collider.isTrigger && hit.collider.attachedRigidbody != body)
			{
				return true;
			}
			origin = hit.point + Vector3.down * 0.01f;
			distance += 0.01f;
		}
		return false;
	}
}
