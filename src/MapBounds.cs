/*
 * Watches a target transform each frame and raises EventOutOfBounds once when it leaves the
 * serialized box, then EventBackToBounds once when it re-enters. Nothing is checked until
 * SetTarget supplies a transform.
 */
using UnityEngine;
using System;

public class MapBounds : MonoBehaviour
{
	[SerializeField]
	private Bounds _mapBounds ;
	public Action EventOutOfBounds;
	public Action EventBackToBounds;

	private Transform _airplaneTransform;

	private bool _insideTriggered=false;
	private bool _outsideTriggered=false;

	public void SetTarget(Transform target)
	{
		_airplaneTransform = target;
	}

	void Update()
	{
		if (_airplaneTransform == null)
			return;
		if(_mapBounds.Contains(_airplaneTransform.position))
		{
			// _outsideTriggered latches the state, so each event fires only on the transition and
			// not on every frame.
			if(_outsideTriggered)
			{
				_outsideTriggered=false;
				if( EventBackToBounds!=null)
					EventBackToBounds();
			}
		}else
		{
			if(!_outsideTriggered)
			{
				_outsideTriggered=true;
				if( EventOutOfBounds!=null)
					EventOutOfBounds();
			}
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.DrawWireCube(_mapBounds.center,_mapBounds.size);
	}
}
