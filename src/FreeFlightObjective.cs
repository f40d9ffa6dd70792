using System;
using System.Collections.Generic;
using UnityEngine;

public class FreeFlightObjective
{
	public event Action CompletedEvent;
	public event Action<int, int> ProgressEvent;
	public event Action<int> ProgressPrepareEvent;

	public int Number { get; private set; }
	public MissionSpot MissionSpot { get; private set; }
	public bool IsProgressMission { get; private set; }
	public int ProgressPartial { get; private set; }
	public int ProgressTotal { get; private set; }

	public void Start()
	{
		throw new NotImplementedException();
	}

	public void Stop()
	{
		throw new NotImplementedException();
	}

	public Vector3 MapPosition()
	{
		throw new NotImplementedException();
	}

	public int GetReward()
	{
		throw new NotImplementedException();
	}

	public List<RadioMsg> RadioMessages()
	{
		throw new NotImplementedException();
	}
}
