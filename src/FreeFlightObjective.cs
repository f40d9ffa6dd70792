/*
 * Runs a passenger shuttle between two mission spots. Passengers board at the origin in loads of
 * up to the airplane's capacity and are delivered on landing at the destination, until
 * ProgressTotal have arrived. Start must run before landings count, and Stop unhooks the objective
 * from both spots' landing events. MissionSpot points at where the airplane should go next.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FreeFlightObjective
{
	/// <summary>
	/// Shared by all objectives, so the first one created gets Number 1001.
	/// </summary>
	private static int _lastNumber = 1000;

	public event Action CompletedEvent;
	public event Action<int, int> ProgressEvent;
	public event Action<int> ProgressPrepareEvent;

	private PassengersObjectiveSave _save;
	private MissionSpot _from;
	private MissionSpot _to;
	private int _capacity;
	private int _onBoard;

	public int Number { get; private set; }
	public MissionSpot MissionSpot { get; private set; }
	public bool IsProgressMission { get; private set; }
	public int ProgressPartial { get; private set; }
	public int ProgressTotal { get; private set; }
	public float TimeLimit { get { return _save._timeLimit; } }
	public float RemainingTime { get; set; }

	public FreeFlightObjective(PassengersObjectiveSave save, MissionSpot from, MissionSpot to)
	{
		_save = save;
		_from = from;
		_to = to;
		// At least 1, so a load is never empty while passengers remain.
		_capacity = Mathf.Max(1, App.User.SelectedAirplane.PassengersCapacity);
		Number = ++_lastNumber;
		MissionSpot = to;
		IsProgressMission = save._passengers > 0;
		ProgressTotal = save._passengers;
		RemainingTime = save._timeLimit;
	}

	public void Start()
	{
		_from.LandedSpotEvent += Landed;
		_to.LandedSpotEvent += Landed;
		RemainingTime = TimeLimit;
		Board();
	}

	public void Stop()
	{
		_from.LandedSpotEvent -= Landed;
		_to.LandedSpotEvent -= Landed;
	}

	private void Board()
	{
		_onBoard = Mathf.Min(_capacity, ProgressTotal - ProgressPartial);
		MissionSpot = _to;
		if (ProgressPrepareEvent != null && _onBoard > 0)
		{
			ProgressPrepareEvent(_onBoard);
		}
	}

	private void Landed(MissionSpot spot)
	{
		// Example: 7 passengers with capacity 3 gives loads of 3, 3 and 1 over three round trips,
		// completing on the third delivery. With no passengers, the first landing at the
		// destination delivers 0 and completes at once, since 0 >= 0.
		if (spot == _to && (_onBoard > 0 || !IsProgressMission))
		{
			int delivered = _onBoard;
			ProgressPartial += _onBoard;
			_onBoard = 0;
			MissionSpot = _from;
			if (IsProgressMission && ProgressEvent != null)
			{
				ProgressEvent(delivered, ProgressTotal - ProgressPartial);
			}
			if (ProgressPartial >= ProgressTotal && CompletedEvent != null)
			{
				CompletedEvent();
			}
		}
		else if (spot == _from && _onBoard == 0)
		{
			Board();
		}
	}

	public Vector3 MapPosition()
	{
		return MissionSpot.transform.position;
	}

	public int GetReward()
	{
		return _save._reward;
	}

	public PassengersObjectiveSave Save()
	{
		return _save;
	}

	public string Description()
	{
		return string.Format(Localization.Get("FreeFlightMissionDescription"), ProgressTotal, _to.SpotName, GetReward());
	}

	public List<RadioMsg> RadioMessages()
	{
		List<RadioMsg> messages = new List<RadioMsg>();
		RadioMsg msg = ScriptableObject.CreateInstance<RadioMsg>();
		msg.Init(string.Format(Localization.Get("FreeFlightMissionRadioMessage"), ProgressTotal, _to.SpotName), 10f, false, true, false, true);
		messages.Add(msg);
		return messages;
	}
}
