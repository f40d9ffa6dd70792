/*
 * Runs free-flight mode. Start loads a random lighting scene, then the map, then the base scene,
 * and finds the CheckpointController. Init then binds the airplane to every mission spot. Each
 * frame, Update saves periodic checkpoints, gathers flight time and counts down the current
 * objective. Only one objective is active at a time: StartObjective cancels any previous one and
 * subscribes to the new one, and completion or time-out unhooks it through CancelObjective and
 * raises the controller's events.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class FreeFlightController : MonoBehaviour, ISerializationCallbackReceiver
{
	[SerializeField, HideInInspector]
	private string _mapSceneName;
	[SerializeField, HideInInspector]
	private string _baseSceneName;
	[SerializeField, HideInInspector]
	private string[] _mapsLightSceneName;

    [SerializeField]
    private Transform _overviewCameraPosition;
    [SerializeField]
    private float _snapshotInterval;
    [SerializeField]
    private List<MissionSpot> _missionSpots;
    [SerializeField]
    private AirplaneStartState[] _startStates;

    /// <summary>
    /// Found after the scene loads; while it is null, periodic snapshots are skipped.
    /// </summary>
    private CheckpointController _checkpointController;
    private float _checkpointTimer = 0;
    /// <summary>
    /// Unscaled seconds not yet added to the user's total flight time.
    /// </summary>
    private float _flightTime = 0;

    public Transform OverviewCameraPosition { get { return _overviewCameraPosition; } }

    public Action<FreeFlightObjective> EventObjectiveCompleted;
    public Action<FreeFlightObjective> EventObjectiveStarted;
    public Action<FreeFlightObjective> EventObjectiveTimeOut;
    public Action<int, int> EventObjectiveProgress;
    public Action<int> EventObjectiveProgressPrepare;
    public Action<List<MissionSpot>> EventSpotsLoaded;

    private FreeFlightObjective _currentObjective;
    private Airplane _airplane;

    /// <summary>
    /// Game-time seconds flown since Start or the last GetRewardFlightTime call; objectives never
    /// reset it.
    /// </summary>
    private float _missionFlightTimer = 0;

    /// <summary>
    /// List.Find returns null when no spot has that name.
    /// </summary>
    public MissionSpot GetMissionSpot(string s)
    {
        return _missionSpots.Find(x => x.SpotName == s);
    }

    public MissionSpot GetMissionSpot(int i)
    {
        return _missionSpots[i];
    }

    public MissionSpot RandomMissionSpot
    {
        get
        {
            // Wing span comes from the selected airplane's prefab, not from the airplane in the
            // scene.
            float wingSpan = App.User.SelectedAirplane.Airplane.GetComponent<Airplane>().GetWingSpan();
            // Ground spots by default; water airplanes get only water spots, and amphibious ones
            // get water and ground spots. IsWater is checked first.
            List<MissionSpot> listSpots = _missionSpots.FindAll(ms => ms.SpotType == MissionSpot.SpotPlaceType.Ground);

            if (App.User.SelectedAirplane.IsWater)
                listSpots = _missionSpots.FindAll(ms => ms.SpotType == MissionSpot.SpotPlaceType.Water);
            else if (App.User.SelectedAirplane.IsAmphibius)
                listSpots = _missionSpots.FindAll(ms => ms.SpotType == MissionSpot.SpotPlaceType.Water || ms.SpotType == MissionSpot.SpotPlaceType.Ground);

            // At least one spot of the matching type must exist, otherwise the final indexing
            // throws.
            int randomIndex = UnityEngine.Random.Range(0, listSpots.Count);

            // Walks every spot once from a random start and wraps around; with 4 spots and a start
            // of 2 it checks 2, 3, 0, 1. It returns the first spot whose MaxWingSpan fits. If none
            // fits, it falls back to the random spot whatever its span.
            for (int i = randomIndex, j = randomIndex + listSpots.Count; i < j; i++)
            {
                int index = i % listSpots.Count;
                if (listSpots[index].MaxWingSpan >= wingSpan)
                    return listSpots[index];
            }
            return listSpots[randomIndex];
        }
    }

    public AirplaneStartState AirplaneStart
    {
        get
        {
            // Picks one of the start states at random on each read; the array must not be empty.
            return _startStates[UnityEngine.Random.Range(0, _startStates.Length)];
        }
    }

    IEnumerator Start()
    {
        // Each load finishes before the next begins, and the controller search runs only after all
        // three have loaded.
        yield return Framework.AppBase<App>.LoadSceneAdditiveAsync(_mapsLightSceneName[UnityEngine.Random.Range(0, _mapsLightSceneName.Length)], null);
        yield return Framework.AppBase<App>.LoadSceneAdditiveAsync(_mapSceneName, null);
        yield return Framework.AppBase<App>.LoadSceneAdditiveAsync(_baseSceneName, null);

        _checkpointController = GameObject.FindObjectOfType<CheckpointController>();

        _flightTime = 0;
        _missionFlightTimer = 0;
    }

    void Update()
    {
        // checkpoint checker
        if (_checkpointController && _airplane && _airplane.GetCurrentState() != Airplane.State.Crashed)
        {
            // The timer only runs while an airplane exists and hasn't crashed.
            _checkpointTimer += GameTime.DeltaTime;
            if (_checkpointTimer >= _snapshotInterval)
            {
                // Reset whether or not a snapshot is saved, so an airplane at or below 10 units of
                // relative altitude waits a full interval before the next check.
                _checkpointTimer = 0;

                // Check if we're flying
                if (_airplane.GetRelativeAltitude() > 10f)
                    _checkpointController.SaveCheckPoint();
            }
        }

        // Treat flight time, save flight time in intervals of 20 seconds
        if (_airplane && _airplane.GetCurrentState() != Airplane.State.Crashed)
        {
            // Total flight time uses unscaled real time, while the mission timer and objective
            // countdown below use GameTime.
            _flightTime += Time.unscaledDeltaTime;
            _missionFlightTimer += GameTime.DeltaTime;

            // Only objectives with a positive TimeLimit count down.
            if (_currentObjective != null && _currentObjective.TimeLimit > 0)
            {
                _currentObjective.RemainingTime -= GameTime.DeltaTime;

                if (_currentObjective.RemainingTime <= 0)
                    ObjectiveTimeOut();
            }

            // Adds the gathered seconds to the user total once they pass 20 (for example 20.01),
            // then starts over; smaller amounts wait in _flightTime.
            if (_flightTime > 20f)
            {
                App.User.TotalFlightTime += _flightTime;
                _flightTime = 0;
            }
        }
    }

    /// <summary>
    /// Must run before Update can save checkpoints or count time, because those need _airplane.
    /// Listeners of EventSpotsLoaded receive the spots after each one is initialized.
    /// </summary>
    public void Init(Airplane airplane)
    {
        _airplane = airplane;

        foreach (MissionSpot m in _missionSpots)
            m.Init(airplane);

        if (EventSpotsLoaded != null)
            EventSpotsLoaded(_missionSpots);
    }

    public void StartObjective(FreeFlightObjective objective)
    {
        // Cancelling first stops and unhooks the previous objective. Passing the same objective
        // again therefore doesn't leave it subscribed twice.
        CancelObjective();

        _currentObjective = objective;
        _currentObjective.CompletedEvent += ObjectiveCompleted;
        _currentObjective.ProgressEvent += ObjectiveProgress;
        _currentObjective.ProgressPrepareEvent += ObjectiveProgressPrepare;
        _currentObjective.Start();

        if (EventObjectiveStarted != null)
            EventObjectiveStarted(_currentObjective);
    }

    public void CancelObjective()
    {
        if (_currentObjective != null)
        {
            _currentObjective.Stop();

            _currentObjective.CompletedEvent -= ObjectiveCompleted;
            _currentObjective.ProgressEvent -= ObjectiveProgress;
            _currentObjective.ProgressPrepareEvent -= ObjectiveProgressPrepare;
            _currentObjective = null;
        }
    }

    public bool IsObjectiveActive()
    {
        return _currentObjective != null;
    }

    public FreeFlightObjective GetObjective()
    {
        return _currentObjective;
    }

    /// <summary>
    /// Raises the event while _currentObjective is still set, because CancelObjective nulls it.
    /// </summary>
    private void ObjectiveCompleted()
    {
        if (EventObjectiveCompleted != null)
            EventObjectiveCompleted(_currentObjective);

        CancelObjective();
    }

    private void ObjectiveTimeOut()
    {
        // Keeps a local copy and cancels first, so time-out listeners get the objective but see no
        // active objective on the controller.
        FreeFlightObjective objective = _currentObjective;
        CancelObjective();

        if (EventObjectiveTimeOut != null)
            EventObjectiveTimeOut(objective);
    }

    private void ObjectiveProgress(int parcial, int total)
    {
        // Each progress report goes to achievements before the UI-facing event.
        App.Achievements.UpdateTransport(parcial);

        if (EventObjectiveProgress != null)
            EventObjectiveProgress(parcial, total);
    }

    private void ObjectiveProgressPrepare(int parcial)
    {
        if (EventObjectiveProgressPrepare != null)
            EventObjectiveProgressPrepare(parcial);
    }

    public virtual void OnBeforeSerialize() { }

    public void ResetGlider()
    {
        // Restores a randomly chosen start pose; Init must have set the airplane.
        _airplane.RestoreSnapshot(AirplaneStart.AirplaneSnapshot);
    }

    public int GetRewardFlightTime()
    {
        // Reward is mission seconds × 10 × the region multiplier, truncated; 12.5 s with a
        // multiplier of 1.5 gives 187. The timer resets, so each call uses up the time gathered so
        // far.
        int result = (int)(_missionFlightTimer * 10 * App.User.Regions.Selected.FreeFlight.MissionsRewardMultiplier);
        _missionFlightTimer = 0;
        return result;
    }

    public virtual void OnAfterDeserialize() { }
}
