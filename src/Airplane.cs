/*
 * Runs a Unity airplane each frame. It sums wheel ground forces into a peak g-force and raycasts
 * down for altitude, and from these it derives a flight state that it reports through
 * EventStateChanged and to an optional powerup. Collision callbacks decide between a crash and
 * riding on water, and they toggle the spray, wake and buoyancy effects that FixedUpdate and
 * Update then drive. Public methods pass pilot input (throttle, steering, control surfaces,
 * brakes, landing gear) to child components. Pause, snapshot and restore save and reapply
 * rigidbody motion. Awake caches components and then calls Reset; state logic waits out a
 * stabilization delay.
 */
using System;
using UnityEngine;
using Framework;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Awake reads the Aircraft component and dereferences its camera at once, so the component must be
/// present.
/// </summary>
[RequireComponent(typeof(Aircraft))]
public class Airplane : MonoBehaviour
{
    /// <summary>
    /// These are the layer masks passed to the downward raycasts in CheckWaterEffect and
    /// CalculateRelativeAltitude.
    /// </summary>
    public static readonly int WaterEffectCollisionMask = -524581;
    public static readonly int AltitudeCollisionMask = -524581;
    /// <summary>
    /// Collisions and raycast hits are tested against this layer index to tell water from ground.
    /// </summary>
    public static readonly int WaterLayer = 4;
    /// <summary>
    /// 1 &lt;&lt; 4 gives 16, a mask that selects only the water layer.
    /// </summary>
    public static readonly int WaterCollisionMask = 1 << WaterLayer;
    /// <summary>
    /// CheckStateChange, GotoCrashedState, StartCutseneState and RestoreSnapshot set the state;
    /// Reset returns it to None.
    /// </summary>
    public enum State
    {
        None,
        Landed,
        Taxing,
        Takeoff,
        Landing,
        GainAltitude,
        Flying,
        Crashed,
        Cutscene,
        LandingReduceSpeed,
    }
    
    /// <summary>
    /// Snapshot() captures the aircraft's motion and state and RestoreSnapshot() reapplies them;
    /// the fields are serialized so Unity can store an instance.
    /// </summary>
    [Serializable]
    public class AirplaneSnapshot
    {
        [SerializeField]
        private Vector3 _position;
        [SerializeField]
        private Vector3 _direction;
        [SerializeField]
        private Vector3 _velocity;
        [SerializeField]
        private Vector3 _angularVelocity;

        [SerializeField]
        private State _state;

        [SerializeField]
        private float _relativeAltitude;

        public AirplaneSnapshot(Vector3 position, Vector3 direction, Vector3 velocity, Vector3 angularVelocity, State state, float relativeAltitude)
        {
            _position = position;
            _direction = direction;
            _velocity = velocity;
            _angularVelocity = angularVelocity;
            _state = state;
            _relativeAltitude = relativeAltitude;
        }
        
        public void Print()
        {
            Debug.Log("Position: " + _position);
            Debug.Log("Direction: " + _direction);
            Debug.Log("Velocity: " + _velocity);
            Debug.Log("AngularVelocity: " + _angularVelocity);
            Debug.Log("State: " + _state);
            Debug.Log("RelativeAltitude: " + _relativeAltitude);
        }

        public Vector3 Position
        {
            get {
                return _position;
            }
        }

        public Vector3 Direction
        {
            get {
                return _direction;
            }
        }

        public Vector3 Velocity
        {
            get {
                return _velocity;
            }
        }

        public Vector3 AngularVelocity
        {
            get {
                return _angularVelocity;
            }
        }

        public State State
        {
            get {
                return _state;
            }
        }

        public float RelativeAltitude
        {
            get {
                return _relativeAltitude;
            }
        }
    }

    [SerializeField]
    private float _maxGForceCrash;

    [SerializeField]
    private Exploder _groundExploder;
    [SerializeField]
    private Exploder _waterExploder;
    [SerializeField]
    private GameObject _visual;

    [SerializeField]
    private ParticleSystem _speedEffect;
    [SerializeField]
    private ParticleSystem _waterEffect;
    [SerializeField]
    private ParticleSystem _engineFireEffect;
    [SerializeField]
    private ParticleSystem _boatWake;
    [SerializeField]
    private ParticleSystem _leftWheelSpray;
    [SerializeField]
    private ParticleSystem _rightWheelSpray;
	[SerializeField]
    private ParticleSystem _leftWheelWake;
    [SerializeField]
    private ParticleSystem _rightWheelWake;
    [SerializeField]
    private ParticleSystem _dropsSpray;
	
    [SerializeField]
    private GameObject _soundBarrierEffect;

    [SerializeField]
    private Transform _dropAnchor;
    [SerializeField]
    private AnimationToggle _dropGateToggle;
    [SerializeField]
    private ControlSurface[] _aileronsControlSurface;
    [SerializeField]
    private ControlSurface[] _elevatorsControlSurface;
    [SerializeField]
    private ControlSurface[] _ruddersControlSurface;

    [SerializeField]
    private AirplaneController.ControllerConfig _config;
    [SerializeField]
    private RotateChildren _rotateBasedOnSpeed;
    [SerializeField]
    private AnimationCurve _rotationCurve;
    [SerializeField]
    private ParticleSystem[] _jetEngineEffect;

    [SerializeField]
    private AudioClipInfo _crashSound;

    [SerializeField]
    private bool _airBrake;

    [SerializeField]
    private float _enableJetEffectAtSpeed = 200;

    [SerializeField]
    private FakeBuoyance _bouyance;


    [SerializeField]
    private ParticleSystem _rippleEffect;

    [SerializeField]
    private GameObject _ridingOnWaterSFX;

    [SerializeField]
    private GameObject[] _objectsIsLand;
    [SerializeField]
    private GameObject[] _objectsIsWater;

