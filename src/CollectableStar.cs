/*
 * A collectible that reacts once to the airplane body. It raises OnStarCollected, then glides
 * toward a point ahead of the collider while shrinking, and deactivates itself on arrival.
 */
using UnityEngine;

[RequireComponent (typeof(SphereCollider))]
public class CollectableStar : MonoBehaviour
{
	public System.Action<CollectableStar> OnStarCollected;
	
	Transform _targetTransform;
    float _moveFactor;
	Vector3 _startPosition;
    bool _movetoTarget;
	
	bool _active;
	
	readonly string AirplanecolliderTag = "AirplaneBody";
	
	void Awake()
	{		
		_active = true;
	}
	
	void OnTriggerEnter(Collider collider)
	{
		if (!_active)
			return;
		
		if (collider.tag != AirplanecolliderTag)
			return;
		
		_active = false;
	
		MoveToTarget(collider.transform);

		if (OnStarCollected != null) 
		{
			OnStarCollected(this);
		}
	}

	public void MoveToTarget(Transform targetTransform) 
	{
		// Calls made while a move is already running are ignored, so the start point and target
		// stay fixed for that move.
		if(_movetoTarget == false)
		{
			_targetTransform = targetTransform;
			_startPosition = transform.position;
			_moveFactor = 0;
			_movetoTarget = true;
		}
	}

	void Update() 
	{
		if(_movetoTarget)
		{
			// Scale shrinks as the move progresses but never goes below 0.2; it uses the factor
			// from before this frame's increment.
			float scale = Mathf.Clamp( 1 - _moveFactor, 0.2f, 1);
			
			// The target is recomputed every frame 4 units ahead of the target's forward, so the
			// star chases a moving airplane. The factor grows by twice the game delta inside the
			// call, so the flight takes about half a second of game time.
			transform.position = Vector3.Slerp( 
				_startPosition, 
				_targetTransform.position + _targetTransform.forward*4, 
				_moveFactor += GameTime.DeltaTime*2
			);
			
			transform.localScale = new Vector3(scale, scale, scale);          
			
			if( _moveFactor >= 1)
			{
				_movetoTarget = false;
				gameObject.SetActive(false);
			}   
		}
	}
}
