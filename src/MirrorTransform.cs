/*
 * Copies another transform's world position, rotation or active state (the last onto this object's
 * children) each frame, as chosen by the flags. Start applies the first copy at once.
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
			// The children take the target's active state: this object stays active, so its Update keeps following.
			foreach (Transform child in transform) {
				if(child.gameObject.activeSelf != _transform.gameObject.activeInHierarchy) {
					child.gameObject.SetActive(_transform.gameObject.activeInHierarchy);
					Debug.Log ("aaa");
				}
			}
		}
	}
}