    [SerializeField]
    private Powerup _powerUp;

    private Transform _transform;
    /// <summary>
    /// This is true while the plane rides on the water surface. The collision callbacks set it;
    /// OnCollisionExit and ResetEffects clear it.
    /// </summary>
    private bool _inWater = false;

    /// <summary>
    /// The last value given to SetThrottle, kept so FixedUpdate can scale the water drag.
    /// </summary>
    private float _currentThrotleValue;
    /// <summary>
    /// Whether the plane currently handles as a seaplane. For amphibians the landing gear flips it,
    /// so it can differ from the selected airplane's setting.
    /// </summary>
    private bool _isWater;
    private bool _isAmphibius;

    public GameObject Model
    {
        get
        {
            return _visual;
        }
    }

    public string PowerUpName
    {
        get
        {
            return _powerUp == null ? null : _powerUp.Name;
        }
    }

    /// <summary>
    /// Update feeds this helper the stopped-on-water flag each frame the plane rides water; its
    /// ResultEvent goes to OnAchievementTrigger.
    /// </summary>
    private TriggerHelper _achievementTrigger;

    public Aircraft Aircraft
    {
        get;
        private set;
    }

    private Engine[] _engines;
    private SteerableNosewheel[] _steerableWheels;
    private WheelBrake[] _brakeWheels;
    private WheelCollider[] _wheelsCollider;
    private LandingGear _landingGear;
    /// <summary>
    /// The highest rounded wheel load in g since the last ResetMaxGForce.
    /// </summary>
    private int _maxGforce;
    private State _currentState;
    private Vector3 savedVelocity;
    private Vector3 savedAngularVelocity;
    private bool _paused;
    private bool _stabilized;
    /// <summary>
    /// Seconds of GameTime to count down before CheckStateChange starts evaluating states.
    /// </summary>
    private float _stabilizeDelay;
    private RaycastHit _hitInfo;
    /// <summary>
    /// Set before a crash so that StateChanged hands Explode the right exploder.
    /// </summary>
    private bool _crashedInWater;
    /// <summary>
    /// A latch that keeps the sound barrier effect on inside a speed band; see Update.
    /// </summary>
    private bool _breakingSound;

    /// <summary>
    /// When non-null, the plane is inside a drop zone and this object is the template that gets
    /// copied on each drop.
    /// </summary>
    private DropObject _dropObject;
    private DropMissionObjective.DropZone _dropZone;
    public Action<Airplane, State, State> EventStateChanged;
    public Action EventEnterDropZone;
    public Action EventExitDropZone;
    public Action<DropObject> EventObjectDropped;

    public AirplaneController.ControllerConfig Config
    {
        get
        {
            return _config;
        }
    }

    public bool LandingGearEnabled
    {
        get;
        private set;
    }

    public bool EnginesEnabled
    {
        get;
        private set;
    }

    public bool BrakesEnabled
    {
        get;
        private set;
    }

    public float DropZoneDistanceFactor
    {
        get
        {
            // Outside a drop zone this returns 1. Inside one, the zone is given only the
            // horizontal x and z position, so altitude has no effect.
            return _dropObject == null ? 1 : _dropZone.DistanceFactor(new Vector2(transform.position.x, transform.position.z));
        }
    }

    public bool IsInsideDropZone
    {
        get
        {
            return _dropObject != null;
        }
    }

    public bool SteerEnabled
    {
        get;
        set;
    }

    public bool Stabilized
    {
        get
        {
            return _stabilized;
        }
    }

    public bool AileronEnabled
    {
        get;
        set;
    }

    public bool ElevatorEnabled
    {
        get;
        set;
    }

    public bool RudderEnabled
    {
        get;
        set;
    }

    public bool IsWater
    {
        get
        {
            return _isWater;
        }
    }
    
    public bool LandOnWater
    {
        get
        {
            // True for seaplanes and for amphibians in either gear mode, because amphibians get
            // _isWater false while the gear is down.
            return _isWater || _isAmphibius;
        }
    }

    void Awake()
    {
        // Aircraft must be assigned before _camera reads its AircraftCamera a few lines below.
        Aircraft = GetComponent<Aircraft>();

        _engines = GetComponentsInChildren<Engine>();
        _steerableWheels = GetComponentsInChildren<SteerableNosewheel>(true);
        _brakeWheels = GetComponentsInChildren<WheelBrake>(true);
        _wheelsCollider = GetComponentsInChildren<WheelCollider>(true);
        _landingGear = GetComponent<LandingGear>();
        _transform = transform;

        _camera = Aircraft.AircraftCamera.camera;

        _achievementTrigger = new TriggerHelper();
        _achievementTrigger.ResultEvent = OnAchievementTrigger;

        // Reset runs last, so a fresh instance starts in the same state as a restarted one.
        Reset();
    }

    /// <summary>
    /// Returns the plane to a pre-flight setup: state None, a 3-second stabilization wait, zero
    /// peak g, gear down, engines and brakes off, and all controls enabled. The visual and
    /// exploders are reset only when both _visual and _groundExploder are assigned. The seaplane
    /// and amphibian flags come from the user's selected airplane.
    /// </summary>
    public void Reset()
    {
        if (_powerUp != null)
        {
            _powerUp.Reset();
        }

        _currentState = State.None;
        _paused = false;
        _stabilized = false;
        _stabilizeDelay = 3;
        _hitInfo = new RaycastHit();
        _crashedInWater = false;

        ResetMaxGForce();

        LandingGearEnabled = true;
        EnginesEnabled = false;
        BrakesEnabled = false;

        if (_visual != null && _groundExploder != null)
        {
            _visual.SetActive(true);
            _groundExploder.gameObject.SetActive(false);
            if (_waterExploder != null)
            {
                _waterExploder.gameObject.SetActive(false);
            }
        }
        
        _isWater = App.User.SelectedAirplane.IsWater;
        _isAmphibius = App.User.SelectedAirplane.IsAmphibius;
        // The gear starts down (LandingGearEnabled is true), so an amphibian begins in land mode
        // with its land objects shown.
        if(_isAmphibius)
        {
            _isWater = false;
            SwitchAmphibiusMode();
        }

        ResetEffects();

        SteerEnabled = true;

        AileronEnabled = true;
        ElevatorEnabled = true;
        RudderEnabled = true;
    }
	
