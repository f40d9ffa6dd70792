/*
 * Sorts the distance between a chaser and a target transform into Good, TooClose, TooFar or Fail
 * bands. Calculate also hands back the raw distance.
 */
using UnityEngine;

public class FollowAirplaneTracker
{
    public enum State
    {
        TooFar,
        TooClose,
        Good,
        Fail
    }

    private Transform _chaser;
    private Transform _target;
    private float _minDistance;
    private float _maxDistance;
    private float _toleranceNear;
    private float _toleranceFar;

    public FollowAirplaneTracker(Transform chaser, Transform target, float minDistance, float maxDistance,
        float toleranceNear, float toleranceFar)
    {
        _chaser = chaser;
        _target = target;
        _minDistance = minDistance;
        _maxDistance = maxDistance;
        _toleranceNear = toleranceNear;
        _toleranceFar = toleranceFar;
    }

    /// <summary>
    /// With min 50, max 200, near tolerance 10 and far tolerance 20: above 200 is Fail, above 180
    /// is TooFar, below 50 is Fail, below 60 is TooClose, and 60 to 180 is Good. Exactly 200 gives
    /// TooFar. The far band is tested first, so if the bands overlap the far result wins.
    /// </summary>
    public State Calculate(out float distance)
    {
        distance = Vector3.Distance(_chaser.position, _target.position);

        State result = State.Good;
        if (distance > _maxDistance - _toleranceFar)
        {
            if (distance > _maxDistance)
                result = State.Fail;
            else
                result = State.TooFar;
        }
        else if (distance < _minDistance + _toleranceNear)
        {
            if (distance < _minDistance)
                result = State.Fail;
            else
                result = State.TooClose;
        }

        return result;
    }

    public Vector3 GetTargetPosition()
    {
        return _target.position;
    }

    public Transform GetTarget()
    {
        return _target;
    }
}
