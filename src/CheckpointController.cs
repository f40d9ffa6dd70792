/*
 * Subscribes to every CheckpointTrigger found at Awake and keeps a short history of airplane
 * snapshots, newest at index 0. Init must run first because it binds the airplane and allocates
 * that history. Entering a checkpoint records it as the last one, turns it off unless it is an air
 * boost, saves a snapshot and raises OnEnterCheckpoint. Restores pick a snapshot by index or by
 * highest relative altitude.
 */
using UnityEngine;

public class CheckpointController : MonoBehaviour 
{
	CheckpointTrigger[] _checkpoints;

	/// <summary>
	/// History depth: the three most recent snapshots are kept.
	/// </summary>
	private int _snaps = 3;

	Airplane.AirplaneSnapshot[] _snapshots;
	Airplane _airplane;

	CheckpointTrigger _lastCheckpoint;

    public System.Action OnEnterCheckpoint;

	public void Init(Airplane airplane)
	{
		_airplane = airplane;
		_snapshots = new Airplane.AirplaneSnapshot[_snaps];

		for(int i = 0; i < _snaps; ++i)
			_snapshots[i] = null;
		
	}

	void Awake()
	{		
		
		// Only triggers that exist when Awake runs are found, so checkpoints spawned later never
		// report here.
		_checkpoints = FindObjectsOfType<CheckpointTrigger>();	
		foreach(CheckpointTrigger c in _checkpoints)
		{
			c.OnEnterCheckpoint += EnterCheckpoint;
		}
	}

	void EnterCheckpoint(CheckpointTrigger c)
	{
		_lastCheckpoint = c;

        // disable this checkpoint if is not PushUpAir (Air boost)
        if(c.GetComponent<PushUpAirTrigger>() == null)
            c.gameObject.SetActive(false);

        SaveCheckPoint();

        if (OnEnterCheckpoint != null)
            OnEnterCheckpoint();
        
	}

	[ContextMenu("SaveCheckpoint")]
	public void SaveCheckPoint()
	{
		if (_airplane != null) 
		{
		
			// Shifts the history one slot older and drops the oldest; with three slots [A, B, C]
			// becomes [new, A, B].
			for(int i = _snapshots.Length - 1; i > 0; --i)
				_snapshots[i] = _snapshots[i - 1];
			
			_snapshots[0] = _airplane.Snapshot();
		}
	}
	
	[ContextMenu("RestoreCheckpoint")]
	void RestoreLastCheckPointMenu()
	{
		RestoreLastCheckPoint();
	}

	public CheckpointTrigger RestoreLastCheckPoint(int selected = 0)
	{
		if (_airplane != null) 
		{
			// selected must be below the history length, and the camera is reset after the
			// airplane so it follows the restored pose.
			_airplane.RestoreSnapshot(_snapshots[selected]);

            _airplane.Aircraft.AircraftCamera.Reset();
		}

        return _lastCheckpoint;
	}

	public bool HasCheckpoint()
	{
		// Needs Init to have run, since the snapshot array is allocated there.
		return _snapshots[0] != null;
	}

    public CheckpointTrigger AutoRestore()
    {
        int autoSelected = 0;
        float relAlt = 0;

        // Only when two or more snapshots exist does it pick the one with the highest
        // RelativeAltitude; ties keep the newer one. For example, altitudes [5, 30, 12] select
        // index 1. If every altitude is zero or below, index 0 stays selected.
        if (_snapshots.Length > 1 && _snapshots[1] != null)
        {
            for(int i = 0; i < _snapshots.Length; ++i)
            {
                if (_snapshots[i] == null) continue;
                if (relAlt < _snapshots[i].RelativeAltitude)
                {
                    relAlt = _snapshots[i].RelativeAltitude;
                    autoSelected = i;
                }
            }
        }

        return RestoreLastCheckPoint(autoSelected);
    }

}