	/// <summary>
	/// Hides every water-ride and sound-barrier effect that is assigned and clears _inWater, so the
	/// next water contact starts the ride again.
	/// </summary>
	private void ResetEffects()
	{
        if (_boatWake != null)
        {
            _boatWake.gameObject.SetActive(false);
        }

        if (_leftWheelSpray != null)
        {
            _leftWheelSpray.gameObject.SetActive(false);
        }

        if (_rightWheelSpray != null)
        {
            _rightWheelSpray.gameObject.SetActive(false);
        }

        if (_leftWheelWake != null)
        {
            _leftWheelWake.gameObject.SetActive(false);
        }

        if (_rightWheelWake != null)
        {
            _rightWheelWake.gameObject.SetActive(false);
        }

        if (_dropsSpray != null)
        {
            _dropsSpray.gameObject.SetActive(false);
        }

        if (_soundBarrierEffect != null)
        {
            _soundBarrierEffect.gameObject.SetActive(false);
        }

        if (_rippleEffect != null)
        {
            _rippleEffect.gameObject.SetActive(false);
        }
		
		_inWater = false;
	}

    [ContextMenu("Inertia Tensor")]
    void PrintInertiaTensor()
    {
        Debug.Log(rigidbody.inertiaTensor);
    }

    private void OnAchievementTrigger()
    {
        App.Achievements.RegisterAchievement(Social.AchievementManager.AchievementType.WaterLanding, 100f);
    }
	
    private Camera _camera;
    // Update is called once per frame
    void Update()
    {
        // The gear button is released even while paused, so a press issued before a pause does not
        // stay held.
        CheckTogleInput();

        if (_paused)
        {
            return;
        }

        // This reads the smoothed altitude from the previous frame: above 4 units the near clip
        // plane moves out to 2, otherwise it is 0.3.
        if (_relativeAltitude > 4)
        {
            _camera.nearClipPlane = 2;
        }
        else
        {
            _camera.nearClipPlane = 0.3f;
        }

        // The timer counts down from the total, so t goes from 1 to 0 and Lerp(end, start, t)
        // moves from start to end. With a 4-second cutscene, after 1 second t is 0.75 and the
        // plane is 25% of the way along. Once the timer passes zero, Lerp clamps t and the plane
        // holds at the end.
        if (_currentState == State.Cutscene)
        {
            _cutseneTimer -= Time.deltaTime;
            float t = _cutseneTimer / _cutseneTimerTotal;
            transform.position = Vector3.Lerp(_endCutscenePosition.position, _startCutscenePosition.position, t);
            transform.rotation = Quaternion.Lerp(_endCutscenePosition.rotation, _startCutscenePosition.rotation, t);

            return;
        }

        // The ground-hit forces of all wheels are summed into one load; a wheel without a hit adds
        // nothing.
        float wheelForce = 0;
        WheelHit hit;
        
        foreach (WheelCollider wheelCollider in _wheelsCollider)
        {
            if (wheelCollider.GetGroundHit(out hit))
            {
                wheelForce += hit.force;
            }
        }

        // Load divided by mass gives an acceleration, and dividing by gravity and rounding up
        // gives whole g. For a 1000 kg body, 9810 N gives 1 g and 9811 N gives 2 g; no contact
        // gives 0.
        float maxG = wheelForce / rigidbody.mass;
        int roundMaxG = Mathf.CeilToInt(maxG / Physics.gravity.magnitude);

        _maxGforce = Mathf.Max(_maxGforce, roundMaxG);

        if (_speedEffect != null)
        {
            if(Aircraft.GetAirspeedKnots() > 60)
            {
                // The particle start speed follows airspeed clamped to 60–80, so 70 knots gives 70
                // and 120 knots gives 80.
                _speedEffect.startSpeed = Mathf.Clamp(Aircraft.GetAirspeedKnots(), 60, 80);
                if (!_speedEffect.gameObject.activeInHierarchy)
                {
                    _speedEffect.gameObject.SetActive(true);
                }
            }
            else if (_speedEffect.gameObject.activeInHierarchy)
            {
                _speedEffect.gameObject.SetActive(false);
            }
        }

        if (_soundBarrierEffect != null)
        {
            // The latch switches on only between 659 and 672 knots and off only outside 657–674.
            // At 665 it turns on and stays on at 673, then turns off at 675.
            if(!_breakingSound && Aircraft.GetAirspeedKnots() > 659 && Aircraft.GetAirspeedKnots() < 672)
            {
                _breakingSound = true;
            }

            if(_breakingSound) {
                if (Aircraft.GetAirspeedKnots() < 657 || Aircraft.GetAirspeedKnots() > 674)
                {
                    _breakingSound = false;
                }
            }

            if(_breakingSound)
            {
                if (!_soundBarrierEffect.activeInHierarchy)
                {
                    _soundBarrierEffect.SetActive(true);
                }
            }
            else if (_soundBarrierEffect.activeInHierarchy)
            {
                _soundBarrierEffect.SetActive(false);
            }
        }
        
        // The raw altitude drives the state change this frame. The smoothed value below feeds
        // GetRelativeAltitude and the near-clip test.
        float relativeAltitude = CalculateRelativeAltitude();
        CheckStateChange(relativeAltitude);
        CheckWaterEffect();

        // Lerp clamps its factor, so each frame closes about a deltaTime fraction of the gap; at
        // 60 fps that is roughly 1/60.
        _relativeAltitude = Mathf.Lerp(_relativeAltitude, relativeAltitude, GameTime.DeltaTime);

        if (_rotateBasedOnSpeed != null)
        {
            // The curve maps airspeed in knots to the rotation value handed to RotateChildren.
            _rotateBasedOnSpeed.Rotate = _rotationCurve.Evaluate(Aircraft.GetAirspeedKnots());
        }

        if (_jetEngineEffect.Length > 0)
        {
            if (Aircraft.GetAirspeedKnots() >= _enableJetEffectAtSpeed)
            {
                foreach (ParticleSystem jet in _jetEngineEffect)
                {
                    if (!jet.isPlaying)
                    {
                        jet.Play();
                    }
                }
            }
            else if (Aircraft.GetAirspeedKnots() < _enableJetEffectAtSpeed - 10)
            {
                foreach (ParticleSystem jet in _jetEngineEffect)
                {
                    if (jet.isPlaying)
                    {
                        jet.Stop();
                    }
                }
            }
        }

        // DropObject(int, float) sets the timer equal to the interval, so the first drop happens
        // on the next Update. Each later drop follows one interval after the one before, because
        // the timer returns to 0 after every drop. Three objects at 0.5 s drop at about 0, 0.5 and
        // 1.0 s. A drop attempted outside a zone still counts toward the total.
        if (_droppingObjects)
        {
            _droppingTimer += GameTime.DeltaTime;

            if (_droppingTimer >= _dropInterval)
            {
                DropObject();
                _dropped++;

                if (_dropped >= _nDrops)
                {
                    _droppingObjects = false;
                }

                _droppingTimer = 0;
            }
        }

            // speedPercent is airspeed divided by the selected airplane's CruiseSpeedEnd. With a
            // cruise end of 100 and airspeed 50 it is 0.5, which gives a volume of 0.5, boat wake
            // and drops spray of 50, and each wheel wake and spray 10. Volume is clamped to
            // 0.3–0.7. Ripples emit only below 1%, that is, when nearly stopped.
            if (_inWater)
            {
                float aSpeed = Aircraft.GetAirspeedKnots();
                float aMaxSpeed = App.User.SelectedAirplane.CruiseSpeedEnd;
                float speedPercent = aSpeed / aMaxSpeed;
                bool isStopped = speedPercent < 0.01f;
                _rippleEffect.emissionRate = isStopped ? 1 : 0;

                _ridingOnWaterSFX.audio.volume = Mathf.Min(speedPercent, 0.7f);
                _ridingOnWaterSFX.audio.volume = Mathf.Max(_ridingOnWaterSFX.audio.volume, 0.3f);

                _boatWake.emissionRate = (int)(speedPercent * 100);
                _leftWheelWake.emissionRate = (int)(speedPercent * 20);
                _rightWheelWake.emissionRate = (int)(speedPercent * 20);
                _leftWheelSpray.emissionRate = (int)(speedPercent * 20);
                _rightWheelSpray.emissionRate = (int)(speedPercent * 20);
                _dropsSpray.emissionRate = (int)(speedPercent * 100);

                _achievementTrigger.CheckCondition(isStopped);
            }
    }

