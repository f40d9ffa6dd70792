/*
 * Collects every PushUpAirTrigger beneath this object once at Start and offers bulk calls over
 * that fixed list, placing each at random or disabling them all.
 */
using UnityEngine;
using System.Collections.Generic;

public class PushUpAirCurrents : MonoBehaviour {
    private List<PushUpAirTrigger> _currents;

    public System.Action EventBalloonAquired;

	// Use this for initialization
	void Start ()
    {
        _currents = new List<PushUpAirTrigger>(GetComponentsInChildren<PushUpAirTrigger>());
	}
	
    public void PlaceCurrentsRandom()
    {
        // Call only after Start has run, since the list is null until then.
        for (int i = 0; i < _currents.Count; i++)
        {
            _currents[i].PlaceRandom();
        }
    }

    public void DeactivateAllCurrents()
    {
        for (int i = 0; i < _currents.Count; i++)
        {
            _currents[i].gameObject.SetActive(false);
        }
    }
}
