/*
 * Receives Unity collision enter, stay and exit callbacks and checks whether target is set, but
 * the branches do nothing.
 */
using UnityEngine;

public class ColiderForwardEvent : MonoBehaviour {
	public GameObject target;

	void OnCollisionEnter(Collision collision) 
	{
		if (target != null) 
		{
		}
	}

	void OnCollisionStay(Collision collision) 
	{
		if (target != null) 
		{
		}
	}

	void OnCollisionExit(Collision collision) 
	{
		if (target != null) 
		{
		}
	}
}
