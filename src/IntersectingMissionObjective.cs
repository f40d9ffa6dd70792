/*
 * Completes a mission objective once a point on a second object has spent a set total time inside
 * a collider's bounds. Each Update calls SphereIntersection, which tests the point, sets
 * Intersecting, attaches an optional fuel cable and starts an optional people crossing. The timer
 * grows by GameTime.DeltaTime only while inside and is not reset on leaving, so time adds up
 * across visits. Activate subscribes StartPassing to the crossing's finish event, which releases
 * the cable once the point is outside.
 */
using UnityEngine;

public class IntersectingMissionObjective : MissionObjective
{
    [SerializeField]
    private Collider _object1;
    [SerializeField]
    private Transform _object2;
    [SerializeField]
    private float _timeNeeded;
    [SerializeField]
    private FuelCable _cable;
    [SerializeField]
    private PeoplePassing _peoplePassing;
    private float _completionTimer;
    private bool _intersecting;
    private Vector3 _offset;

    public bool Intersecting { get { return _intersecting; } }

    public override void Activate()
    {
        base.Activate();
        if (_peoplePassing)
            _peoplePassing.EventFinishedCrossing += StartPassing;
    }

    protected override void Update()
    {
        base.Update();
        if (!Active || Completed) return;
        if (SphereIntersection())
        {
            _completionTimer += GameTime.DeltaTime;

            if (_completionTimer >= _timeNeeded)
            {
                PositionCameras();
                NotifyCompleted(0f);
            }
        }
    }

    private bool SphereIntersection()
    {
        // With no second object set, the airplane is used, and the point sits half its length
        // ahead of its position; the offset is computed once from the orientation at that moment.
        if (_object2 == null)
        {
            _object2 = _airplane.transform;
            _offset = _object2.forward * _airplane.GetLength() * 0.5f;
        }
        Vector3 position = _object2.position + _offset;
        Vector3 max = _object1.bounds.max;
        Vector3 min = _object1.bounds.min;
        // Point-in-box test against the collider's axis-aligned world bounds, with the edges
        // counting as inside.
        if (position.x <= max.x && position.x >= min.x &&
            position.y <= max.y && position.y >= min.y &&
            position.z <= max.z && position.z >= min.z)
        {
            _intersecting = true;
            if (_cable)
            {
                if (_cable.Target == null)
                    _cable.Target = _object2;
                if (!_cable.Attach)
                    _cable.Attach = true;
            }
            // This runs every frame while inside, so StartCrossing is set again on each frame.
            if (_peoplePassing)
                StartPassing();
            return true;
        }
        _intersecting = false;
        // With a crossing, the cable stays attached here and is released only by StartPassing when
        // the crossing finishes.
        if (_peoplePassing)
            return false;
        if (_cable && _cable.Attach)
            _cable.Attach = false;
        return false;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        if (_object2)
            Gizmos.DrawSphere(_object2.position + _offset, 2);
    }

    public override float GetProgress()
    {
        // Example: 1.5 s inside with _timeNeeded 3 gives 0.5, and the result is capped at 1.
        return Mathf.Min(_completionTimer / _timeNeeded, 1f);
    }

    private void StartPassing()
    {
        if (_intersecting)
        {
            _peoplePassing.End = _object2;
            _peoplePassing.StartCrossing = true;
        }
        else if (_cable && _cable.Attach)
            _cable.Attach = false;
    }
}
