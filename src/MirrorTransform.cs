/*
 * Copies another transform's world position, rotation or active state each frame, as chosen by the
 * flags. Start applies the first copy at once.
 */
using UnityEngine;

public class MirrorTransform : MonoBehaviour {
	[SerializeField]
	private Transform 	_transform;

	[SerializeField]
	private bool 		_position;

	[SerializeField]
	private bool 		_rotation;
	
	[SerializeField]
	private bool 		_activeState;

	void Start () 
	{
		Mirror ();
	}
	
	void Update () 
	{
		Mirror ();
	}

	private void Mirror()
	{
		if (_position) {
			transform.position = _transform.position;
		}
		
		if (_rotation) {
			transform.rotation = _transform.rotation;
		}

		if (_activeState) {
			// Once this object is inactive its own Update stops, so it cannot reactivate itself.
			if(this.transform.gameObject.activeInHierarchy != _transform.gameObject.activeInHierarchy) {
				this.transform.gameObject.SetActive(_transform.gameObject.activeInHierarchy);
				Debug.Log ("aaa");
			}
		}
	}
}
