/*
 * A one-shot trigger that raises OnEnterCheckpoint the first time a collider tagged AirplaneBody
 * enters it; _active is cleared first, so any later entry is ignored.
 */
using UnityEngine;

public class CheckpointTrigger : MonoBehaviour
{
	public System.Action<CheckpointTrigger> OnEnterCheckpoint;

	[SerializeField]
	int _id;

	bool _active;

	readonly string AirplanecolliderTag = "AirplaneBody";

	public int Id { get { return _id; } }

	void Awake()
	{		
		_active = true;
	}

	void OnTriggerEnter(Collider collider)
	{
		if(!_active)
			return;
		
		if (collider.tag != AirplanecolliderTag)
			return;
		
		_active = false;
		
		if (OnEnterCheckpoint != null) 
		{
			OnEnterCheckpoint(this);
		}
	}
}
