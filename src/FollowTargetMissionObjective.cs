/*
 * Holds the target and the same min, max and tolerance distances that FollowAirplaneTracker takes.
 * It completes when a collider with the target's tag enters its trigger, or when the base
 * countdown runs out.
 */
using UnityEngine;

public class FollowTargetMissionObjective : MissionObjective
{
    [SerializeField]
    Transform _target;
    [SerializeField]
    float _minDistance;
    [SerializeField]
    float _maxDistance;
    [SerializeField]
    float _toleranceNear;
    [SerializeField]
    float _toleranceFar;

    public Transform Target { get { return _target; } }
    public float MinDistance { get { return _minDistance; } }
    public float MaxDistance { get { return _maxDistance; } }
    public float ToleranceNear { get { return _toleranceNear; } }
    public float ToleranceFar { get { return _toleranceFar; } }

    void OnTriggerEnter(Collider collider)
    {
        // Matches by the target's tag, so any object sharing that tag completes it.
        if (!Active || Completed || collider.tag != _target.tag)
            return;

        NotifyCompleted(0);
    }

    protected virtual void Update()
    {
        if (!Active || Completed)
            return;

        if (_countDown)
        {
            // Subtracts before comparing, then clamps to zero and clears the flag, so completion
            // fires once when the time runs out.
            if ((_remaningTime -= GameTime.DeltaTime) <= 0)
            {
                _remaningTime = 0;
                _countDown = false;
                NotifyCompleted(0);
            }
        }
    }
}
