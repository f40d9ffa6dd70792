/*
 * Marks a circular landing zone, tracks one airplane against it and generates passenger objectives
 * to other spots. Init must run first, because it binds the airplane that Update and GetObjectives
 * use. Update raises one LandedSpotEvent per visit and one LeaveSpotEvent when the airplane flies
 * out of the radius. FreeFlightObjective listens for these events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MissionSpot : MonoBehaviour
{
	public enum SpotPlaceType
	{
		Ground,
		Water,
	}

	public enum MissionType
	{
		None,
		Coin,
	}

	[SerializeField]
	private string _spotName;
	[SerializeField]
	private SpotPlaceType _spotType;
	[SerializeField]
	private float _maxWingSpan;
	[SerializeField]
	private Transform _airplaneSpawnPoint;
	[SerializeField]
	private MissionType _missionType = MissionType.Coin;
	[SerializeField]
	private float _radius = 150f;
	[SerializeField]
	private List<MissionSpot> _destinations = new List<MissionSpot>();
	[SerializeField]
	private int _rewardPerPassenger = 20;
	[SerializeField]
	private float _secondsPerKilometer = 60f;

	private Airplane _airplane;
	private bool _landed;

	public event Action<MissionSpot> LandedSpotEvent;
	public event Action<MissionSpot> LeaveSpotEvent;

	public string SpotName { get { return _spotName; } }
	public SpotPlaceType SpotType { get { return _spotType; } }
	public float MaxWingSpan { get { return _maxWingSpan; } }
	public Transform AirplaneSpawnPoint { get { return _airplaneSpawnPoint; } }
	public MissionType CurrentType { get; private set; }

	public void Init(Airplane airplane)
	{
		_airplane = airplane;
		// Starting inside counts as already landed, so spawning on the spot raises no landing
		// event.
		_landed = IsInside(airplane.Position);
		CurrentType = _missionType;
	}

	public void ClearMission()
	{
		CurrentType = MissionType.None;
	}

	public bool IsInside(Vector3 position)
	{
		Vector3 offset = position - transform.position;
		// Height is ignored: only the horizontal distance to the centre is compared with _radius.
		offset.y = 0;
		return offset.magnitude <= _radius;
	}

	private void Update()
	{
		if (_airplane == null)
		{
			return;
		}
		bool inside = IsInside(_airplane.Position);
		if (!_landed && inside && _airplane.GetCurrentState() == Airplane.State.Landed)
		{
			_landed = true;
			if (LandedSpotEvent != null)
			{
				LandedSpotEvent(this);
			}
		}
		else if (_landed && !inside)
		{
			_landed = false;
			CurrentType = _missionType;
			if (LeaveSpotEvent != null)
			{
				LeaveSpotEvent(this);
			}
		}
	}

	public List<FreeFlightObjective> GetObjectives()
	{
		List<FreeFlightObjective> objectives = new List<FreeFlightObjective>();
		int capacity = App.User.SelectedAirplane.PassengersCapacity;
		if (capacity <= 0)
		{
			return objectives;
		}
		foreach (MissionSpot destination in _destinations)
		{
			// Skips a destination whose wingspan limit is below the airplane's, or whose water or
			// ground type differs from the airplane's unless the airplane is amphibious.
			if (destination.MaxWingSpan < _airplane.GetWingSpan() || (destination.SpotType == SpotPlaceType.Water) != App.User.SelectedAirplane.IsWater && !App.User.SelectedAirplane.IsAmphibius)
			{
				continue;
			}
			// Range with int arguments excludes 4, so a job is one to three full loads. Example
			// with the default rates, capacity 4, a roll of 2 and 3 km: 8 passengers, a reward of
			// 8 × 20 + 30 = 190, and a time limit of max(60, 3 × 60 × 8 / 4 × 2) = 720 s.
			int passengers = capacity * UnityEngine.Random.Range(1, 4);
			float kilometers = Vector3.Distance(transform.position, destination.transform.position) / 1000f;
			PassengersObjectiveSave save = new PassengersObjectiveSave();
			save._from = _spotName;
			save._to = destination.SpotName;
			save._passengers = passengers;
			save._reward = passengers * _rewardPerPassenger + Mathf.RoundToInt(kilometers * 10f);
			save._timeLimit = Mathf.Max(60f, kilometers * _secondsPerKilometer * passengers / capacity * 2f);
			objectives.Add(new FreeFlightObjective(save, this, destination));
		}
		return objectives;
	}

	public List<FreeFlightObjective> RestoreObjectives(List<PassengersObjectiveSave> saved, FreeFlightController controller)
	{
		List<FreeFlightObjective> objectives = new List<FreeFlightObjective>();
		foreach (PassengersObjectiveSave save in saved)
		{
			// Destinations are looked up by name, and a save whose destination name does not
			// resolve is dropped. The origin is always this spot, whatever the save records.
			MissionSpot destination = controller.GetMissionSpot(save._to);
			if (destination != null)
			{
				objectives.Add(new FreeFlightObjective(save, this, destination));
			}
		}
		return objectives;
	}
}
