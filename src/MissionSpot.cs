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

	public event Action<MissionSpot> LandedSpotEvent;
	public event Action<MissionSpot> LeaveSpotEvent;

	public string SpotName { get { return _spotName; } }
	public SpotPlaceType SpotType { get { return _spotType; } }
	public float MaxWingSpan { get { return _maxWingSpan; } }
	public Transform AirplaneSpawnPoint { get { return _airplaneSpawnPoint; } }
	public MissionType CurrentType { get; private set; }

	public void Init(Airplane airplane)
	{
		throw new NotImplementedException();
	}

	public void ClearMission()
	{
		throw new NotImplementedException();
	}

	public List<FreeFlightObjective> GetObjectives()
	{
		throw new NotImplementedException();
	}

	public List<FreeFlightObjective> RestoreObjectives(List<PassengersObjectiveSave> saved, FreeFlightController controller)
	{
		throw new NotImplementedException();
	}
}
