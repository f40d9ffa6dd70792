/*
 * On Start, waits _delay seconds of scaled time and then sets _gameObject active or inactive.
 */
using UnityEngine;
using System.Collections;

public class SetActiveDelay : MonoBehaviour 
{
	[SerializeField]
	private GameObject 	_gameObject;

	[SerializeField]
	private float 		_delay;

	[SerializeField]
	private bool 		_active;

	void Start () 
	{
		ActiveDelay (_gameObject, _active, _delay);
	}

	private void ActiveDelay (GameObject target , bool active , float delay)
	{
		// The coroutine runs on this component, so disabling or destroying it first cancels the
		// switch.
		StartCoroutine( SetActiveDelayCoroutine(target, active, delay) );
	}

	private IEnumerator SetActiveDelayCoroutine(GameObject target, bool active, float delay) 
	{
			yield return new WaitForSeconds (delay);
			target.SetActive (active);
	}

}
