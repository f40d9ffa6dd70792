/*
 * Runs one flight level in a Unity scene, as either a scripted mission driven by a
 * MissionController or an open free-flight session driven by a FreeFlightController. Awake looks
 * both up and wires the HUD, pause and result screens and the scene services to handler methods,
 * subscribing the mission controller if one exists and the free-flight controller otherwise.
 * App.LevelLoaded then starts an overview coroutine that spawns the airplane, waits, fades, and
 * calls StartMission or StartFreeFlight. Update polls the airplane each frame for HUD readouts,
 * tutorial triggers, landing alerts and the out-of-bounds and altitude countdowns, and streams
 * scenery in small batches. Weather coroutines, rewards, failure screens, retries and pausing all
 * share _airplane, _airPlaneController and _paused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Framework;
using UnityEngine;

/// <summary>
/// Radio, checkpoint, star and balloon sounds are played through the legacy audio property, so this
/// component expects an AudioSource on the same GameObject.
/// </summary>
public class LevelController : MonoBehaviour
{
	[SerializeField]
	private string _spawnPointTag;
	/// <summary>
	/// Seconds of grace after leaving the map bounds; OutOfBounds copies it into _outOfBoundsTimer,
	/// and Update fails the mission once that timer drops below zero.
	/// </summary>
	[SerializeField]
	private float _outOfBoundsTime = 20f;
	/// <summary>
	/// Seconds of grace above the mission's MaxAllowedAltitude; AltitudeCheck copies it into
	/// _altitudeTimer when the airplane first climbs over the limit, and Update counts it down.
	/// </summary>
	[SerializeField]
	private float _maxAltitudeTime = 10f;
	/// <summary>
	/// Passed to the navigator together with the airplane position when it picks the surrounding
	/// regions whose scenery is kept instantiated.
	/// </summary>
	[SerializeField]
	private int _mapDetailViewRegions = 1;
	[SerializeField]
	private HomeScreen _homeScreen;
	[SerializeField]
	private HudScreen _hudScreen;
	[SerializeField]
	private PauseScreen _pauseScreen;
	[SerializeField]
	private MissionCompleteScreen _missionCompleteScreen;
	[SerializeField]
	private MissionFailScreen _missionFailScreen;
	[SerializeField]
	private LevelUpPopup _levelUpPopup;
	[SerializeField]
	private WarningOutOfBounds _warningOutOfBounds;
	[SerializeField]
	private WarningMaxAltitude _warningMaxAltitude;
	[SerializeField]
	private RadioMsgController _radio;
	[SerializeField]
	private CheckpointController _checkpointController;
	[SerializeField]
	private FreeFlightMissionScreen _freeFlightMissionScreen;
	/// <summary>
	/// Price handed to the mission fail screen for a retry from the last checkpoint.
	/// </summary>
	[SerializeField]
	private int _retryMissionPrice = 10;
	[SerializeField]
	private AudioClipInfo _radioAudio;
	[SerializeField]
	private AudioClipInfo _checkpointAudio;
	[SerializeField]
	private AudioClipInfo _collectStarAudio;
	[SerializeField]
	private AudioClipInfo _collectBalloonAudio;
	[SerializeField]
	private AudioSource _strongWindAudio;
	private SpaceSubdivisionData _subdivisionData;
	private SpaceSubdivisionNavigator _navigator;
	/// <summary>
	/// Regions around the airplane, rewritten by ref in each UpdateSurroundingRegions call from
	/// Update.
	/// </summary>
	private List<SpaceSubdivisionData.SubdivisionRegion> _surroundingRegions;
	/// <summary>
	/// Snapshot of _surroundingRegions taken at the end of each UpdateDiff, used to find regions
	/// that have left the surroundings.
	/// </summary>
	private List<SpaceSubdivisionData.SubdivisionRegion> _lastSurroundingRegions;
	/// <summary>
	/// Work queue for ProcessIn; _currentInRegionIndex and _currentInElementIndex form the cursor
	/// into it and survive between frames.
	/// </summary>
	private List<SpaceSubdivisionData.SubdivisionRegion> _regionsDiffIn;
	/// <summary>
	/// Work queue for ProcessOut; _currentOutRegionIndex and _currentOutElementIndex form the
	/// cursor, and UpdateDiff only clears the queue once that cursor has reached its end.
	/// </summary>
	private List<SpaceSubdivisionData.SubdivisionRegion> _regionsDiffOut;
	private FreeFlightController _freeFlightController;
	private MissionController _missionController;
	private bool _paused;
	private Airplane _airplane;
	private AirplaneController _airPlaneController;
	private AirplaneSpawner _airplaneSpawner;
	private MapBounds _mapBounds;
	/// <summary>
	/// Remaining grace in seconds while _outOfBounds is set; decremented by GameTime.DeltaTime in
	/// Update.
	/// </summary>
	private float _outOfBoundsTimer;
	private bool _outOfBounds;
	private MissionObjective _currentObjective;
	private FollowAirplaneTracker _airplaneTracker;
	/// <summary>
	/// Set by CheckRegionUnlocked and read by MissionContinue to send the player to the top region
	/// instead of the selected one.
	/// </summary>
	private bool _regionJustUnlocked;
	/// <summary>
	/// Remaining mission or objective time captured at the last checkpoint and written back by
	/// RetryMission.
	/// </summary>
	private float _currentMissionSavedRemaningTime;
	private List<VisibleOnRadar> _visibleOnRadar;
	/// <summary>
	/// True when App.SavedObjectives held data at level load; FreeFlightOverview then skips the
	/// home screen and the fade-out and starts at the saved spot.
	/// </summary>
	private bool _returningFromSave;
	private int _currentInRegionIndex;
	private int _currentOutRegionIndex;
	private int _currentInElementIndex;
	private int _currentOutElementIndex;
	private int _collectedStars;
	private int _usedRetrys;
	/// <summary>
	/// Budget of scenery instances that each ProcessIn or ProcessOut call creates or destroys
	/// before stopping for the frame; elements needing no work do not count against it.
	/// </summary>
	private int _InOutAmountPerFrame = 10;
	/// <summary>
	/// Each helper gets its callback in Awake and is fed a boolean through CheckCondition from
	/// Update or an input handler; triggers 5, 6 and 7 are also read through Activated and cleared
	/// by RetryMission.
	/// </summary>
	private TriggerHelper _tutorial1EndTrigger;
	private TriggerHelper _tutorial2StartTrigger;
	private TriggerHelper _tutorial3StartTrigger;
	private TriggerHelper _tutorial4StartTrigger;
	private TriggerHelper _tutorial5StartTrigger;
	private TriggerHelper _tutorial6StartTrigger;
	private TriggerHelper _tutorial7StartTrigger;
	private TriggerHelper _tutorial8StartTrigger;
	private TriggerHelper _tutorial9StartTrigger;
	private TriggerHelper _tutorial10StartTrigger;
	private TriggerHelper _achievementTrigger;
	private FollowTrackAI[] _movingObjects;
	/// <summary>
	/// Latch set by Update when the airplane enters the Landing state with brakes off, and cleared
	/// once it is Flying again or a flight restarts; while set, ToggleBrakes drives the brake
	/// alert.
	/// </summary>
	private bool _landing;
	/// <summary>
	/// Built in Awake as 10 times the region number plus the level number, so region 1 level 1
	/// gives 11; the tutorial checks compare it with 0, 1, 3 and 11.
	/// </summary>
	private int _currentLevelNumber;
	/// <summary>
	/// Soft-currency baseline for CheckEnoughtCoins; it starts at the balance on entry and moves up
	/// each time an affordability alert fires.
	/// </summary>
	private int _startSoftCurrency;
	/// <summary>
	/// Cycles 1, 2, 1 in ToggleTimeScale and is copied into Time.timeScale.
	/// </summary>
	private int _timeScale = 1;
	private BalloonManager _balloonManager;
	private PushUpAirCurrents _airCurrents;
	private Rain _rain;
	/// <summary>
	/// _turbulence, _crosswind and _altitudeCheck are the loop conditions of their coroutines;
	/// clearing one ends that coroutine at its next 0.05 second tick.
	/// </summary>
	private bool _turbulence;
	private bool _crosswind;
	private bool _altitudeCheck;
	/// <summary>
	/// Guards Turbulence so that calm air starts only one RestorePlaneModelPosition at a time.
	/// </summary>
	private bool _restoringModelPosition;
	/// <summary>
	/// True while the airplane is above MaxAllowedAltitude; Update counts _altitudeTimer down only
	/// while it is set.
	/// </summary>
	private bool _isOverMaxAltitude;
	private float _altitudeTimer;
	/// <summary>
	/// Spots reported by the free-flight controller, kept so OnLandedSpotRandom can pick one.
	/// </summary>
	private List<MissionSpot> _spots;

	/// <summary>
	/// Locks screen rotation for play; Pause enables rotation and Resume locks it again.
	/// </summary>
	private void Start()
	{
		App.LockRotation();
	}

	/// <summary>
	/// Altitude limits only apply to missions with a positive MaxAllowedAltitude, and the airplane
	/// must already exist, so StartMission calls this after the overview spawned it.
	/// </summary>
	private void SetupAltitudeCheck()
	{
		if (this._missionController != null && this._missionController.MaxAllowedAltitude > 0f && this._airplane != null)
		{
			this._altitudeCheck = true;
			base.StartCoroutine(this.AltitudeCheck());
		}
	}

	/// <summary>
	/// Samples altitude every 0.05 seconds and only shows or hides the warning; the countdown and
	/// the failure live in Update.
	/// </summary>
	private IEnumerator AltitudeCheck()
	{
		while (this._altitudeCheck && this._airplane != null && this._missionController != null && this._missionController.MaxAllowedAltitude > 0f)
		{
			float alt = this._airplane.GetRelativeAltitude();
			if (alt > this._missionController.MaxAllowedAltitude)
			{
				if (!this._isOverMaxAltitude)
				{
					// The full grace period is reloaded on each new climb over the limit, so
					// dipping below it and climbing back restarts the countdown.
					this._altitudeTimer = this._maxAltitudeTime;
					this._isOverMaxAltitude = true;
					this._warningMaxAltitude.Show();
				}
			}
			else if (this._isOverMaxAltitude)
			{
				this._isOverMaxAltitude = false;
				this._warningMaxAltitude.Hide();
			}
			yield return new WaitForSeconds(0.05f);
		}
		// Reached when the flag is cleared, the airplane or controller is gone, or the limit is no
		// longer positive; the warning is hidden in each case.
		this._warningMaxAltitude.Hide();
		yield break;
	}

	/// <summary>
	/// Resume calls this again after Pause cleared _crosswind, which is how the crosswind comes
	/// back after a pause.
	/// </summary>
	private void SetupCrosswind()
	{
		if (this._missionController != null && this._airplane != null && this._missionController.Crosswind != null)
		{
			this._crosswind = true;
			base.StartCoroutine(this.Crosswind());
		}
		else
		{
			this._crosswind = false;
		}
	}

	private IEnumerator Crosswind()
	{
		// Runs every 0.05 seconds while the mission has Crosswind data and the flag stays set;
		// AiplaneStateChanged clears the flag when the airplane is neither Flying nor Landing.
		while (this._crosswind && this._airplane != null && this._missionController != null && this._missionController.Crosswind != null)
		{
			Transform direction = this._missionController.Crosswind.Direction;
			float distance = Vector3.Distance(direction.position, this._airplane.transform.position);
			// The push only applies within 3000 units of the crosswind's Direction transform.
			if (distance < 3000f)
			{
				float influence = this._missionController.Crosswind.Intensity * 2500f;
				// The wind blows along the negative right axis of the Direction transform.
				Vector3 dir = -direction.right;
				float maxSpeed = 20f;
				float currentSpeed = Vector3.Dot(this._airplane.rigidbody.velocity, dir);
				// Scales the push down as the airplane's speed along the wind nears 20: at 19.5
				// the factor is 0.5, at 20 or more it is 0, at 19 or less it is 1; with Intensity
				// 0.4 and a speed of 19.5 the impulse is 1000 times 0.5, so 500.
				influence *= Mathf.Clamp01(maxSpeed - currentSpeed);
				this._airplane.rigidbody.AddForce(dir * influence, ForceMode.Impulse);
			}
			yield return new WaitForSeconds(0.05f);
		}
		yield break;
	}

	private void SetupTurbulence()
	{
		if (this._missionController != null && this._airplane != null && this._missionController.Turbulence != null)
		{
			this._turbulence = true;
			this._restoringModelPosition = false;
			base.StartCoroutine(this.Turbulence());
		}
		else
		{
			this._turbulence = false;
		}
	}

	/// <summary>
	/// Shakes only the visual Model transform, not the rigidbody, so flight physics is untouched.
	/// </summary>
	private IEnumerator Turbulence()
	{
		while (this._turbulence && this._airplane != null && this._missionController != null && this._missionController.Turbulence != null)
		{
			float turb = this.TurbulenceFactorForAltitude(this._airplane.GetRelativeAltitude());
			// Below a factor of 0.1 (below roughly 750 units of relative altitude, per
			// TurbulenceFactorForAltitude) the model is eased back to centre instead of shaken.
			if (turb < 0.1f)
			{
				if (!this._restoringModelPosition)
				{
					this._restoringModelPosition = true;
					base.StartCoroutine(this.RestorePlaneModelPosition());
				}
			}
			else
			{
				this._restoringModelPosition = false;
				// With a factor of 0.6 and Intensity 1.5 each tick offsets the model by up to 0.3
				// units in X and Y.
				float intensity = turb * this._missionController.Turbulence.Intensity / 3f;
				Vector2 pos = UnityEngine.Random.insideUnitCircle * intensity;
				// Offsets are added to localPosition, so the model drifts in a random walk until a
				// restore brings it back to zero.
				this._airplane.Model.transform.localPosition += new Vector3(pos.x, pos.y, 0f);
			}
			yield return new WaitForSeconds(0.05f);
		}
		// Recentres the model once the shaking stops, for example when Pause or a state change
		// clears _turbulence.
		base.StartCoroutine(this.RestorePlaneModelPosition());
		yield break;
	}

	/// <summary>
	/// Eases the model from the position it has when the coroutine starts to the origin in 60 steps
	/// of one sixtieth of a second; step i uses (i + 1) / 60, so the last step lands exactly on
	/// zero. Each step overwrites localPosition, so any shaking added meanwhile is replaced.
	/// </summary>
	private IEnumerator RestorePlaneModelPosition()
	{
		Vector3 initialPosition = this._airplane.Model.transform.localPosition;
		Vector3 finalPosition = new Vector3(0f, 0f, 0f);
		int steps = 60;
		for (int i = 0; i < steps; i++)
		{
			float progresso = Mathf.Clamp01((float)(i + 1) / (float)steps);
			this._airplane.Model.transform.localPosition = Vector3.Lerp(initialPosition, finalPosition, progresso);
			yield return new WaitForSeconds(0.016666668f);
		}
		yield break;
	}

	/// <summary>
	/// Quadratic in altitude clamped to 0..1: 0 below about 592, 0.265 at 1000, 0.635 at 1500, and
	/// 1 from about 1960 upwards.
	/// </summary>
	private float TurbulenceFactorForAltitude(float altitude)
	{
		float val = 1E-07f * Mathf.Pow(altitude, 2f) + 0.00049f * altitude - 0.325f;
		return Mathf.Clamp01(val);
	}

	/// <summary>
	/// Runs before Start and before App.LevelLoaded fires, so every subscription and lookup the
	/// overview coroutines rely on is in place when LevelLoaded starts them.
	/// </summary>
	private void Awake()
	{
		AudioListener.volume = 1f;
		GameTime.Resume();
		// Baseline for CheckEnoughtCoins, so it only alerts on currency earned in this level.
		this._startSoftCurrency = App.User.SoftCurrency;
		this._pauseScreen.EventCalibrate += this.Calibrate;
		this._pauseScreen.EventExitMission += this.ExitMission;
		this._pauseScreen.EventRestartMission += this.RestartMission;
		this._pauseScreen.EventTogglePause += this.ToglePauseGame;
		this._pauseScreen.EventSetControlArcade += this.SetControlArcade;
		this._pauseScreen.EventSetControlSimulation += this.SetControlSimulation;
		this._hudScreen.EventThrottleChanged += this.ThrottleChanged;
		this._hudScreen.EventToggleEngines += this.ToggleEngines;
		this._hudScreen.EventToggleBrakes += this.ToggleBrakes;
		this._hudScreen.EventToggleLandingGear += this.ToggleLandingGear;
		this._hudScreen.EventRudderChanged += this.RudderChanged;
		this._hudScreen.EventTogglePause += this.ToglePauseGame;
		this._hudScreen.EventDropPressed += this.DropPressed;
		this._hudScreen.EventToggleTimeScale += this.ToggleTimeScale;
		this._hudScreen.EventPowerUpButtonPressed += this.TogglePowerUp;
		this._missionCompleteScreen.EventContinue += this.MissionContinue;
		this._missionFailScreen.EventContinue += this.ExitMission;
		this._missionFailScreen.EventRestartMission += this.RestartMission;
		this._missionFailScreen.EventRetryMission += this.RetryMission;
		this._checkpointController.OnEnterCheckpoint += this.OnEnterCheckpoint;
		// Exactly one of these two controllers is expected; if both are found, only the mission
		// controller's events are subscribed below.
		this._missionController = UnityEngine.Object.FindObjectOfType<MissionController>();
		this._freeFlightController = UnityEngine.Object.FindObjectOfType<FreeFlightController>();
		this._airplaneSpawner = UnityEngine.Object.FindObjectOfType<AirplaneSpawner>();
		this._mapBounds = UnityEngine.Object.FindObjectOfType<MapBounds>();
		this._movingObjects = UnityEngine.Object.FindObjectsOfType<FollowTrackAI>();
		this._balloonManager = UnityEngine.Object.FindObjectOfType<BalloonManager>();
		this._airCurrents = UnityEngine.Object.FindObjectOfType<PushUpAirCurrents>();
		this._rain = UnityEngine.Object.FindObjectOfType<Rain>();
		this._tutorial1EndTrigger = new TriggerHelper();
		this._tutorial1EndTrigger.ResultEvent = this.OnTutorial1Trigger;
		this._tutorial2StartTrigger = new TriggerHelper();
		this._tutorial2StartTrigger.ResultEvent = this.OnTutorial2Trigger;
		this._tutorial3StartTrigger = new TriggerHelper();
		this._tutorial3StartTrigger.ResultEvent = this.OnTutorial3Trigger;
		this._tutorial4StartTrigger = new TriggerHelper();
		this._tutorial4StartTrigger.ResultEvent = this.OnTutorial4Trigger;
		this._tutorial5StartTrigger = new TriggerHelper();
		this._tutorial5StartTrigger.ResultEvent = this.OnTutorial5Trigger;
		this._tutorial6StartTrigger = new TriggerHelper();
		this._tutorial6StartTrigger.ResultEvent = this.OnTutorial6Trigger;
		this._tutorial7StartTrigger = new TriggerHelper();
		this._tutorial7StartTrigger.ResultEvent = this.OnTutorial7Trigger;
		this._tutorial8StartTrigger = new TriggerHelper();
		this._tutorial8StartTrigger.ResultEvent = this.OnTutorial8Trigger;
		this._tutorial9StartTrigger = new TriggerHelper();
		this._tutorial9StartTrigger.ResultEvent = this.OnTutorial9Trigger;
		this._tutorial10StartTrigger = new TriggerHelper();
		this._tutorial10StartTrigger.ResultEvent = this.OnTutorial10Trigger;
		this._achievementTrigger = new TriggerHelper();
		this._achievementTrigger.ResultEvent = this.OnAchievementTrigger;
		// A scene without MapBounds gets no out-of-bounds events, so the countdown in Update never
		// starts.
		if (this._mapBounds != null)
		{
			this._mapBounds.EventOutOfBounds += this.OutOfBounds;
			this._mapBounds.EventBackToBounds += this.BackToBounds;
		}
		this._radio.DisplayMessageEvent += this.OnRadioMessage;
		// Scenery streaming is enabled only when a SpacePartition with SubdivisionData exists;
		// otherwise _navigator stays null and Update skips ProcessOut and ProcessIn.
		SpacePartition spacePartition = UnityEngine.Object.FindObjectOfType<SpacePartition>();
		if (spacePartition != null)
		{
			this._subdivisionData = spacePartition.SubdivisionData;
			if (this._subdivisionData != null)
			{
				this._navigator = new SpaceSubdivisionNavigator(this._subdivisionData);
				this._navigator.EventRegionsChanged += this.OnRegionsChanged;
				this._surroundingRegions = new List<SpaceSubdivisionData.SubdivisionRegion>();
				this._lastSurroundingRegions = new List<SpaceSubdivisionData.SubdivisionRegion>();
				this._regionsDiffIn = new List<SpaceSubdivisionData.SubdivisionRegion>();
				this._regionsDiffOut = new List<SpaceSubdivisionData.SubdivisionRegion>();
			}
		}
		// A snapshot of the radar-visible objects present at Awake; the free-flight handlers
		// enable and disable exactly these.
		this._visibleOnRadar = new List<VisibleOnRadar>(UnityEngine.Object.FindObjectsOfType<VisibleOnRadar>());
		if (this._missionController != null)
		{
			this._missionController.EventMissionCompleted += this.MissionCompleted;
			this._missionController.EventObjectiveCompleted += this.ObjectiveCompleted;
			this._missionController.EventObjectiveStarted += this.ObjectiveStarted;
			this._missionController.EventObjectiveTimeOut += this.ObjectiveTimeOut;
			this._missionController.EventMissionTimeOut += this.MissionTimeOut;
			this._missionController.EventStarCollected += this.StarCollected;
			// Race placement and wing-walker events are only subscribed for those mission types.
			if (this._missionController.IsRace)
			{
				this._missionController.EventObjectiveFailRace += this.MissionFail;
				this._missionController.EventChangedRacePosition += this.ChangedRacePosition;
			}
			if (this._missionController.IsWingWalking)
			{
				this._missionController.EventObjectiveFailWing += this.MissionFailWing;
			}
			this._hudScreen.Setup(this._missionController.Objectives, this._visibleOnRadar, this._missionController.RadarViewScale);
			this._hudScreen.SetTargetFocusState(false);
		}
		else if (this._freeFlightController != null)
		{
			this._freeFlightController.EventObjectiveCompleted += this.FreeflightObjectiveCompleted;
			this._freeFlightController.EventObjectiveStarted += this.FreeflightObjectiveStarted;
			this._freeFlightController.EventObjectiveTimeOut += this.FreeflightObjectiveTimeOut;
			this._freeFlightController.EventObjectiveProgress += this.FreeflightObjectiveProgress;
			this._freeFlightController.EventObjectiveProgressPrepare += this.FreeflightObjectiveProgressPrepare;
			this._freeFlightController.EventSpotsLoaded += this.MissionSpotsLoaded;
			this._freeFlightMissionScreen.EventMissionSelected += this.StartFreeFlightMission;
			// Gliders get a fly-again button that resets the free-flight glider through
			// ResetGliderFreeFlight.
			if (App.User.SelectedAirplane.IsGlider)
			{
				this._hudScreen.EventGliderFlyAgainPressed += this.ResetGliderFreeFlight;
			}
			// Free flight has no fixed objective list, so the HUD gets null objectives and a radar
			// scale of 1.
			this._hudScreen.Setup(null, this._visibleOnRadar, 1);
			this._hudScreen.SetTargetFocusState(false);
		}
		if (this._balloonManager != null)
		{
			this._balloonManager.EventBalloonAquired += this.BalloonCollected;
		}
		this._currentLevelNumber = 10 * App.User.Regions.Selected.Number + App.User.Regions.SelectedLevel.Number;
		App.LevelLoaded += this.LevelLoaded;
		if (Camera.main != null)
		{
			// Switches the main camera to spherical per-layer culling with distances from the
			// quality settings, so terrain detail layers vanish at a fixed range from the camera.
			Camera.main.layerCullSpherical = true;
			Camera.main.layerCullDistances = App.Quality.TerrainDetailLayerDistances;
		}
	}

	private void LevelLoaded(string name, int number)
	{
		// Tips are on for level numbers 0, 1, 2, 3 and 11 and for any free-flight session.
		TipSystemManager.Enabled = (this._currentLevelNumber == 0 || this._currentLevelNumber == 1 || this._currentLevelNumber == 2 || this._currentLevelNumber == 3 || this._currentLevelNumber == 11 || this._freeFlightController != null);
		if (App.SavedObjectives != null)
		{
			// Set before the overview coroutines start, because FreeFlightOverview reads it before
			// its first yield.
			this._returningFromSave = true;
		}
		if (this._missionController != null)
		{
			base.StartCoroutine(this.MissionOverview());
		}
		if (this._freeFlightController != null)
		{
			base.StartCoroutine(this.FreeFlightOverview());
			Analytics.StartFreeFlight(0f, App.User.TotalLoons);
		}
		if (this._balloonManager != null)
		{
			// Balloons are scattered on every load when a BalloonManager is present.
			this._balloonManager.PlaceLoonsRandom();
		}
		// Air currents are placed randomly only for gliders; with any other airplane they are all
		// deactivated.
		if (this._airCurrents != null && App.User.SelectedAirplane.IsGlider)
		{
			this._freeFlightMissionScreen.ShowWindow(true);
			this._airCurrents.PlaceCurrentsRandom();
		}
		else if (this._airCurrents != null)
		{
			this._airCurrents.DeactivateAllCurrents();
		}
		if (this._returningFromSave)
		{
			// The mission spot is looked up from the _from of the first saved objective, and that
			// spot rebuilds the objective list from the whole saved set.
			List<FreeFlightObjective> list = this._freeFlightController.GetMissionSpot(App.SavedObjectives[0]._from).RestoreObjectives(App.SavedObjectives, this._freeFlightController);
			if (list.Count > 0)
			{
				this._freeFlightMissionScreen.ShowWindow(true);
				this._freeFlightMissionScreen.SetUpList(list);
			}
			// Cleared so a later level load does not restore the same objectives again.
			App.SavedObjectives = null;
		}
	}

	/// <summary>
	/// Unsubscribes from the screens, the HUD, the mission controller and App.LevelLoaded;
	/// Time.timeScale is reset so a doubled game speed from ToggleTimeScale does not carry into the
	/// next scene.
	/// </summary>
	private void OnDisable()
	{
		this._pauseScreen.EventCalibrate -= this.Calibrate;
		this._pauseScreen.EventExitMission -= this.ExitMission;
		this._pauseScreen.EventTogglePause -= this.ToglePauseGame;
		this._pauseScreen.EventSetControlArcade -= this.SetControlArcade;
		this._pauseScreen.EventSetControlSimulation -= this.SetControlSimulation;
		this._hudScreen.EventThrottleChanged -= this.ThrottleChanged;
		this._hudScreen.EventToggleEngines -= this.ToggleEngines;
		this._hudScreen.EventToggleBrakes -= this.ToggleBrakes;
		this._hudScreen.EventToggleLandingGear -= this.ToggleLandingGear;
		this._hudScreen.EventRudderChanged -= this.RudderChanged;
		this._hudScreen.EventTogglePause -= this.ToglePauseGame;
		this._hudScreen.EventToggleTimeScale -= this.ToggleTimeScale;
		this._hudScreen.EventPowerUpButtonPressed -= this.TogglePowerUp;
		Time.timeScale = 1f;
		this._missionCompleteScreen.EventContinue -= this.MissionContinue;
		this._missionFailScreen.EventContinue -= this.ExitMission;
		this._missionFailScreen.EventRestartMission -= this.RestartMission;
		this._missionFailScreen.EventRetryMission -= this.RetryMission;
		if (this._missionController != null)
		{
			this._missionController.EventMissionCompleted -= this.MissionCompleted;
			this._missionController.EventObjectiveCompleted -= this.ObjectiveCompleted;
			this._missionController.EventObjectiveStarted -= this.ObjectiveStarted;
			this._missionController.EventObjectiveTimeOut -= this.ObjectiveTimeOut;
			this._missionController.EventMissionTimeOut -= this.MissionTimeOut;
		}
		App.LevelLoaded -= this.LevelLoaded;
	}

	/// <summary>
	/// Called by MissionOverview after the fade to black; the controller's StartMission runs first
	/// so IsTimedMission and RemaningTime are set before the HUD reads them.
	/// </summary>
	private void StartMission()
	{
		this._landing = false;
		this._missionController.StartMission();
		this._hudScreen.SetTargetTimeVisible(this._missionController.IsTimedMission);
		if (this._missionController.IsTimedMission)
		{
			this._hudScreen.SetTargetTime(this._missionController.RemaningTime);
		}
		if (this._missionController.IsWingWalking)
		{
			this._hudScreen.SetWingAngleState(true, this._missionController.MaxWingAngle);
		}
		if (App.User.SelectedAirplane.IsGlider)
		{
			// Glider air-current triggers light the HUD wind indicator, and a glider has no
			// throttle control.
			foreach (PushUpAirTrigger pushUpAirTrigger in UnityEngine.Object.FindObjectsOfType<PushUpAirTrigger>())
			{
				pushUpAirTrigger.EventEnterAirCurrent += this.EnterAirCurrent;
				pushUpAirTrigger.EventExitAirCurrent += this.ExitAirCurrent;
			}
			this._hudScreen.SetThrottleState(false);
		}
		this._hudScreen.SetLandingGearButtonActive(!App.User.SelectedAirplane.FixedLandingGear);
		this._hudScreen.SetMaxRelativeAltitude(this._missionController.MaxAllowedAltitude);
		this.UpdateRadar();
		this._hudScreen.SetupPowerup(App.User.SelectedAirplane.PowerupData);
		// On the first level, until the HoldDevice tip is done, the tutorial shows the HUD a few
		// seconds later; otherwise the HUD appears at once and races start their countdown.
		if (this._currentLevelNumber == 0 && !TipSystemManager.IsTipDone("HoldDevice"))
		{
			this.StartTakeOffTutorial();
		}
		else
		{
			this.ShowHud();
			if (this._missionController.IsRace)
			{
				this._hudScreen.StartRaceCountdown(3u, 0u);
			}
		}
		// Weather and altitude coroutines start last, once the airplane exists; each setup checks
		// the mission's own data and does nothing if it has none.
		this.SetupTurbulence();
		this.SetupCrosswind();
		this.SetupAltitudeCheck();
	}

	/// <summary>
	/// StartAccelerateTutorial is reached through Invoke by name after 3 seconds, so renaming that
	/// method breaks the tutorial.
	/// </summary>
	private void StartTakeOffTutorial()
	{
		TipSystemManager.ShowTip("HoldDevice", 0f);
		TipSystemManager.Hide("HoldDevice", 3f);
		base.Invoke("StartAccelerateTutorial", 3f);
	}

	private void StartAccelerateTutorial()
	{
		if (!TipSystemManager.IsTipDone("Accelerate") && this._currentLevelNumber == 0)
		{
			TipSystemManager.ShowTip("Accelerate", 1f);
		}
		this.ShowHud();
	}

	/// <summary>
	/// Free-flight counterpart of StartMission, called by FreeFlightOverview after the fade; it
	/// hides every mission-only HUD element and queues the opening radio messages in order.
	/// </summary>
	private void StartFreeFlight()
	{
		this._landing = false;
		this._hudScreen.SetTargetTimeVisible(false);
		this._hudScreen.SetTargetDistanceVisible(false);
		this._hudScreen.SetTargetFocusState(false);
		this._hudScreen.SetMissionProgressVisible(false);
		this._hudScreen.SetLandingGearButtonActive(!App.User.SelectedAirplane.FixedLandingGear);
		RadioMsg radioMsg = ScriptableObject.CreateInstance<RadioMsg>();
		radioMsg.Init("FreeFlightRadioMessage1_1", 10f, false, false, false, false);
		this._radio.EnqueueMsg(radioMsg);
		RadioMsg radioMsg2 = ScriptableObject.CreateInstance<RadioMsg>();
		radioMsg2.Init("FreeFlightRadioMessage1_2", 10f, false, false, false, false);
		this._radio.EnqueueMsg(radioMsg2);
		RadioMsg radioMsg3 = ScriptableObject.CreateInstance<RadioMsg>();
		// The third message differs for gliders and is queued with a 60 second duration and a
		// different flag pattern from the first two.
		string message = "FreeFlightRadioMessage1_3";
		if (App.User.SelectedAirplane.IsGlider)
		{
			message = "FreeFlightRadioMessage1_4";
		}
		radioMsg3.Init(message, 60f, false, true, false, false);
		this._radio.EnqueueMsg(radioMsg3);
		this.UpdateRadar();
		this.ShowHud();
		if (App.User.SelectedAirplane.IsGlider)
		{
			foreach (PushUpAirTrigger pushUpAirTrigger in UnityEngine.Object.FindObjectsOfType<PushUpAirTrigger>())
			{
				pushUpAirTrigger.EventEnterAirCurrent += this.EnterAirCurrent;
				pushUpAirTrigger.EventExitAirCurrent += this.ExitAirCurrent;
			}
			this._hudScreen.SetThrottleState(false);
		}
		// Picks the tip key "FreeFlight" or "FreeFlightGlider" depending on the airplane.
		string tip = "FreeFlight";
		if (App.User.SelectedAirplane.IsGlider)
		{
			tip += "Glider";
		}
		TipSystemManager.ShowTip(tip, 0f);
		TipSystemManager.Hide(tip, 5f);
		TipSystemManager.ShowTip("FreeFlightLeaveTip", 30f);
		TipSystemManager.Hide("FreeFlightLeaveTip", 35f);
		this._hudScreen.SetupPowerup(App.User.SelectedAirplane.PowerupData);
	}

	/// <summary>
	/// If the selected airplane's content is not ready, it is requested and the player is sent back
	/// to mode selection; the method then returns without setting _airplane.
	/// </summary>
	private void SpawnAirplane(Transform spawnPoint)
	{
		if (!App.User.SelectedAirplane.IsReady)
		{
			App.User.SelectedAirplane.Request();
			Debug.LogWarning("[Bundles] Selected plane is not ready. Returning to Region selection.");
			App.GotoModeSelect(App.User.Regions.Selected);
			return;
		}
		this._airplane = this._airplaneSpawner.SpawnAirplane(App.User.SelectedAirplane, spawnPoint);
		this._airplane.EventStateChanged += this.AiplaneStateChanged;
		this._airplane.EventEnterDropZone += this.AiplaneEnterDropZone;
		this._airplane.EventExitDropZone += this.AiplaneExitDropZone;
		this._airplane.EventObjectDropped += this.AiplaneObjectDropped;
		this._airplane.StartEngines();
		// The stored control preference picks the controller type, and each SetControl method
		// replaces _airPlaneController.
		if (App.User.ControlTypeArcade)
		{
			this.SetControlArcade();
		}
		else
		{
			this.SetControlSimulation();
		}
		// On the first level, until the Accelerate tip is done, every control surface is locked;
		// OnTutorial2Trigger unlocks the elevator and OnTutorial3Trigger the rest.
		if (!TipSystemManager.IsTipDone("Accelerate") && this._currentLevelNumber == 0)
		{
			this._airplane.SteerEnabled = false;
			this._airplane.AileronEnabled = false;
			this._airplane.RudderEnabled = false;
			this._airplane.ElevatorEnabled = false;
		}
	}

	/// <summary>
	/// Runs when the navigator raises EventRegionsChanged and rebuilds the in and out queues from
	/// the latest surroundings.
	/// </summary>
	private void OnRegionsChanged()
	{
		this.UpdateDiff();
	}

	/// <summary>
	/// Destroys scenery instances of regions in _regionsDiffOut, resuming from the saved cursor and
	/// stopping once _InOutAmountPerFrame instances have been returned to the pool.
	/// </summary>
	private void ProcessOut()
	{
		int processed = 0;
		while (this._currentOutRegionIndex < this._regionsDiffOut.Count)
		{
			SpaceSubdivisionData.SubdivisionRegion subdivisionRegion = this._regionsDiffOut[this._currentOutRegionIndex];
			// With a budget of 10, a region of 25 live elements and the cursor at 0, the end is
			// 10; after 10 destroys the method breaks, and the next call continues from 10 to 20,
			// then 25.
			int elementEnd = Mathf.Clamp(this._currentOutElementIndex + this._InOutAmountPerFrame - processed, 0, subdivisionRegion.Elements.Count);
			while (this._currentOutElementIndex < elementEnd)
			{
				SpaceSubdivisionData.SubdivisionElement subdivisionElement = subdivisionRegion.Elements[this._currentOutElementIndex];
				if (subdivisionElement.Instance == null)
				{
					// An element with no instance needs no work, so the window grows by one and
					// the budget still covers 10 real destroys.
					elementEnd = Mathf.Clamp(elementEnd + 1, 0, subdivisionRegion.Elements.Count);
				}
				else
				{
					SceneGameObjectPool.Pool.Destroy(subdivisionElement.Instance, 0f);
					subdivisionElement.Instance = null;
					processed++;
				}
				this._currentOutElementIndex++;
			}
			// Moving to the next region resets the element cursor; an empty region has an end of 0
			// and is skipped straight away.
			if (this._currentOutElementIndex == subdivisionRegion.Elements.Count)
			{
				this._currentOutElementIndex = 0;
				this._currentOutRegionIndex++;
			}
			// Only an exactly used budget stops early; if a region finishes with budget left, the
			// next region gets what remains, for example 10 minus 4 gives 6.
			if (processed == this._InOutAmountPerFrame)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Mirror of ProcessOut that instantiates scenery elements of regions in _regionsDiffIn through
	/// the scene pool, at the stored position and rotation.
	/// </summary>
	private void ProcessIn()
	{
		int processed = 0;
		while (this._currentInRegionIndex < this._regionsDiffIn.Count)
		{
			SpaceSubdivisionData.SubdivisionRegion subdivisionRegion = this._regionsDiffIn[this._currentInRegionIndex];
			int elementEnd = Mathf.Clamp(this._currentInElementIndex + this._InOutAmountPerFrame - processed, 0, subdivisionRegion.Elements.Count);
			while (this._currentInElementIndex < elementEnd)
			{
				SpaceSubdivisionData.SubdivisionElement subdivisionElement = subdivisionRegion.Elements[this._currentInElementIndex];
				if (subdivisionElement.Instance != null)
				{
					// Elements that already have an instance, such as those of regions that stayed
					// in range, are skipped without using the budget.
					elementEnd = Mathf.Clamp(elementEnd + 1, 0, subdivisionRegion.Elements.Count);
				}
				else
				{
					subdivisionElement.Instance = (SceneGameObjectPool.Pool.Instantiate(subdivisionElement.Object, subdivisionElement.Position, subdivisionElement.Rotation) as GameObject);
					processed++;
				}
				this._currentInElementIndex++;
			}
			if (this._currentInElementIndex == subdivisionRegion.Elements.Count)
			{
				this._currentInElementIndex = 0;
				this._currentInRegionIndex++;
			}
			if (processed == this._InOutAmountPerFrame)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Rebuilds both work queues from the navigator's latest surroundings and the previous
	/// snapshot.
	/// </summary>
	private void UpdateDiff()
	{
		// A half-finished out queue is kept and its cursor preserved, so regions added below are
		// appended behind the unfinished ones.
		if (this._currentOutRegionIndex == this._regionsDiffOut.Count)
		{
			this._regionsDiffOut.Clear();
			this._currentOutElementIndex = 0;
			this._currentOutRegionIndex = 0;
		}
		// The in queue always restarts from scratch with every surrounding region, not only new
		// ones; ProcessIn skips the elements that are already live.
		this._regionsDiffIn.Clear();
		this._currentInElementIndex = 0;
		this._currentInRegionIndex = 0;
		if (this._surroundingRegions != null)
		{
			foreach (SpaceSubdivisionData.SubdivisionRegion region in this._surroundingRegions)
			{
				this._regionsDiffIn.Add(region);
			}
		}
		if (this._lastSurroundingRegions != null)
		{
			foreach (SpaceSubdivisionData.SubdivisionRegion lastRegion in this._lastSurroundingRegions)
			{
				// Regions in the previous snapshot but not in the current surroundings are queued
				// for removal, as are all of them when the current list is null.
				if (this._surroundingRegions == null || !this._surroundingRegions.Contains(lastRegion))
				{
					this._regionsDiffOut.Add(lastRegion);
				}
			}
		}
		// The snapshot for the next diff is taken last, after both queues are built from the
		// previous one.
		this._lastSurroundingRegions.Clear();
		if (this._surroundingRegions != null)
		{
			this._lastSurroundingRegions.AddRange(this._surroundingRegions);
		}
	}

	/// <summary>
	/// Places the camera at the free-flight overview point, spawns the airplane at a random mission
	/// spot (or the saved spot), waits, fades to black, starts free flight on the airplane camera
	/// and fades back in.
	/// </summary>
	private IEnumerator FreeFlightOverview()
	{
		Camera.main.transform.position = this._freeFlightController.OverviewCameraPosition.position;
		Camera.main.transform.rotation = this._freeFlightController.OverviewCameraPosition.rotation;
		MissionSpot spot;
		if (!this._returningFromSave)
		{
			this._homeScreen.Show();
			this._homeScreen.SetLocationDescription((App.User.Regions.SelectedLevel as MissionData).Location);
			spot = this._freeFlightController.RandomMissionSpot;
		}
		else
		{
			spot = this._freeFlightController.GetMissionSpot(App.SavedObjectives[0]._from);
		}
		this.SpawnAirplane(spot.AirplaneSpawnPoint);
		// An amphibious airplane starting on a water spot has its landing gear toggled through the
		// HUD before the flight starts.
		if (spot.SpotType == MissionSpot.SpotPlaceType.Water && App.User.SelectedAirplane.IsAmphibius)
		{
			this._hudScreen.ToggleLandingGear();
		}
		if (App.User.SelectedAirplane.IsWater)
		{
			this._hudScreen.SetBreaksGroupState(false);
		}
		// Gliders start from the stored AirplaneStart snapshot, with full throttle and, when the
		// gear can retract, the gear toggled through the HUD.
		if (App.User.SelectedAirplane.IsGlider)
		{
			this._airplane.RestoreSnapshot(this._freeFlightController.AirplaneStart.AirplaneSnapshot);
			this.ThrottleChanged(1f);
			this._hudScreen.SetThrottle(1f);
			if (!App.User.SelectedAirplane.FixedLandingGear)
			{
				this._hudScreen.ToggleLandingGear();
			}
		}
		this._mapBounds.SetTarget(this._airplane.transform);
		this._freeFlightController.Init(this._airplane);
		this._checkpointController.Init(this._airplane);
		// The starting spot's mission is cleared, so the spot the player starts at offers nothing
		// until it is set up again.
		spot.ClearMission();
		// A return from save skips the 2.5 second overview and the fade to black, so play resumes
		// almost at once.
		if (!this._returningFromSave)
		{
			yield return new WaitForSeconds(2.5f);
			yield return AppBase<App>.ScreenOverlay.FadeToBlack();
		}
		this._homeScreen.Hide();
		this.StartFreeFlight();
		this._airplane.Aircraft.ChangeCamera();
		this._airplane.Aircraft.AircraftCamera.Reset();
		if (this._rain != null)
		{
			this._rain.InitAirplaneRain(this._airplane);
		}
		yield return AppBase<App>.ScreenOverlay.FadeFromBlack();
		yield break;
	}

	/// <summary>
	/// Shows the home screen over the mission overview camera, spawns and initialises the airplane,
	/// waits 2.5 seconds, fades to black, starts the mission on the airplane camera and fades back
	/// in.
	/// </summary>
	private IEnumerator MissionOverview()
	{
		Camera.main.transform.position = this._missionController.OverviewCameraPosition.position;
		Camera.main.transform.rotation = this._missionController.OverviewCameraPosition.rotation;
		this._homeScreen.Show();
		this._homeScreen.SetLocationDescription((App.User.Regions.SelectedLevel as MissionData).Location);
		this.SpawnAirplane(this._missionController.AirplaneSpawnPoint);
		this._missionController.Init(this._airplane);
		if (App.User.SelectedAirplane.IsWater)
		{
			this._hudScreen.SetBreaksGroupState(false);
		}
		// Missions with an AirplaneStart begin from its snapshot, with full throttle and, for
		// retractable gear, the gear toggled through the HUD.
		if (this._missionController.AirplaneStart != null)
		{
			this._airplane.RestoreSnapshot(this._missionController.AirplaneStart.AirplaneSnapshot);
			this.ThrottleChanged(1f);
			this._hudScreen.SetThrottle(1f);
			if (!App.User.SelectedAirplane.FixedLandingGear)
			{
				this._hudScreen.ToggleLandingGear();
			}
		}
		this._mapBounds.SetTarget(this._airplane.transform);
		this._checkpointController.Init(this._airplane);
		if (this._missionController != null && this._airplane != null && this._missionController.LoudWindSound)
		{
			this._strongWindAudio.Play();
		}
		yield return new WaitForSeconds(2.5f);
		yield return AppBase<App>.ScreenOverlay.FadeToBlack();
		this._homeScreen.Hide();
		this.StartMission();
		this._airplane.Aircraft.ChangeCamera();
		this._airplane.Aircraft.AircraftCamera.Reset();
		if (this._rain != null)
		{
			this._rain.InitAirplaneRain(this._airplane);
		}
		yield return AppBase<App>.ScreenOverlay.FadeFromBlack();
		yield break;
	}

	/// <summary>
	/// Without an end-cutscene camera the game pauses and the result screen shows at once;
	/// otherwise the airplane is moved between the cutscene positions over 2.5 seconds under a
	/// fixed camera, and the pause and result screen follow after that same delay.
	/// </summary>
	private IEnumerator EndMissionCutscene(bool star1, bool star2, bool star3, int reward, int videoReward, int previousXP, int xpReward)
	{
		if (this._missionController.EndCutseneCameraPosition == null)
		{
			this.PauseLogic();
			this._missionCompleteScreen.Show(star1, star2, star3, reward, videoReward, previousXP, xpReward);
		}
		else
		{
			this._airplane.StartCutseneState(this._missionController.EndCutseneStartPosition, this._missionController.EndCutseneEndPosition, 2.5f);
			this._airplane.Aircraft.DisableAllCameras();
			Camera.main.transform.position = this._missionController.EndCutseneCameraPosition.position;
			Camera.main.transform.rotation = this._missionController.EndCutseneCameraPosition.rotation;
			this._hudScreen.Hide();
			if (this._rain != null)
			{
				this._rain.InitCameraRain();
			}
			yield return new WaitForSeconds(2.5f);
			// PauseLogic runs only after the wait, so the cutscene plays while game time still
			// runs.
			this.PauseLogic();
			this._missionCompleteScreen.Show(star1, star2, star3, reward, videoReward, previousXP, xpReward);
		}
		yield break;
	}

	/// <summary>
	/// Each control setter replaces _airPlaneController through the spawner; only the keyboard
	/// scheme shows the HUD rudder.
	/// </summary>
	private void SetControlArcade()
	{
		this._airPlaneController = this._airplaneSpawner.SetControlType<ArcadeAirplaneController>(this._airplane);
		this._hudScreen.ShowRudder(false);
	}

	private void SetControlSimulation()
	{
		this._airPlaneController = this._airplaneSpawner.SetControlType<SimulationAirplaneController>(this._airplane);
		this._hudScreen.ShowRudder(false);
	}

	private void SetControlKeyboard()
	{
		this._airPlaneController = this._airplaneSpawner.SetControlType<KeyboardAirplaneController>(this._airplane);
		this._hudScreen.ShowRudder(true);
	}

	/// <summary>
	/// Adding throttle while landed with brakes on flips the brake button through the HUD.
	/// </summary>
	private void ThrottleChanged(float value)
	{
		this._airPlaneController.SetThrottle(value);
		if (this._airplane.GetCurrentState() == Airplane.State.Landed && this._airplane.BrakesEnabled)
		{
			this._hudScreen.ToggleBrakes();
		}
		// Tutorial 1 ends once throttle passes 0.8; tutorial 7, which hides the SlowDown tip,
		// needs tutorial 5 to have fired and throttle below 0.2.
		this._tutorial1EndTrigger.CheckCondition(value > 0.8f);
		this._tutorial7StartTrigger.CheckCondition(this._tutorial5StartTrigger.Activated && value < 0.2f);
	}

	private void RudderChanged(float value)
	{
		this._airPlaneController.SetRudder(value);
	}

	private void ToggleEngines(bool enabled)
	{
		if (enabled)
		{
			this._airPlaneController.StartEngines();
		}
		else
		{
			this._airPlaneController.StopEngines();
		}
	}

	/// <summary>
	/// While the landing latch is set, the brake alert shows when brakes are released and hides
	/// when they are applied.
	/// </summary>
	private void ToggleBrakes(bool enabled)
	{
		if (enabled)
		{
			this._airPlaneController.ActivateWheelsBrake();
			if (this._landing)
			{
				this._hudScreen.SetBreakAlertState(false);
			}
		}
		else
		{
			this._airPlaneController.ReleaseWheelsBrake();
			if (this._landing)
			{
				this._hudScreen.SetBreakAlertState(true);
			}
		}
	}

	private void TogglePowerUp()
	{
		this._airPlaneController.TogglePowerUp();
	}

	private void ToggleLandingGear(bool enabled)
	{
		if (enabled)
		{
			this._airPlaneController.OpenLandingGear();
		}
		else
		{
			this._airPlaneController.CloseLandingGear();
		}
	}

	private void Calibrate()
	{
		this._airPlaneController.Calibrate();
	}

	/// <summary>
	/// A crashed airplane does not start the countdown; each new exit from the bounds reloads the
	/// full grace time.
	/// </summary>
	private void OutOfBounds()
	{
		if (this._airplane.GetCurrentState() != Airplane.State.Crashed)
		{
			this._outOfBoundsTimer = this._outOfBoundsTime;
			this._outOfBounds = true;
			this._warningOutOfBounds.Show();
		}
	}

	private void BackToBounds()
	{
		this._outOfBounds = false;
		this._warningOutOfBounds.Hide();
	}

	/// <summary>
	/// Turbulence stops in any state other than Flying, while crosswind keeps running through
	/// Landing.
	/// </summary>
	private void AiplaneStateChanged(Airplane aiplane, Airplane.State previous, Airplane.State current)
	{
		if (current != Airplane.State.Flying)
		{
			this._turbulence = false;
		}
		if (this._crosswind && (current != Airplane.State.Flying && current != Airplane.State.Landing))
		{
			this._crosswind = false;
		}
		if (current == Airplane.State.Crashed)
		{
			this.PauseLogic();
			this._hudScreen.Hide();
			// Game logic pauses at once, and the crash fail screen follows 2 seconds later through
			// Invoke by method name.
			base.Invoke("ShowMissionFailCrash", 2f);
		}
		else if (current == Airplane.State.LandingReduceSpeed)
		{
			this._hudScreen.SetThrottle(0f);
			this.ThrottleChanged(0f);
		}
	}

	private void AiplaneEnterDropZone()
	{
		this._hudScreen.SetDropButtonActive(true);
	}

	private void AiplaneExitDropZone()
	{
		this._hudScreen.SetDropButtonActive(false);
	}

	public void AiplaneObjectDropped(DropObject dropObject)
	{
		this._hudScreen.SetDropButtonActive(false);
	}

	/// <summary>
	/// Star 1 is granted for finishing, star 2 needs at least one collected star, and star 3 needs
	/// no retries.
	/// </summary>
	public void MissionCompleted()
	{
		if (this._missionController != null && this._airplane != null && this._missionController.LoudWindSound)
		{
			this._strongWindAudio.Stop();
		}
		this._hudScreen.Hide();
		this.BackToBounds();
		bool star1 = true;
		bool star2 = this._collectedStars > 0;
		bool star3 = this._usedRetrys == 0;
		// XP is read before ApplyXpReward so the result screen can animate from the old value.
		int xp = App.User.XP;
		int xpReward = this.ApplyXpReward();
		// Rewards are applied before CheckRegionUnlocked, because ApplyReward records the win
		// through Win and the unlock rules read completion and total stars.
		int reward = this.ApplyReward(star1, star2, star3);
		int videoReward = 0;
		if (App.User.VideoRewardAvailable)
		{
			App.User.VideoRewardAvailable = false;
			// The video bonus is a share of the mission reward: a VideoBonusPercentage of 0.5 on a
			// reward of 150 gives 75, and a negative result is clamped to 0.
			videoReward = Mathf.RoundToInt(App.Ads.VideoBonusPercentage * reward);
			videoReward = Mathf.Max(0, videoReward);
			App.User.SoftCurrency += videoReward;
		}
		this.CheckRegionUnlocked();
		App.SaveGame();
		// Both counters in PlayerPrefs grow by one on each completed mission.
		int count = PlayerPrefs.GetInt("OneTimeOfferCount", 0);
		PlayerPrefs.SetInt("OneTimeOfferCount", count + 1);
		count = PlayerPrefs.GetInt("RouletteCount", 0);
		PlayerPrefs.SetInt("RouletteCount", count + 1);
		Analytics.WinLevel(App.LastPlayedLevel.Level, App.LastPlayedLevel.Level.NumberOfStars, this._usedRetrys);
		Analytics.CurrencyVariation("MissionReward", null, reward + videoReward);
		base.StartCoroutine(this.EndMissionCutscene(star1, star2, star3, reward, videoReward, xp, xpReward));
		App.User.HasCompletedMission = true;
		AMenu.mInstance.showInterstitial(3, 1);
	}

	/// <summary>
	/// Regions with a required level unlock when that level is completed; the rest unlock once the
	/// total star count reaches StarsNeeded. The total is computed once, before the loop.
	/// </summary>
	private void CheckRegionUnlocked()
	{
		int totalStars = App.User.TotalStars();
		foreach (RegionData region in App.User.Regions)
		{
			if (region.LevelRequiredToUnlock != null)
			{
				if (!region.IsUnlocked && region.LevelRequiredToUnlock.IsCompleted)
				{
					region.Unlock();
					this._regionJustUnlocked = true;
				}
			}
			else if (totalStars >= region.StarsNeeded && !region.IsUnlocked)
			{
				region.Unlock();
				this._regionJustUnlocked = true;
			}
		}
	}

	/// <summary>
	/// Returns FixedReward plus the reward of each star earned now whose Star*IsCompleted flag is
	/// not yet set, for example 50 plus 20 and 30 gives 100. Those flags are read before Win
	/// records this result, and this method itself adds only FixedReward to SoftCurrency.
	/// </summary>
	private int ApplyReward(bool star1, bool star2, bool star3)
	{
		MissionData missionData = App.User.Regions.SelectedLevel as MissionData;
		int reward = missionData.FixedReward;
		if (star1 && !missionData.Star1IsCompleted)
		{
			reward += missionData.ApplyRewardForStar(0);
		}
		if (star2 && !missionData.Star2IsCompleted)
		{
			reward += missionData.ApplyRewardForStar(1);
		}
		if (star3 && !missionData.Star3IsCompleted)
		{
			reward += missionData.ApplyRewardForStar(2);
		}
		App.User.SoftCurrency += missionData.FixedReward;
		App.User.Regions.SelectedLevel.Win(star1, star2, star3);
		return reward;
	}

	/// <summary>
	/// Grants FixedXpReward on every completion and adds XpReward while xpAwarded is false; the sum
	/// is added to the user's XP and returned for the result screen.
	/// </summary>
	private int ApplyXpReward()
	{
		MissionData missionData = App.User.Regions.SelectedLevel as MissionData;
		int xpReward = missionData.FixedXpReward;
		if (!missionData.xpAwarded)
		{
			xpReward += missionData.XpReward;
		}
		App.User.XP += xpReward;
		return xpReward;
	}

	/// <summary>
	/// Each displayed radio message also becomes the HUD objective text and plays the radio clip.
	/// </summary>
	private void OnRadioMessage(RadioMsg msg)
	{
		this._hudScreen.SetCurrentObjectiveDescription(msg.Message, msg.RadarAlert);
		AudioSourceExtensions.PlayOneShot(this.audio, this._radioAudio);
	}

	private void ObjectiveStarted(MissionObjective started)
	{
		this._currentObjective = started;
		foreach (RadioMsg msg in started.RadioMessages)
		{
			this._radio.EnqueueMsg(msg);
		}
		// An objective without radio messages still gets one, built from its description and shown
		// for 4 seconds.
		if (started.RadioMessages.Count == 0)
		{
			RadioMsg radioMsg = ScriptableObject.CreateInstance<RadioMsg>();
			radioMsg.Init(started.Description, 4f, false, false, false, false);
			this._radio.EnqueueMsg(radioMsg);
		}
		this._hudScreen.SetTargetDistanceVisible(false);
		// Follow-target objectives show a distance readout instead of the timer.
		if (started.IsTimedObjective && !(started is FollowTargetMissionObjective))
		{
			this._hudScreen.SetTargetTimeVisible(true);
			this._hudScreen.SetTargetTime(started.RemaningTime);
		}
		if (started is FollowTargetMissionObjective)
		{
			FollowTargetMissionObjective followTargetMissionObjective = started as FollowTargetMissionObjective;
			// The tracker keeps the follow objective's distance limits and tolerances; Update asks
			// it for the state each frame through UpdateDistanceTotarget.
			this._airplaneTracker = new FollowAirplaneTracker(this._airplane.transform, followTargetMissionObjective.Target, followTargetMissionObjective.MinDistance, followTargetMissionObjective.MaxDistance, followTargetMissionObjective.ToleranceNear, followTargetMissionObjective.ToleranceFar);
			this._hudScreen.SetTargetDistanceVisible(true);
			this._hudScreen.SetTargetFocusState(true);
			this.UpdateDistanceTotarget();
		}
		this._hudScreen.SetMissionProgressVisible(started.IsProgressMission);
		if (started.IsProgressMission)
		{
			this._hudScreen.SetMissionProgress(this._currentObjective.GetProgress());
		}
	}

	/// <summary>
	/// Clears the tracking state from ObjectiveStarted and sets the engine-fail label from the
	/// completed objective's flag; the timer stays visible only for a timed mission.
	/// </summary>
	private void ObjectiveCompleted(MissionObjective completed, MissionObjective next)
	{
		this._currentObjective = null;
		this._airplaneTracker = null;
		this._hudScreen.SetTargetDistanceVisible(false);
		this._hudScreen.SetTargetFocusState(false);
		if (completed.IsEngineFail)
		{
			this._hudScreen.SetEngineFailLabelState(true);
		}
		else
		{
			this._hudScreen.SetEngineFailLabelState(false);
		}
		this._hudScreen.SetTargetTimeVisible(this._missionController.IsTimedMission);
		Analytics.ObjectiveCompleted(App.LastPlayedLevel.Level, completed.Number);
	}

	private void EnterAirCurrent()
	{
		this._hudScreen.SetGliderWindState(true);
	}

	private void ExitAirCurrent()
	{
		this._hudScreen.SetGliderWindState(false);
	}

	/// <summary>
	/// Both timeouts end in the same out-of-time fail screen; the objective variant also drops the
	/// current objective.
	/// </summary>
	private void ObjectiveTimeOut(MissionObjective objective)
	{
		this._currentObjective = null;
		this.ShowMissionFailOutOfTime();
	}

	private void MissionTimeOut()
	{
		this.ShowMissionFailOutOfTime();
	}

	/// <summary>
	/// Subscribes to landing and leaving on each spot and keeps the list for OnLandedSpotRandom.
	/// </summary>
	private void MissionSpotsLoaded(List<MissionSpot> spots)
	{
		this._spots = spots;
		foreach (MissionSpot spot in spots)
		{
			spot.LandedSpotEvent += this.OnLandedSpot;
			spot.LeaveSpotEvent += this.OnLeaveSpot;
		}
	}

	private void FreeflightObjectiveCompleted(FreeFlightObjective objective)
	{
		App.User.SoftCurrency += objective.GetReward();
		int missionXpReward = App.User.Regions.Selected.FreeFlight.MissionXpReward;
		if (missionXpReward > 0)
		{
			// LevelUp is subscribed only around this XP increase, so only a level-up caused here
			// opens the popup.
			App.User.EventLevelUP += this.LevelUp;
			App.User.XP += missionXpReward;
			App.User.EventLevelUP -= this.LevelUp;
		}
		App.SaveGame();
		this._hudScreen.ShowMissionCompleted(objective.GetReward(), missionXpReward);
		Analytics.CurrencyVariation("FreeflightMissionReward", null, objective.GetReward());
		this.CheckEnoughtCoins();
		// Every radar object is shown again, undoing the filter set when the objective started.
		foreach (VisibleOnRadar visibleOnRadar in this._visibleOnRadar)
		{
			visibleOnRadar.enabled = true;
		}
		this._hudScreen.ClearRadarObjectives();
		if (objective.IsProgressMission)
		{
			this._hudScreen.SetPassengerCounterState(false);
		}
		// The queue is cleared first so stale objective messages do not play after the completion
		// message.
		this._radio.Clear();
		RadioMsg radioMsg = ScriptableObject.CreateInstance<RadioMsg>();
		radioMsg.Init("FreeFlightRadioMessage1_5", 10f, false, false, false, false);
		this._radio.EnqueueMsg(radioMsg);
		RadioMsg radioMsg2 = ScriptableObject.CreateInstance<RadioMsg>();
		radioMsg2.Init("FreeFlightRadioMessage1_3", 30f, false, true, false, false);
		this._radio.EnqueueMsg(radioMsg2);
		Analytics.CompleteMissionFreeFlight(objective, 0f);
	}

	private void FreeflightObjectiveStarted(FreeFlightObjective objective)
	{
		foreach (VisibleOnRadar visibleOnRadar in this._visibleOnRadar)
		{
			// While an objective runs, the radar shows only the object on the objective's mission
			// spot.
			visibleOnRadar.enabled = (visibleOnRadar.gameObject == objective.MissionSpot.gameObject);
		}
		this._hudScreen.AddFreeFlightObjective(objective);
		this._radio.Clear();
		foreach (RadioMsg msg in objective.RadioMessages())
		{
			this._radio.EnqueueMsg(msg);
		}
	}

	private void FreeflightObjectiveTimeOut(FreeFlightObjective objective)
	{
		foreach (VisibleOnRadar visibleOnRadar in this._visibleOnRadar)
		{
			visibleOnRadar.enabled = true;
		}
		this._hudScreen.ClearRadarObjectives();
		if (objective.IsProgressMission)
		{
			this._hudScreen.SetPassengerCounterState(false);
		}
	}

	private void FreeflightObjectiveProgress(int partial, int total)
	{
		this._hudScreen.UpdatePassengerCounter(partial, total);
		int passengersCapacity = App.User.SelectedAirplane.PassengersCapacity;
		// Passenger flux shows the airplane's capacity while the objective is unfinished; when
		// partial equals total, only the counter is updated.
		if (partial != total)
		{
			this._hudScreen.ShowPassengerFlux(passengersCapacity, false);
		}
	}

	private void FreeflightObjectiveProgressPrepare(int partial)
	{
		this._hudScreen.ShowPassengerFlux(partial, true);
	}

	/// <summary>
	/// Needs MissionSpotsLoaded to have run with at least one spot; the integer form of
	/// Random.Range excludes its upper bound, so each index from 0 to Count minus 1 can be picked.
	/// </summary>
	public void OnLandedSpotRandom()
	{
		this.OnLandedSpot(this._spots[UnityEngine.Random.Range(0, this._spots.Count)]);
	}

	private void OnLandedSpot(MissionSpot spot)
	{
		if (App.User.SelectedAirplane.IsGlider)
		{
			this._hudScreen.GliderFlyAgainState(true);
		}
		// Landing pays out or offers objectives only when no free-flight objective is active.
		if (!this._freeFlightController.IsObjectiveActive())
		{
			// A coin spot pays the flight-time reward on landing and clears its mission before any
			// objectives are offered.
			if (spot.CurrentType == MissionSpot.MissionType.Coin)
			{
				int rewardFlightTime = this._freeFlightController.GetRewardFlightTime();
				App.User.SoftCurrency += rewardFlightTime;
				this._hudScreen.GainedCash(rewardFlightTime);
				this.CheckEnoughtCoins();
				spot.ClearMission();
				Analytics.CurrencyVariation("FreeflightMissionReward", null, rewardFlightTime);
			}
			List<FreeFlightObjective> list = spot.GetObjectives();
			if (list.Count > 0)
			{
				this._freeFlightMissionScreen.ShowWindow(true);
				this._freeFlightMissionScreen.SetUpList(list);
			}
		}
		Analytics.AirportLandFreeFlight(spot);
	}

	/// <summary>
	/// Starts the chosen objective; progress objectives also show the passenger counter with the
	/// objective's starting values.
	/// </summary>
	private void StartFreeFlightMission(FreeFlightObjective objective)
	{
		this._freeFlightMissionScreen.HideWindow();
		this._freeFlightController.StartObjective(objective);
		if (objective.IsProgressMission)
		{
			this._hudScreen.SetPassengerCounterState(true);
			this._hudScreen.UpdatePassengerCounter(objective.ProgressPartial, objective.ProgressTotal);
		}
		Analytics.StarMissionFreeFlight(objective);
	}

	private void OnLeaveSpot(MissionSpot spot)
	{
		this._freeFlightMissionScreen.HideWindow();
	}

	/// <summary>
	/// The count feeds star 2 in MissionCompleted.
	/// </summary>
	private void StarCollected(CollectableStar star)
	{
		this._collectedStars++;
		AudioSourceExtensions.PlayOneShot(this.audio, this._collectStarAudio);
		this._hudScreen.ShowCollectStar();
	}

	/// <summary>
	/// Shared start of every failure: stops the wind sound, pauses game logic, hides the HUD, and
	/// hides and resets the landing tips so they can show again after a retry.
	/// </summary>
	private void FailLogic()
	{
		if (this._missionController != null && this._airplane != null && this._missionController.LoudWindSound)
		{
			this._strongWindAudio.Stop();
		}
		this.PauseLogic();
		this._hudScreen.Hide();
		TipSystemManager.Hide("SlowDown", 0f);
		TipSystemManager.Reset("SlowDown");
		TipSystemManager.Hide("WheelBrake", 0f);
		TipSystemManager.Reset("WheelBrake");
	}

	private void ShowMissionFailCrash()
	{
		this.FailLogic();
		this.ShowMissionFail(Localization.Get("MissionFailCauseCrash"), true);
	}

	private void ShowMissionFailOutOfTime()
	{
		this.FailLogic();
		this.ShowMissionFail(Localization.Get("MissionFailCauseOutOfTime"), true);
	}

	private void ShowMissionFailDistance()
	{
		this.FailLogic();
		this.ShowMissionFail(Localization.Get("MissionFailCheckDistance"), true);
	}

	public void ShowMissionFailAngle()
	{
		this.FailLogic();
		this.ShowMissionFail(Localization.Get("MissionFailCheckAngle"), true);
	}

	/// <summary>
	/// Out of bounds and max altitude pass false, so the fail screen never offers a checkpoint
	/// retry for them.
	/// </summary>
	private void ShowMissionFailOutOfBounds()
	{
		this.FailLogic();
		this.ShowMissionFail(Localization.Get("MissionFailOutOfBounds"), false);
	}

	private void ShowMissionFailMaxAltitude()
	{
		this.FailLogic();
		this.ShowMissionFail(Localization.Get("MissionFailMaxAltitude"), false);
	}

	/// <summary>
	/// Builds the place text from the number and a suffix key: position 2 gives "2" plus the
	/// second-place abbreviation, and any position other than 1, 2 or 3 uses the fourth-place one.
	/// </summary>
	private void MissionFail(int position)
	{
		this.FailLogic();
		string place = position.ToString();
		if (position == 1)
		{
			place += Localization.Get("HudRaceAbreviationFirst");
		}
		else if (position == 2)
		{
			place += Localization.Get("HudRaceAbreviationSecond");
		}
		else if (position == 3)
		{
			place += Localization.Get("HudRaceAbreviationThird");
		}
		else
		{
			place += Localization.Get("HudRaceAbreviationForth");
		}
		this.ShowMissionFail(string.Format(Localization.Get("MissionFailRacePlace"), place), true);
	}

	private void MissionFailWing()
	{
		this.FailLogic();
		this.ShowMissionFail(Localization.Get("MissionFailWingWalkerFell"), true);
	}

	private void ShowMissionFail(string cause, bool canRetry = true)
	{
		// A retry is offered only when a checkpoint exists and the cause allows it; both operands
		// of the bitwise & are evaluated.
		this._missionFailScreen.Show(this._retryMissionPrice, this._checkpointController.HasCheckpoint() & canRetry, cause);
		this.BackToBounds();
		Analytics.FailLevel(App.LastPlayedLevel.Level);
		if (this._freeFlightController != null)
		{
			Analytics.CrashedFreeFlight();
		}
		AMenu.mInstance.showInterstitial(3, 0);
	}

	private void ChangedRacePosition(int position)
	{
		this._hudScreen.ChangePosition(position);
	}

	private void ShowHud()
	{
		this._homeScreen.Hide();
		this._hudScreen.Show();
	}

	private void ShowHome()
	{
		this._homeScreen.Show();
		this._hudScreen.Hide();
	}

	private void ExitMission()
	{
		if (this._freeFlightController != null)
		{
			Analytics.ExitFreeFlight();
		}
		App.SaveGame();
		App.GotoModeSelect(App.User.Regions.Selected);
	}

	/// <summary>
	/// After a region unlock the player goes to the top region instead of the current one.
	/// </summary>
	private void MissionContinue()
	{
		if (this._regionJustUnlocked)
		{
			App.GotoModeSelect(App.User.Regions.Top);
		}
		else
		{
			App.GotoModeSelect(App.User.Regions.Selected);
		}
	}

	private void RestartMission()
	{
		App.PlayLevel(App.LastPlayedLevel.Level);
	}

	/// <summary>
	/// Continues the run from the last checkpoint (or the free-flight auto-restore) instead of
	/// reloading; the added retry costs star 3.
	/// </summary>
	private void RetryMission()
	{
		this._usedRetrys++;
		this._landing = false;
		GameTime.Resume();
		this._airPlaneController.Calibrate();
		this._airPlaneController.Resume();
		foreach (FollowTrackAI followTrackAI in this._movingObjects)
		{
			followTrackAI.Resume();
		}
		this._missionFailScreen.Hide();
		this._hudScreen.Show();
		CheckpointTrigger checkpointTrigger = null;
		if (this._freeFlightController == null)
		{
			checkpointTrigger = this._checkpointController.RestoreLastCheckPoint(0);
		}
		else
		{
			checkpointTrigger = this._checkpointController.AutoRestore();
		}
		this._hudScreen.SetThrottle(1f);
		// The mission timer takes precedence; otherwise a timed objective gets back the time saved
		// at the last checkpoint.
		if (this._missionController != null && this._missionController.IsTimedMission)
		{
			this._missionController.RemaningTime = this._currentMissionSavedRemaningTime;
		}
		else if (this._currentObjective != null && this._currentObjective.IsTimedObjective)
		{
			this._currentObjective.RemaningTime = this._currentMissionSavedRemaningTime;
		}
		if (checkpointTrigger != null)
		{
			Analytics.RetryLevel(App.LastPlayedLevel.Level, checkpointTrigger);
		}
		if (this._freeFlightController != null)
		{
			Analytics.RespawnAirplaneFreeFlight(this._freeFlightController.GetObjective());
		}
		// Tutorials 5, 6 and 7 are reset so the landing tips run again on the next approach.
		this._tutorial5StartTrigger.Reset();
		this._tutorial7StartTrigger.Reset();
		this._tutorial6StartTrigger.Reset();
	}

	/// <summary>
	/// RetryMission wrapped in fades, with the try-again banner shown after fading back in.
	/// </summary>
	private IEnumerator RetryMissionFade()
	{
		yield return AppBase<App>.ScreenOverlay.FadeToBlack();
		this.RetryMission();
		yield return AppBase<App>.ScreenOverlay.FadeFromBlack();
		this._hudScreen.ShowTryAgain();
		yield break;
	}

	/// <summary>
	/// Saves the remaining time on each checkpoint so RetryMission can restore it; a timed mission
	/// takes precedence over a timed objective.
	/// </summary>
	private void OnEnterCheckpoint()
	{
		this._hudScreen.ShowCheckPoint();
		if (this._missionController.IsTimedMission)
		{
			this._currentMissionSavedRemaningTime = this._missionController.RemaningTime;
		}
		else if (this._currentObjective != null && this._currentObjective.IsTimedObjective)
		{
			this._currentMissionSavedRemaningTime = this._currentObjective.RemaningTime;
		}
		AudioSourceExtensions.PlayOneShot(this.audio, this._checkpointAudio);
	}

	private void ToglePauseGame()
	{
		if (this._paused)
		{
			this.Resume();
		}
		else
		{
			this.Pause();
		}
	}

	/// <summary>
	/// With a current objective, it is cast to DropMissionObjective for its drop count and
	/// interval; with none, one object is dropped with a 0.1 second interval.
	/// </summary>
	private void DropPressed()
	{
		if (this._airplane != null)
		{
			if (this._currentObjective != null)
			{
				DropMissionObjective dropMissionObjective = (DropMissionObjective)this._currentObjective;
				this._airplane.DropObject(dropMissionObjective.NumberOfObjects, dropMissionObjective.DropsInterval);
			}
			else
			{
				this._airplane.DropObject(1, 0.1f);
			}
		}
	}

	/// <summary>
	/// Pauses game time, the controller, the airplane and every moving AI; the Unity object checks
	/// skip the controller or airplane if it is null or destroyed.
	/// </summary>
	public void PauseLogic()
	{
		GameTime.Pause();
		if (this._airPlaneController)
		{
			this._airPlaneController.Pause();
		}
		if (this._airplane)
		{
			this._airplane.Pause();
		}
		foreach (FollowTrackAI followTrackAI in this._movingObjects)
		{
			followTrackAI.Pause();
		}
	}

	/// <summary>
	/// Full pause for the menu: also mutes audio, allows screen rotation and clears the turbulence
	/// and crosswind flags, which Resume sets up again.
	/// </summary>
	public void Pause()
	{
		this._paused = true;
		this.PauseLogic();
		this._pauseScreen.Show(this._freeFlightController != null);
		this._hudScreen.Hide();
		AudioListener.volume = 0f;
		App.EnableRotation();
		this._turbulence = false;
		this._crosswind = false;
		AMenu.mInstance.showInterstitial(5, 0);
	}

	/// <summary>
	/// Pause variant for the level-up popup, without the pause screen or any rotation or weather
	/// changes.
	/// </summary>
	public void LevelUpPause()
	{
		this._paused = true;
		this.PauseLogic();
		this._hudScreen.Hide();
		AudioListener.volume = 0f;
	}

	public void LevelUpResume()
	{
		this._paused = false;
		this.ResumeLogic();
		this._hudScreen.Show();
		AudioListener.volume = 1f;
	}

	/// <summary>
	/// The controller is recalibrated before it resumes.
	/// </summary>
	public void ResumeLogic()
	{
		GameTime.Resume();
		this._airPlaneController.Calibrate();
		this._airPlaneController.Resume();
		this._airplane.Resume();
		foreach (FollowTrackAI followTrackAI in this._movingObjects)
		{
			followTrackAI.Resume();
		}
	}

	/// <summary>
	/// Restarts turbulence and crosswind; the altitude check is not touched, as Pause does not stop
	/// it.
	/// </summary>
	public void Resume()
	{
		this._paused = false;
		this.ResumeLogic();
		this._pauseScreen.Hide();
		this._hudScreen.Show();
		AudioListener.volume = 1f;
		App.LockRotation();
		this.SetupTurbulence();
		this.SetupCrosswind();
	}

	private void UpdateRadar()
	{
		if (this._hudScreen != null)
		{
			// The radar works on the horizontal plane, so only the X and Z of the airplane
			// position are used, along with its heading.
			this._hudScreen.UpdateRadar(new Vector2(this._airplane.Position.x, this._airplane.Position.z), this._airplane.Aircraft.GetHeadingDegrees());
		}
	}

	private void UpdateDistanceTotarget()
	{
		if (this._airplaneTracker != null)
		{
			float distance = 0f;
			FollowAirplaneTracker.State state = this._airplaneTracker.Calculate(out distance);
			// The tracker's distance in meters is shown in feet, with the too-close and too-far
			// flags.
			this._hudScreen.SetTargetDistance(distance * Conversions.MetersToFeet, state == FollowAirplaneTracker.State.TooClose, state == FollowAirplaneTracker.State.TooFar);
			this._hudScreen.UpdateTargetFocus(this._airplaneTracker.GetTargetPosition());
			if (state == FollowAirplaneTracker.State.Fail)
			{
				// The tracker is dropped before the fail screen, so the distance failure fires
				// only once.
				this._airplaneTracker = null;
				this._hudScreen.SetTargetFocusState(false);
				this.ShowMissionFailDistance();
			}
		}
	}

	private void UpdateMissionProgress()
	{
		if (this._currentObjective == null)
		{
			return;
		}
		if (this._currentObjective.IsProgressMission)
		{
			this._hudScreen.SetMissionProgress(this._currentObjective.GetProgress());
		}
	}

	private void OnTutorial1Trigger()
	{
		TipSystemManager.Hide("Accelerate", 0f);
	}

	private void OnTutorial2Trigger()
	{
		this._airplane.ElevatorEnabled = true;
		TipSystemManager.ShowTip("TiltToPull", 0f);
	}

	private void OnTutorial3Trigger()
	{
		TipSystemManager.Hide("TiltToPull", 0f);
		TipSystemManager.ShowTip("TiltSideways", 1f);
		TipSystemManager.Hide("TiltSideways", 6f);
		this._airplane.SteerEnabled = true;
		this._airplane.AileronEnabled = true;
		this._airplane.RudderEnabled = true;
	}

	private void OnTutorial4Trigger()
	{
		TipSystemManager.ShowTip("Objectives", 0f);
		TipSystemManager.Hide("Objectives", 7f);
	}

	private void OnTutorial5Trigger()
	{
		TipSystemManager.ShowTip("SlowDown", 0f);
	}

	private void OnTutorial6Trigger()
	{
		TipSystemManager.ShowTip("WheelBrake", 0f);
		TipSystemManager.Hide("WheelBrake", 8f);
	}

	private void OnTutorial7Trigger()
	{
		TipSystemManager.Hide("SlowDown", 0f);
	}

	private void OnTutorial8Trigger()
	{
		TipSystemManager.ShowTip("LandingGear", 0f);
		TipSystemManager.Hide("LandingGear", 8f);
	}

	private void OnTutorial9Trigger()
	{
		TipSystemManager.ShowTip("Checkpoints", 0f);
		TipSystemManager.Hide("Checkpoints", 8f);
	}

	private void OnTutorial10Trigger()
	{
		TipSystemManager.ShowTip("GameSpeed", 2f);
		TipSystemManager.Hide("GameSpeed", 8f);
	}

	private void OnAchievementTrigger()
	{
		App.Achievements.RegisterAchievement(Social.AchievementManager.AchievementType.SpeedOfSound, 100f);
	}

	/// <summary>
	/// Level 0 tutorial: tip 2 fires when taking off or gaining altitude above 70 knots, tip 3 past
	/// 700 units from the first objective or above 40 altitude, and tips 9 and 10 past 1200 and
	/// 2700 units.
	/// </summary>
	private void CheckTutorial1Conditions()
	{
		if (this._currentLevelNumber == 0)
		{
			float distance = Vector3.Distance(this._airplane.Position, this._missionController.GetFirstObjective().transform.position);
			this._tutorial2StartTrigger.CheckCondition((this._airplane.GetCurrentState() == Airplane.State.Takeoff || this._airplane.GetCurrentState() == Airplane.State.GainAltitude) && this._airplane.Aircraft.GetAirspeedKnots() > 70f);
			this._tutorial3StartTrigger.CheckCondition(distance > 700f || this._airplane.GetRelativeAltitude() > 40f);
			this._tutorial9StartTrigger.CheckCondition(distance > 1200f);
			this._tutorial10StartTrigger.CheckCondition(distance > 2700f);
		}
	}

	/// <summary>
	/// Level 11 landing tutorial: SlowDown within 2000 units of the last objective, then WheelBrake
	/// once landing, taxiing or taking off after that.
	/// </summary>
	private void CheckTutorial2Conditions()
	{
		if (this._currentLevelNumber == 11)
		{
			float distance = Vector3.Distance(this._airplane.Position, this._missionController.GetLastObjective().transform.position);
			this._tutorial5StartTrigger.CheckCondition(distance < 2000f);
			this._tutorial6StartTrigger.CheckCondition(this._tutorial5StartTrigger.Activated && (this._airplane.GetCurrentState() == Airplane.State.Landing || this._airplane.GetCurrentState() == Airplane.State.Taxing || this._airplane.GetCurrentState() == Airplane.State.Takeoff));
		}
	}

	private void CheckTutorial3Conditions()
	{
		if (this._currentLevelNumber == 3)
		{
			float distance = Vector3.Distance(this._airplane.Position, this._missionController.GetFirstObjective().transform.position);
			this._tutorial8StartTrigger.CheckCondition(distance > 700f && this._airplane.GetCurrentState() == Airplane.State.Flying);
		}
	}

	private void CheckTutorial4Conditions()
	{
		if (this._currentLevelNumber == 1)
		{
			float distance = Vector3.Distance(this._airplane.Position, this._missionController.GetFirstObjective().transform.position);
			this._tutorial4StartTrigger.CheckCondition(distance > 900f);
		}
	}

	/// <summary>
	/// While paused nothing runs here, including the out-of-bounds and altitude countdowns.
	/// </summary>
	private void Update()
	{
		if (this._paused)
		{
			return;
		}
		if (this._airplane != null)
		{
			float airspeed = this._airplane.Aircraft.GetAirspeedKnots();
			this._hudScreen.SetHudInfo(airspeed, this._airplane.GetRelativeAltitude(), this._airplane.Aircraft.GetRateOfClimbFPM());
			// Feeds the speed-of-sound achievement trigger when airspeed passes 659 knots.
			this._achievementTrigger.CheckCondition(airspeed > 659f);
			if (TipSystemManager.Enabled)
			{
				this.CheckTutorial1Conditions();
				this.CheckTutorial2Conditions();
				this.CheckTutorial3Conditions();
				this.CheckTutorial4Conditions();
			}
			this.UpdateRadar();
			// Scenery streams only when terrain detail is enabled; destruction runs before
			// instantiation, each within its own budget.
			if (this._navigator != null && App.Quality.TerrainDetail)
			{
				this._navigator.UpdateSurroundingRegions(this._airplane.Position, this._mapDetailViewRegions, ref this._surroundingRegions);
				this.ProcessOut();
				this.ProcessIn();
			}
			// Gear alert with a CruiseSpeedEnd of 100 knots: between 10 and 250 altitude, under 80
			// knots and descending, the alert shows while LandingGearEnabled is false; above 250
			// and under 70 knots, it shows while LandingGearEnabled is true.
			if (this._airplane.GetRelativeAltitude() > 10f && this._airplane.GetRelativeAltitude() < 250f && airspeed < App.User.SelectedAirplane.CruiseSpeedEnd * 0.8f && this._airplane.Aircraft.GetRateOfClimbFPM() < 0f)
			{
				if (!this._airplane.LandingGearEnabled)
				{
					this._hudScreen.SetLandingGearAlertState(true);
				}
				else
				{
					this._hudScreen.SetLandingGearAlertState(false);
				}
			}
			else if (this._airplane.GetRelativeAltitude() > 250f && airspeed < App.User.SelectedAirplane.CruiseSpeedEnd * 0.7f)
			{
				if (this._airplane.LandingGearEnabled)
				{
					this._hudScreen.SetLandingGearAlertState(true);
				}
				else
				{
					this._hudScreen.SetLandingGearAlertState(false);
				}
			}
			else
			{
				this._hudScreen.SetLandingGearAlertState(false);
			}
			if (!this._landing)
			{
				this._hudScreen.SetBreakAlertState(false);
			}
			// Entering Landing with brakes off shows the brake alert once and sets the latch;
			// returning to Flying clears it.
			if (this._airplane.GetCurrentState() == Airplane.State.Landing && !this._landing && !this._airplane.BrakesEnabled)
			{
				this._hudScreen.SetBreakAlertState(true);
				this._landing = true;
			}
			if (this._airplane.GetCurrentState() == Airplane.State.Flying)
			{
				this._landing = false;
			}
		}
		if (this._outOfBounds)
		{
			this._outOfBoundsTimer -= GameTime.DeltaTime;
			if (this._outOfBoundsTimer < 0f)
			{
				this._outOfBounds = false;
				this.ShowMissionFailOutOfBounds();
			}
			else
			{
				// The countdown shows rounded-up seconds, so 12.3 left shows 13; failure comes
				// once the timer goes below zero.
				this._warningOutOfBounds.SetCountDownValue(Mathf.CeilToInt(this._outOfBoundsTimer));
			}
		}
		if (this._isOverMaxAltitude)
		{
			this._altitudeTimer -= GameTime.DeltaTime;
			if (this._altitudeTimer < 0f)
			{
				this._isOverMaxAltitude = false;
				// Clearing _altitudeCheck also ends the AltitudeCheck coroutine at its next tick.
				this._altitudeCheck = false;
				this._warningMaxAltitude.Hide();
				this.ShowMissionFailMaxAltitude();
			}
			else
			{
				this._warningMaxAltitude.SetCountDownValue(Mathf.CeilToInt(this._altitudeTimer));
			}
		}
		// A timed objective's clock takes precedence over the mission clock.
		if (this._currentObjective != null && this._currentObjective.IsTimedObjective)
		{
			this._hudScreen.SetTargetTime(this._currentObjective.RemaningTime);
		}
		else if (this._missionController != null && this._missionController.IsTimedMission)
		{
			this._hudScreen.SetTargetTime(this._missionController.RemaningTime);
		}
		this.UpdateDistanceTotarget();
		this.UpdateMissionProgress();
		if (this._missionController != null && this._airplane != null && this._missionController.IsWingWalking)
		{
			this._hudScreen.UpdateWingAngle(this._airplane.transform.eulerAngles.z);
		}
	}

	/// <summary>
	/// Alternates game speed between 1x and 2x; OnDisable puts Time.timeScale back to 1.
	/// </summary>
	private void ToggleTimeScale()
	{
		if (this._timeScale < 2)
		{
			this._timeScale++;
		}
		else
		{
			this._timeScale = 1;
		}
		Time.timeScale = 1f * this._timeScale;
	}

	/// <summary>
	/// Unity passes false when the app comes back to the foreground; the pause menu then opens
	/// unless a result screen is showing.
	/// </summary>
	private void OnApplicationPause(bool paused)
	{
		if (!paused && !this._missionFailScreen.IsActive() && !this._missionCompleteScreen.IsActive())
		{
			this.Pause();
		}
	}

	private void BalloonCollected()
	{
		// The balloon reward is at least 100: a BalloonReward of 60 pays 100, 250 pays 250.
		int reward = Mathf.Max(100, App.User.Regions.Selected.FreeFlight.BalloonReward);
		this._hudScreen.GainedCash(reward);
		App.User.SoftCurrency += reward;
		Analytics.CurrencyVariation("FreeflightBalloon", null, reward);
		AudioSourceExtensions.PlayOneShot(this.audio, this._collectBalloonAudio);
		this.CheckEnoughtCoins();
		// The XP per balloon is clamped to 0..10, so 25 gives 10; LevelUp is subscribed only
		// around this increase.
		int xpReward = Mathf.Clamp(App.User.Regions.Selected.FreeFlight.BalloonXpReward, 0, 10);
		if (xpReward > 0)
		{
			App.User.EventLevelUP += this.LevelUp;
			App.User.XP += xpReward;
			this._hudScreen.GainedXp(xpReward);
			App.User.EventLevelUP -= this.LevelUp;
		}
	}

	/// <summary>
	/// Shows the level-up popup and pauses; LevelUpPopUpClose removes its own subscription and
	/// resumes.
	/// </summary>
	private void LevelUp(int level)
	{
		this._levelUpPopup.EventPopUpClosed += this.LevelUpPopUpClose;
		this._levelUpPopup.Show();
		this.LevelUpPause();
	}

	private void LevelUpPopUpClose()
	{
		this._levelUpPopup.EventPopUpClosed -= this.LevelUpPopUpClose;
		this.LevelUpResume();
	}

	/// <summary>
	/// Looks at the airplanes of the mission at index 3 of the top region; one that is not owned
	/// and has no IapId triggers the alert when the baseline was below its cost and the balance now
	/// meets it. Starting at 400 with a cost of 500, a balance of 520 alerts and moves the baseline
	/// to 520, so later gains do not alert again for that airplane.
	/// </summary>
	private void CheckEnoughtCoins()
	{
		MissionData missionData = App.User.Regions.Top[3] as MissionData;
		int softCurrency = App.User.SoftCurrency;
		bool enoughCoins = false;
		foreach (AirplaneData airplane in missionData.MissionAirplanes)
		{
			if (airplane.StoreItem.IapId == null && !App.User.Inventory.Contains(airplane))
			{
				if (this._startSoftCurrency < airplane.StoreItem.SoftCurrencyCost)
				{
					if (softCurrency >= airplane.StoreItem.SoftCurrencyCost)
					{
						this._startSoftCurrency = softCurrency;
						enoughCoins = true;
						break;
					}
				}
			}
		}
		if (enoughCoins)
		{
			// The popup appears 2 seconds later through Invoke by method name.
			base.Invoke("AlertEnoughCoins", 2f);
		}
	}

	/// <summary>
	/// Pauses game logic and shows the popup; whichever of the two handlers runs removes both
	/// subscriptions.
	/// </summary>
	private void AlertEnoughCoins()
	{
		this.PauseLogic();
		InfoPopupScreen infoPopupScreen = UnityEngine.Object.FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
		infoPopupScreen.Show();
		infoPopupScreen.Setup(Localization.Get("PopupTitlePilot"), string.Format(Localization.Get("FreeFlightEnoughtCoins"), App.User.Regions.Top.Title), InfoPopupScreen.PopupButtonNo, InfoPopupScreen.PopupButtonYes);
		infoPopupScreen.EventButtonPressed += this.GotoSpecialMission;
		infoPopupScreen.EventCancelPressed += this.CancelPopup;
	}

	private void GotoSpecialMission()
	{
		InfoPopupScreen screen = UnityEngine.Object.FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
		screen.EventButtonPressed -= this.GotoSpecialMission;
		screen.EventCancelPressed -= this.CancelPopup;
		App.GotoModeSelect(null);
	}

	/// <summary>
	/// From the pause menu the toggle runs the full Resume; otherwise only game logic resumes.
	/// </summary>
	private void CancelPopup()
	{
		InfoPopupScreen screen = UnityEngine.Object.FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
		screen.EventButtonPressed -= this.GotoSpecialMission;
		screen.EventCancelPressed -= this.CancelPopup;
		if (this._paused)
		{
			this.ToglePauseGame();
		}
		else
		{
			this.ResumeLogic();
		}
	}

    /// <summary>
    /// Only subscribed for gliders in free flight, from the HUD fly-again button.
    /// </summary>
    private void ResetGliderFreeFlight()
    {
        this._freeFlightController.ResetGlider();
    }
}
