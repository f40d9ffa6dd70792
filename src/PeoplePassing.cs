/*
 * Once StartCrossing is set, moves a person from this object to one unit above the End transform
 * over one second of game time. It then reports completion and attaches the person to End.
 */
using System;
using UnityEngine;

public class PeoplePassing : MonoBehaviour
{
    [SerializeField]
    private Transform _person;

    public Action EventFinishedCrossing;

    private Transform _end;
    private bool _startCrossing;
    private float _timer;

    public Transform End
    {
        get { return _end; }
        set { _end = value; }
    }

    public bool StartCrossing
    {
        get { return _startCrossing; }
        set { _startCrossing = value; }
    }

    private void Update()
    {
        if (StartCrossing)
        {
            // Adds the frame's game time to _timer and uses the total as the Lerp fraction. End
            // must be set before crossing starts.
            var pos = Vector3.Lerp(transform.position, _end.position + Vector3.up, _timer += GameTime.DeltaTime);
            _person.position = pos;
            if (_timer >= 1.0f)
            {
                _startCrossing = false;
                _timer = 0;
                if(EventFinishedCrossing != null)
                    EventFinishedCrossing();
                _person.transform.parent = _end;
            }
        }
    }
}