    /// <summary>
    /// While Flying and not riding water, a 15-unit downward ray places the effect 1 unit above the
    /// hit and shows it only if the hit collider is on the water layer. Any other state hides the
    /// effect.
    /// </summary>
    private void CheckWaterEffect()
    {
        if (_currentState == State.Flying)
        {
            if (!_inWater)
            {
                if (Physics.Raycast(transform.position, Vector3.down, out _hitInfo, 15, WaterEffectCollisionMask))
                {
                    _waterEffect.transform.position = _hitInfo.point + Vector3.up;
                    _waterEffect.gameObject.SetActive(_hitInfo.collider.gameObject.layer == WaterLayer);
                }
                else
                {
                    _waterEffect.gameObject.SetActive(false);
                }
            }
            else
            {
                _waterEffect.gameObject.SetActive(false);
            }
        }
        else if (_waterEffect.gameObject.activeInHierarchy)
        {
			
            _waterEffect.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Derives the next state from ground speed, then altitude, then brakes, then peak g, each able
    /// to override the step before. StateChanged fires only when the result differs from the
    /// current state.
    /// </summary>
    void CheckStateChange(float relativeAltitude)
    {
        State newState = _currentState;

        if (!_stabilized)
        {
            // The delay is checked before it is decremented, so the plane counts as stabilized on
            // the frame after the delay reaches zero. Clearing the peak g there keeps loads from
            // spawning and settling from counting toward a crash.
            if (_stabilizeDelay <= 0)
            {
                _stabilized = true;
                ResetMaxGForce();
            }

            _stabilizeDelay -= GameTime.DeltaTime;

            return;
        }

        // Crashed is final here; only Reset, RestoreSnapshot or StartCutseneState replace it.
        if (_currentState == State.Crashed)
        {
            return;
        }

        // When none of the three branches matches, the current state carries over, so Flying or
        // GainAltitude persist at speed.
        if (Aircraft.GetStopped())
        {
            newState = State.Landed;
        }
        else if (Aircraft.GetAirspeedKnots() < 20)
        {
            newState = State.Taxing;
        }
        else if (newState == State.Taxing || newState == State.Landed)
        {
            newState = State.Takeoff;
        }

        // Above 4 units the plane is Flying whatever the ground-speed result. Between 2 and 4,
        // Flying becomes Landing and Takeoff becomes GainAltitude. At 2 or below, Flying becomes
        // Landing. A Flying plane that drops to 3 units enters Landing; one taking off that
        // reaches 3 units enters GainAltitude.
        if (relativeAltitude > 4)
        {
            newState = State.Flying;
        }
        else if (relativeAltitude > 2)
        {
            if (newState == State.Flying)
            {
                newState = State.Landing;
            }
            else if (newState == State.Takeoff)
            {
                newState = State.GainAltitude;
            }
        }
        else if (newState == State.Flying)
        {
            newState = State.Landing;
        }

        // With the brakes on and under 1 unit of altitude, Landing or Taxing becomes
        // LandingReduceSpeed.
        if (BrakesEnabled && relativeAltitude < 1)
        {
            if (newState == State.Landing || newState == State.Taxing)
            {
                newState = State.LandingReduceSpeed;
            }
        }

        // The g-force check comes last, so it overrides every other result, and riding water at
        // that moment picks the water explosion.
        if (GetMaxGforce() > _maxGForceCrash)
        {
            if (_inWater)
            {
                _crashedInWater = true;
            }

            newState = State.Crashed;
        }

        if (newState != _currentState)
        {
            State previousState = _currentState;
            _currentState = newState;
            StateChanged(previousState, newState);
        }
    }

    /// <summary>
    /// Only the first contact point is examined. Wheel contact with ground crashes only seaplanes.
    /// Any non-wheel contact crashes. Wheels touching water start the water ride for seaplanes and
    /// crash land planes.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        if (collision.contacts.Length > 0)
        {
            Collider a = collision.contacts[0].thisCollider;
            Collider b = collision.contacts[0].otherCollider;
            bool isWater = a.gameObject.layer == WaterLayer || b.gameObject.layer == WaterLayer;

            if (!isWater)
            {
                if (a is WheelCollider || b is WheelCollider)
                {
                    if (_isWater)
                    {
                        GotoCrashedState();
                    }
                }
                else
                {
                    // isWater is false in this branch, so the ground exploder is chosen.
                    _crashedInWater = isWater;
                    GotoCrashedState();
                }
            }
            else
            {
                if (a is WheelCollider || b is WheelCollider)
                {
                    if (_isWater)
                    {
                        // The check on the boat wake being active stops a repeat contact from
                        // restarting the ride.
                        if (!_boatWake.gameObject.activeInHierarchy)
                        {
                            _boatWake.gameObject.SetActive(true);
                            _leftWheelSpray.gameObject.SetActive(true);
                            _leftWheelWake.gameObject.SetActive(true);
                            _rightWheelWake.gameObject.SetActive(true);
                            _rightWheelSpray.gameObject.SetActive(true);
                            _dropsSpray.gameObject.SetActive(true);
                            _rippleEffect.gameObject.SetActive(true);
                            _ridingOnWaterSFX.SetActive(true);
							
                            _inWater = true;
                            _bouyance.ShouldPlay(true);
                        }
                    }
                    else
                    {
                        _crashedInWater = isWater;
                        GotoCrashedState();
                    }
                }
                else
                {
                    _crashedInWater = isWater;
                    GotoCrashedState();
                }
            }
        }
        else
        {
            // With no contact points, the other object's layer decides. Water crashes a land
            // plane, and it also crashes a seaplane already riding water (boat wake active);
            // otherwise it starts the ride.
            bool isWater = collision.gameObject.layer == WaterLayer;
            if (isWater)
            {
                if (!_isWater || _boatWake.gameObject.activeInHierarchy)
                {
                    _crashedInWater = isWater;
                    GotoCrashedState();
                }
                else
                {
                    _boatWake.gameObject.SetActive(true);
                    _leftWheelSpray.gameObject.SetActive(true);
                    _leftWheelWake.gameObject.SetActive(true);
                    _rightWheelWake.gameObject.SetActive(true);
                    _rightWheelSpray.gameObject.SetActive(true);
                    _dropsSpray.gameObject.SetActive(true);
                    _rippleEffect.gameObject.SetActive(true);
                    _ridingOnWaterSFX.SetActive(true);
                    _bouyance.ShouldPlay(true);
					_inWater = true;
                }
            }
        }
    }

    /// <summary>
    /// Only a seaplane leaving a water collider while riding stops the ride effects, sound and
    /// buoyancy; exits for other planes change nothing.
    /// </summary>
    void OnCollisionExit(Collision collision)
    {
        bool isWater = collision.gameObject.layer == WaterLayer;

        if (isWater)
        {
            if (_isWater)
            {
                if (_boatWake.gameObject.activeInHierarchy)
                {
                    _boatWake.gameObject.SetActive(false);
                    _leftWheelSpray.gameObject.SetActive(false);
                    _leftWheelWake.gameObject.SetActive(false);
                    _rightWheelWake.gameObject.SetActive(false);
                    _rightWheelSpray.gameObject.SetActive(false);
                    _dropsSpray.gameObject.SetActive(false);
                    _rippleEffect.gameObject.SetActive(false);
                    _ridingOnWaterSFX.SetActive(false);
                    _bouyance.ShouldPlay(false);
                    _inWater = false;
                }
            }
        }
    }

    /// <summary>
    /// Takes effect only when a fire effect is assigned; it then shakes the camera, reverses the
    /// first engine and shows the fire, so at least one Engine child is needed.
    /// </summary>
    public void EngineFail()
    {
        if (_engineFireEffect != null)
        {
            Aircraft.AircraftCamera.Shake(0.01f, 0.2f, 10, true);

            _engines[0].Reverse(true);
            _engineFireEffect.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Freezes the body and stops the engines first. The visual is swapped for an exploder only
    /// when the visual and both exploders are assigned.
    /// </summary>
    public void Explode(bool water = false)
    {
        StopMovement();
        StopEngines();
        _waterEffect.gameObject.SetActive(false);

        if (_visual != null && _groundExploder != null && _waterExploder != null)
        {
            _visual.SetActive(false);
            if (water)
            {
                _waterExploder.gameObject.SetActive(true);
            }
            else
            {
                _groundExploder.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Stores the zone and the drop template, which makes IsInsideDropZone true, and opens the drop
    /// gate if there is one.
    /// </summary>
    public void EnterDropZone(DropObject dropObject, DropMissionObjective.DropZone dropZone)
    {
        _dropZone = dropZone;
        _dropObject = dropObject;

        if (_dropGateToggle != null)
        {
            _dropGateToggle.PlayForward();
        }

        if (EventEnterDropZone != null)
        {
            EventEnterDropZone();
        }
    }

    public void ExitDropZone()
    {
        // Only the template is cleared; the zone reference stays, but DropZoneDistanceFactor
        // ignores it while _dropObject is null.
        _dropObject = null;

        if (_dropGateToggle != null)
        {
            _dropGateToggle.PlayBackward();
        }

        if (EventExitDropZone != null)
        {
            EventExitDropZone();
        }
    }

    private float _dropInterval;
    private int _nDrops;
    private float _droppingTimer;
    private int _dropped;
    private bool _droppingObjects;

    /// <summary>
    /// Schedules a drop sequence that Update carries out; a count below 1 is raised to 1.
    /// </summary>
    public void DropObject(int objects, float interval)
    {
        _nDrops = Mathf.Max(1, objects);
        _dropInterval = interval;
        _droppingObjects = true;
        _droppingTimer = _dropInterval;
        _dropped = 0;
    }

    /// <summary>
    /// Copies the template at the anchor with the template's own rotation. It then optionally
    /// parents the copy to the anchor and copies the plane's velocity, and passes the copy's
    /// DropObject to listeners. Nothing happens outside a drop zone.
    /// </summary>
    private void DropObject()
    {
        if (_dropObject == null)
        {
            return;
        }

        GameObject go = Instantiate(_dropObject.gameObject, _dropAnchor.position, _dropObject.transform.rotation) as GameObject;
        if (_dropObject.KeepAttached)
        {
            go.transform.parent = _dropAnchor;
        }

        if (_dropObject.KeepVelocity)
        {
            go.rigidbody.velocity = rigidbody.velocity;
        }

        if (EventObjectDropped != null)
        {
            EventObjectDropped(go.GetComponent<DropObject>());
        }
    }

    /// <summary>
    /// Returns at once if already crashed, so the sound and the event happen once per crash.
    /// Callers must set _crashedInWater before calling.
    /// </summary>
    private void GotoCrashedState()
    {
        if (_currentState == State.Crashed)
        {
            return;
        }

        audio.PlayOneShot(_crashSound);

        if (_soundBarrierEffect != null)
        {
            _soundBarrierEffect.SetActive(false);
        }

        State previousState = _currentState;
        _currentState = State.Crashed;
        StateChanged(previousState, _currentState);
    }

    public void EnableControl(bool enable)
    {
        Aircraft.EnableControl(enable);
    }

    private void StateChanged(State previousState, State currentState)
    {
        // Explode runs before the event and powerup are told, so they see a plane that is already
        // frozen.
        if (currentState == State.Crashed)
        {
            Explode(_crashedInWater);
        }

        if (EventStateChanged != null)
        {
            EventStateChanged(this, previousState, currentState);
        }

        if (_powerUp!=null)
        {
            _powerUp.OnAirplaneStateChange(previousState, currentState);
        }
    }

    public State GetCurrentState()
    {
        return _currentState;
    }

    public int GetMaxGforce()
    {
        return _maxGforce;
    }

    public void ResetMaxGForce()
    {
        _maxGforce = 0;
    }

    /// <summary>
    /// Presses the start input on each engine's controller and plays every AudioSource on the
    /// engine objects.
    /// </summary>
    public void StartEngines()
    {
        EnginesEnabled = true;

        foreach (Engine engine in _engines)
        {
            engine.EngineStartController.SetManualInputButtonPressed(true);

            foreach (AudioSource audio in engine.GetComponents<AudioSource>())
            {
                audio.Play();
            }
        }
    }

    /// <summary>
    /// The reverse of StartEngines, plus Engine.Stop on each engine; Explode calls it too.
    /// </summary>
    public void StopEngines()
    {
        EnginesEnabled = false;
        
        foreach (Engine engine in _engines)
        {
            engine.EngineStartController.SetManualInputButtonPressed(false);
            engine.Stop(true);

            foreach (AudioSource audio in engine.GetComponents<AudioSource>())
            {
                audio.Stop();
            }
        }
    }

    /// <summary>
    /// The value is cached for the water drag in FixedUpdate and passed to every engine's throttle
    /// controller.
    /// </summary>
    public void SetThrottle(float value)
    {
        _currentThrotleValue = value;
        foreach (Engine engine in _engines)
        {
            engine.ThrottleController.SetManualInputMinusOneToOne(value);
        }
    }

    public void ActivateWheelsBrake()
    {
        // BrakesEnabled is set even with an air brake, since FixedUpdate and CheckStateChange both
        // read it.
        BrakesEnabled = true;

        if (!_airBrake)
        {
            foreach (WheelBrake wheel in _brakeWheels)
            {
                wheel.Controller.SetManualInputButtonPressed(true);
            }
        }
    }

    /// <summary>
    /// Both branches give a fixed deceleration, because the force scales with mass. On water with
    /// throttle under 0.1 and a forward speed above 0.1, the drag is 10·(1 − throttle) m/s²: 10 at
    /// throttle 0, 9.5 at 0.05. The air brake applies 10 m/s² in every state except Flying.
    /// </summary>
    public void FixedUpdate()
    {
        if(_isWater && _inWater)
        {
            if (_currentThrotleValue < 0.1f)
            {
                if (Vector3.Dot(transform.forward, rigidbody.velocity)>0.1f)
                {
                    rigidbody.AddForce(transform.forward * -rigidbody.mass * 10 * (1f - _currentThrotleValue));
                }
            }
        }
		
        if (BrakesEnabled && _airBrake && _currentState != State.Flying )
        {
            if (Vector3.Dot(transform.forward, rigidbody.velocity) > 0.1f)
            {
                rigidbody.AddForce(transform.forward * -rigidbody.mass * 10);
            }
        }
    }

    public void ReleaseWheelsBrake()
    {
        BrakesEnabled = false;

        if (!_airBrake)
        {
            foreach (WheelBrake wheel in _brakeWheels)
            {
                wheel.Controller.SetManualInputButtonPressed(false);
            }
        }
    }

    /// <summary>
    /// While steering is disabled the last steering input stays in place.
    /// </summary>
    public void Steer(float value)
    {
        if (!SteerEnabled)
        {
            return;
        }

        foreach (SteerableNosewheel wheel in _steerableWheels)
        {
            wheel.Controller.SetManualInputMinusOneToOne(value);
        }
    }

    /// <summary>
    /// Opening and closing both press the same gear button, which CheckTogleInput releases on the
    /// next Update. LandingGearEnabled keeps the two calls from pressing it twice in a row. With
    /// the gear down, an amphibian switches to land mode.
    /// </summary>
    public void OpenLandingGear()
    {
        if (!LandingGearEnabled)
        {
            LandingGearEnabled = true;
            _landingGear.LandingGearController.SetManualInputButtonPressed(true);
            if(_isAmphibius)
            {
                _isWater = false;
                SwitchAmphibiusMode();
            }
        }
    }

    /// <summary>
    /// With the gear up, an amphibian switches to water mode and shows its water objects.
    /// </summary>
    public void CloseLandingGear()
    {
        if (LandingGearEnabled)
        {
            LandingGearEnabled = false;
            _landingGear.LandingGearController.SetManualInputButtonPressed(true);
            if(_isAmphibius)
            {
                _isWater = true;
                SwitchAmphibiusMode();
            }
        }
    }

    /// <summary>
    /// Has no effect on planes that are not amphibious.
    /// </summary>
    private void SwitchAmphibiusMode()
    {
        if(_isAmphibius)
        {
            foreach (GameObject go in _objectsIsLand)
            {
                go.SetActive(!_isWater);
            }
            foreach (GameObject go in _objectsIsWater)
            {
                go.SetActive(_isWater);
            }
        }
    }

    /// <summary>
    /// Turns each gear press into a one-frame press, since Update calls this every frame.
    /// </summary>
    private void CheckTogleInput()
    {
        if(_landingGear.LandingGearController.GetButton())
        {
            _landingGear.LandingGearController.SetManualInputButtonPressed(false);
        }
    }

    /// <summary>
    /// A disabled axis gets no new input, so its surfaces keep their last value.
    /// </summary>
    public void SetAerofoils(float aileron, float elevator, float rudder)
    {
        if (AileronEnabled)
        {
            foreach (ControlSurface control in _aileronsControlSurface)
            {
                control.Controller.SetManualInputMinusOneToOne(aileron);
            }
        }

        if (ElevatorEnabled)
        {
            foreach (ControlSurface control in _elevatorsControlSurface)
            {
                control.Controller.SetManualInputMinusOneToOne(elevator);
            }
        }

        if (RudderEnabled)
        {
            foreach (ControlSurface control in _ruddersControlSurface)
            {
                control.Controller.SetManualInputMinusOneToOne(rudder);
            }
        }
    }

    private float _relativeAltitude;

    /// <summary>
    /// The ray starts 1 unit above the pivot, so 1 is taken off the hit distance and the result is
    /// clamped at 0. A hit 6 units down gives 5, which is Flying. With no hit the result is 0,
    /// which counts as ground level.
    /// </summary>
    private float CalculateRelativeAltitude()
    {
        RaycastHit hit;

        if (Physics.Raycast(transform.position + Vector3.up, -Vector3.up, out hit, float.PositiveInfinity, AltitudeCollisionMask))
        {
            return Mathf.Clamp(hit.distance - 1, 0, float.MaxValue);
        }

        return 0;
    }

    public float GetRelativeAltitude()
    {
        return _relativeAltitude;
    }

    public Vector3 Position
    {
        get
        {
            return _transform.position;
        }
    }

    /// <summary>
    /// Saves the velocities for ResumeMovement before the body becomes kinematic, then disables the
    /// engines.
    /// </summary>
    private void StopMovement()
    {
        savedVelocity = rigidbody.velocity;
        savedAngularVelocity = rigidbody.angularVelocity;
        rigidbody.isKinematic = true;
        foreach (Engine engine in _engines)
		{
			engine.enabled = false;
		}
    }

    private void ResumeMovement()
    {
        rigidbody.isKinematic = false;
        // VelocityChange ignores mass, so the saved linear and angular velocities come back as
        // they were.
        rigidbody.AddForce(savedVelocity, ForceMode.VelocityChange);
        rigidbody.AddTorque(savedAngularVelocity, ForceMode.VelocityChange);
        foreach (Engine engine in _engines)
        {
            engine.enabled = true;
        }
    }

    [ContextMenu("Print Snapshot")]
    public void PrintSnapshot()
    {
    }

    /// <summary>
    /// Keeps pitch and yaw but drops roll, and records the raw altitude rather than the smoothed
    /// one.
    /// </summary>
    public AirplaneSnapshot Snapshot()
    {
        return new AirplaneSnapshot(
            transform.position,
            new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, 0),
            rigidbody.velocity,
            rigidbody.angularVelocity,
            _currentState,
            CalculateRelativeAltitude()
        );
    }

    /// <summary>
    /// Sets the state directly, with no StateChanged event. It places the plane at the saved
    /// position facing the saved yaw, level, and freezes rotation for 0.5 s. It then restarts the
    /// engines, rebuilds the visual and hides both exploders.
    /// </summary>
    public void RestoreSnapshot(AirplaneSnapshot snapshot)
    {
        _currentState = snapshot.State;
        rigidbody.isKinematic = true;
        transform.position = snapshot.Position;
        transform.rotation = Quaternion.Euler(0, snapshot.Direction.y, 0);
        rigidbody.freezeRotation = true;

        rigidbody.isKinematic = false;

        StartEngines();
        foreach (Engine engine in _engines)
        {
            engine.enabled = true;
        }

        // The full speed is applied along the horizontal direction only: a saved velocity of (3,
        // 4, 0) becomes (5, 0, 0).
        float speed = snapshot.Velocity.magnitude;
        Vector3 direction = new Vector3(snapshot.Velocity.x, 0, snapshot.Velocity.z).normalized;
		
        rigidbody.AddForce(direction * speed, ForceMode.VelocityChange);
        rigidbody.angularVelocity = Vector3.zero;

        ResetMaxGForce();
        _crashedInWater = false;
        _paused = false;
        _waterEffect.gameObject.SetActive(false);
        
        if (_visual != null && _groundExploder != null && _waterExploder != null)
        {
            _visual.SetActive(true);
            _waterExploder.RestoreBodies();
            _groundExploder.RestoreBodies();
            _waterExploder.gameObject.SetActive(false);
            _groundExploder.gameObject.SetActive(false);
        }
        ResetEffects();

        // RestoreRotation is called by name, so renaming it breaks this delayed call.
        Invoke("RestoreRotation", 0.5f);
    }

    void RestoreRotation()
    {
        rigidbody.freezeRotation = false;
    }

    /// <summary>
    /// Only the first call acts; it hides the speed effect, freezes motion and tells the powerup.
    /// </summary>
    public void Pause()
    {
        if (!_paused)
        {
            _paused = true;
            if (_speedEffect != null)
            {
                _speedEffect.gameObject.SetActive(false);
            }
            StopMovement();

            if (_powerUp!=null)
            {
                _powerUp.OnPause();
            }
        }
    }

    public void Resume()
    {
        // A crashed plane stays frozen, because Resume does nothing in that state.
        if (_paused && _currentState != State.Crashed)
        {
            _paused = false;
            ResumeMovement();

            if (_powerUp != null)
            {
                _powerUp.OnResume();
            }
        }
    }

    /// <summary>
    /// Walks the whole hierarchy breadth-first from this transform and collects each collider it
    /// finds. It returns the width of their bounds along the world x axis, so the result depends on
    /// the plane's current rotation. With no colliders it returns negative infinity.
    /// </summary>
    public float GetWingSpan()
    {
        float maxX = Mathf.NegativeInfinity;
        float minX = Mathf.Infinity;
        List<Collider> colliders = new List<Collider>();
        Queue<Transform> transforms = new Queue<Transform>();
        transforms.Enqueue(transform);

        while (transforms.Count != 0)
        {
            var currentTransform = transforms.Dequeue();
            
            Collider collider = currentTransform.collider;
            if (collider)
            {
                colliders.Add(collider);
            }

            foreach (Transform child in currentTransform.transform)
            {
                transforms.Enqueue(child);
            }
        }

        for (int i = 0; i < colliders.Count; ++i)
        {
            maxX = Mathf.Max(colliders[i].bounds.max.x, maxX);
            minX = Mathf.Min(colliders[i].bounds.min.x, minX);
        }

        return maxX - minX;
    }

    private Transform _startCutscenePosition;
    private Transform _endCutscenePosition;
    private float _cutseneTimer;
    private float _cutseneTimerTotal;

    /// <summary>
    /// Makes the body kinematic, snaps it to the start facing the end, and sets Cutscene without
    /// firing StateChanged; Update then moves the plane along the path.
    /// </summary>
    public void StartCutseneState(Transform start, Transform end, float time)
    {
        
        rigidbody.isKinematic = true;
        _startCutscenePosition = start;
        transform.position = start.position;
        _endCutscenePosition = end;
        transform.forward = (end.position - start.position).normalized;
        _cutseneTimerTotal = _cutseneTimer = time;
        _currentState = State.Cutscene;
        _waterEffect.gameObject.SetActive(false);
    }

    /// <summary>
    /// The same breadth-first collider walk as GetWingSpan, measured along the world z axis.
    /// </summary>
    public float GetLength()
    {
        float maxZ = Mathf.NegativeInfinity;
        float minZ = Mathf.Infinity;
        List<Collider> colliders = new List<Collider>();
        Queue<Transform> transforms = new Queue<Transform>();
        transforms.Enqueue(transform);

        while (transforms.Count != 0)
        {
            var currentTransform = transforms.Dequeue();

            Collider collider = currentTransform.collider;
            if (collider)
            {
                colliders.Add(collider);
            }

            foreach (Transform child in currentTransform.transform)
            {
                transforms.Enqueue(child);
            }
        }

        for (int i = 0; i < colliders.Count; ++i)
        {
            maxZ = Mathf.Max(colliders[i].bounds.max.z, maxZ);
            minZ = Mathf.Min(colliders[i].bounds.min.z, minZ);
        }

        return maxZ - minZ;
    }

    /// <summary>
    /// Passes the current state to the powerup and does nothing when no powerup is assigned.
    /// </summary>
    public void TogglePowerUp()
    {
        if(_powerUp == null)
        {
            return;
        }
        _powerUp.Toggle(_currentState);
    }
}
