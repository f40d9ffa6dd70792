/*
 * Drives a mission: after additively loading its three scenes, it runs the serialized objectives
 * strictly in list order, wires each one's completion, timeout and cutscene events back into
 * itself, and re-raises them as its own events. Init must supply the player airplane before the
 * wing-walk and race checks in Update can run. StartMission starts the optional mission clock and
 * activates the first objective. Each frame, Update ticks that clock, fails a wing-walk mission
 * when the player rolls past the allowed angle, and recomputes the player's race place against the
 * opponents.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MissionController:MonoBehaviour,ISerializationCallbackReceiver
{
	[SerializeField,ReadOnly]
	private string _mapLightSceneName;
	[SerializeField,ReadOnly]
	private string _mapSceneName;
	[SerializeField,ReadOnly]
	private string _baseSceneName;

	[SerializeField]
	private float _timeSeconds=0;
	[SerializeField]
	private Transform _airplaneSpawnPoint;
	[SerializeField]
	private Transform _overviewCameraPosition;
	[SerializeField]
	private Transform _endCutsceneCameraPosition;
	[SerializeField]
	private Transform _endCutsceneStartPosition;
	[SerializeField]
	private Transform _endCutsceneEndPosition;
	
	[SerializeField]
	private AirplaneStartState _airplaneState;

	[SerializeField]
	private List<MissionObjective> _objectives=new List<MissionObjective>();

	[SerializeField]
	private List<GameObject> _deactivateObjectsCutscene=new List<GameObject>();
	[SerializeField]
	private List<GameObject> _activateObjectsCutscene=new List<GameObject>();
	
	[SerializeField]
	private bool _isRace=false;
	[SerializeField]
	private Transform[] _opponents;
	[SerializeField]
	private bool _isPoint=false;
	[SerializeField]
	private float _requiredPoints;

	//wing walk
	[SerializeField]
	private bool _isWingWalking=false;
	[SerializeField]
	private float _maxWingAngle=40;

	[SerializeField]
	private Turbulence _turbulence;
	[SerializeField]
	private Crosswind _crosswind;
	[SerializeField]
	private bool _loudWindSound=false;
	public Action EventMissionCompleted;
	public Action<MissionObjective,MissionObjective> EventObjectiveCompleted ;
	public Action<MissionObjective> EventObjectiveStarted ;
	public Action EventMissionTimeOut;
	public Action<MissionObjective> EventObjectiveTimeOut;
	public Action<CollectableStar> EventStarCollected;
	public Action<int> EventChangedRacePosition;
	public Action<int> EventObjectiveFailRace;
	public Action EventObjectiveFailWing;

	/// <summary>
	/// Index of the next objective to start. After NextObjective it sits one past the active
	/// objective, which is why the completion handler reads index-1.
	/// </summary>
	private int _currentMissionIndex;
	private float _remaningTime=0;
	private bool _countDown=false;
	private CollectableStar[] _missionStars;
	private int _currentPosition;
	private Transform _player;
	private Transform _currentObjectiveTransform;
	private float _currentPoints;

	[SerializeField]
	private int _radarViewScale=1;

	/// <summary>
	/// A zero _timeSeconds means the mission is untimed.
	/// </summary>
	public bool IsTimedMission
	{
		get {return !Mathf.Approximately(_timeSeconds,0);}
	}
	public bool LoudWindSound
	{
		get { return _loudWindSound;}
	}
	public float TimeSeconds
	{
		get{return _timeSeconds;}
	}
	public int RadarViewScale
	{
		get{return _radarViewScale;}
	}
	public float RemaningTime
	{
		get{return _remaningTime;}
		// Setting the remaining time also turns the countdown on, so a value written here starts
		// ticking in the next Update even on an untimed mission.
		set
		{
			_remaningTime = value;
			_countDown = true;
		}
	}

	public List<MissionObjective> Objectives
	{
		get {return _objectives;}
	}
	public Transform AirplaneSpawnPoint
	{
		get {return _airplaneSpawnPoint;}
	}
	public Transform OverviewCameraPosition
	{
		get {return _overviewCameraPosition;}
	}
	
	public Transform EndCutseneCameraPosition
	{
		get {return _endCutsceneCameraPosition;}
	}
	public Transform EndCutseneStartPosition
	{
		get {return _endCutsceneStartPosition;}
	}
	public Transform EndCutseneEndPosition
	{
		get {return _endCutsceneEndPosition;}
	}
	public bool IsRace
	{
		get{ return _isRace;}
	}
	public bool IsWingWalking
	{
		get { return _isWingWalking;}
	}
	public float MaxWingAngle
	{
		get { return _maxWingAngle;}
	}
	public Crosswind Crosswind
	{
		get { return _crosswind;}
	}
	public Turbulence Turbulence
	{
		get { return _turbulence;}
	}
	[SerializeField,Range(0,10000)]
	private float _maxAllowedAltitude;
	public float MaxAllowedAltitude
	{
		// Values of 100 or less count as no limit and read as 0; for example, 80 gives 0 and 500
		// gives 500.
		get { return _maxAllowedAltitude>100? _maxAllowedAltitude:0;}
	}
	public AirplaneStartState AirplaneStart
	{
		get{return _airplaneState;}
	}

	/// <summary>
	/// Each scene load is awaited before the next. Stars are gathered only after all three have
	/// loaded, so stars placed in those scenes are found and their collection is forwarded through
	/// EventStarCollected.
	/// </summary>
	IEnumerator Start()
	{
		yield return Framework.AppBase<App>.LoadSceneAdditiveAsync(_mapLightSceneName,null);
		yield return Framework.AppBase<App>.LoadSceneAdditiveAsync(_mapSceneName,null);
		yield return Framework.AppBase<App>.LoadSceneAdditiveAsync(_baseSceneName,null);
		
		_missionStars = FindObjectsOfType<CollectableStar>();
		foreach( CollectableStar s in _missionStars)
			s.OnStarCollected+=delegate(CollectableStar s1) { if (EventStarCollected!=null) EventStarCollected(s1);};
		Restart();
		if(_isRace)
		{
			// A race starts with the player in last place, one behind every opponent.
			_currentPosition= _opponents.Length+1;
			ChangedRacePosition();
		}
	}

	public void Init(Airplane airplane)
	{
		_player=airplane.transform;
		_remaningTime=_timeSeconds;
	}

	public virtual void OnBeforeSerialize()
	{
	}
	public virtual void OnAfterDeserialize()
	{
	}
	
	public void Restart()
	{
		_currentMissionIndex = 0;
		int i=0;
		foreach( MissionObjective objective in _objectives)
		{
			// Numbers the objectives 0, 1, 2 and so on by list position and resets each to its
			// default visuals.
			objective.Number=i++;
			objective.Deactivate();
		}
	}


	private void StartCountDown(float time)
	{
		_countDown = true;
		_remaningTime = time;
	}
	public void StartMission()
	{
		if (IsTimedMission)
		{
			StartCountDown(_timeSeconds);
		}
		NextObjective ();
	}

	void NextObjective()
	{
		// Reached after the last objective completes, when the index equals the list count.
		if (IsMissionDone())
		{
			foreach( GameObject go in _deactivateObjectsCutscene)
			{
				go.SetActive(false);
			}
			foreach(GameObject go in _activateObjectsCutscene)
			{
				go.SetActive(true);
			}
			//mission completat
			if(EventMissionCompleted!=null)
				EventMissionCompleted();
			return ;
		}else
		{
			if(_currentMissionIndex>0)
			{
				// Only the objective being started listens for cutscene repositioning; the
				// previous one is unhooked.
				_objectives[_currentMissionIndex-1].EventPositionCutscene -= new System.Action<List<Vector3>>(RepositionCutscene);
			}
			_objectives[_currentMissionIndex].EventPositionCutscene += new System.Action<List<Vector3>>(RepositionCutscene);
			_objectives[_currentMissionIndex].EventCompleted+= new System.Action(ObjectiveCompleted);
			_objectives[_currentMissionIndex].EventTimeOut+=new System.Action<MissionObjective>(ObjectiveTimeOut);
			_objectives[_currentMissionIndex].Activate();
			if(EventObjectiveStarted!=null)
				EventObjectiveStarted(_objectives[_currentMissionIndex]);
			_currentObjectiveTransform=_objectives[_currentMissionIndex].transform;
			_currentMissionIndex ++;
		}
	}

	private void ObjectiveCompleted()
	{
		// All of this, including unhooking and advancing, runs only when something listens to
		// EventObjectiveCompleted.
		if(EventObjectiveCompleted!=null)
		{
			_objectives[_currentMissionIndex-1].EventCompleted-= new System.Action(ObjectiveCompleted);
			_objectives[_currentMissionIndex-1].EventTimeOut-=new System.Action<MissionObjective>(ObjectiveTimeOut);

			if(!IsRace)
			{
				// The second argument is the objective that will start next, or null when this was
				// the last one.
				EventObjectiveCompleted(_objectives[_currentMissionIndex-1],IsMissionDone()?null:_objectives[_currentMissionIndex]);
				NextObjective();
			}else
			{
				// In a race, finishing the last objective while not in first place raises a fail
				// with the place instead of completing, and the mission does not advance.
				if(_currentMissionIndex==_objectives.Count && _currentPosition!=1)
				{
					if(EventObjectiveFailRace!=null)
						EventObjectiveFailRace(_currentPosition);
				}
				else
				{
					EventObjectiveCompleted(_objectives[_currentMissionIndex-1],IsMissionDone()?null:_objectives[_currentMissionIndex]);
					NextObjective();
				}
			}
		}
	}
	private void ObjectiveTimeOut(MissionObjective objective)
	{
		if(EventObjectiveTimeOut!=null)
			EventObjectiveTimeOut(objective);
	}
	public bool IsMissionDone()
	{
		return _currentMissionIndex == _objectives.Count;
	}

	public MissionObjective GetLastObjective()
	{
		// Both getters index directly, so an empty objective list throws
		// ArgumentOutOfRangeException.
		return _objectives[_objectives.Count-1];
	}
	public MissionObjective GetFirstObjective()
	{
		return _objectives[0];
	}

	void Update()
	{
		if (_countDown)
		{
			_remaningTime -= GameTime.DeltaTime;
			// Clamps the time to zero and fires the timeout once, since the countdown is then
			// switched off.
			if (_remaningTime <= 0)
			{
				_remaningTime = 0;
				_countDown = false;
				if(EventMissionTimeOut!=null)
					EventMissionTimeOut();
			}
		}
		//Wing walk
		if (_isWingWalking)
		{
			if (_player)
			{
				// Fires on every frame the player stays tilted past the limit, not just once.
				if (!CheckUpNormal(_player, _maxWingAngle))
				{
					EventObjectiveFailWing();
				}
			}
		}

		if (_isRace)
		{
			if(_currentObjectiveTransform && _player)
			{
				// The place starts at last and drops by one for each opponent judged no closer to
				// the current objective than the player.
				int position=_opponents.Length+1;
				float playerDistance=(_currentObjectiveTransform.position-_player.position).magnitude;
				Vector3 direction=Vector3.zero;
				Vector3 normalized=Vector3.zero;
				for (int i=0;i<_opponents.Length;i++)
				{
					direction=_currentObjectiveTransform.position-_opponents[i].position;
					normalized=direction.normalized;
					float sign=1;
					// An opponent whose direction to the objective opposes the objective's forward
					// has already passed it, so its distance becomes negative and it always counts
					// as ahead. Example: with opponents at signed distances 400, 150 and -20 and
					// the player at 200, only the first is behind, so the place goes from 4 to 3.
					if(Vector3.Dot(normalized,_currentObjectiveTransform.forward)<0)
					{
						sign=-1;
					}
					if(direction.magnitude*sign>=playerDistance)
						position--;
				}
				if(_currentPosition!=position)
				{
					_currentPosition=position;
					ChangedRacePosition();
				}
			}
		}
	}
	private bool CheckUpNormal(Transform target ,float maxAngle)
	{
		// DeltaAngle gives the roll in the range -180..180. For example, z=350 reads as 10 and
		// passes a 40 limit, while z=60 reads as -60 and fails.
		float rotValue=Mathf.DeltaAngle(target.eulerAngles.z,0);
		if (rotValue > maxAngle || rotValue < -maxAngle)
		{
			return false;
		}
		else
			return true;
	}
	
	private void ChangedRacePosition()
	{
		if(EventChangedRacePosition!=null)
			EventChangedRacePosition(_currentPosition);
	}

	void OnDrawGizmos()
	{
		Gizmos.color=Color.green;
		if(_endCutsceneStartPosition)
			Gizmos.DrawSphere(_endCutsceneStartPosition.position,1.1f);
		if(_endCutsceneEndPosition)
			Gizmos.DrawSphere(_endCutsceneEndPosition.position,1.1f);
		if(_endCutsceneCameraPosition)
			Gizmos.DrawIcon( _endCutsceneCameraPosition.position,"Camera");
	}

	/// <summary>
	/// Expects six vectors in the order built by MissionObjective.PositionCameras: start position,
	/// start euler angles, end position, end euler angles, camera position, and a camera forward
	/// direction rather than angles.
	/// </summary>
	private void RepositionCutscene(List<Vector3> positions)
	{
		_endCutsceneStartPosition.position=positions[0];
		_endCutsceneStartPosition.eulerAngles=positions[1];
		_endCutsceneEndPosition.position=positions[2];
		_endCutsceneEndPosition.eulerAngles=positions[3];
		_endCutsceneCameraPosition.position=positions[4];
		_endCutsceneCameraPosition.forward=positions[5];
	}
}
