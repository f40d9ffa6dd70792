/*
 * A drop-target mission zone. While the objective is active, a collider with the matching tag
 * entering it makes the parent Airplane enter the zone with the payload and a DropZone built from
 * this capsule. The objective also subscribes to that airplane's drop event. Leaving the zone
 * unsubscribes and exits, and a drop while active positions the cameras and completes the
 * objective.
 */
using UnityEngine;

public class DropMissionObjective : MissionObjective {

    /// <summary>
    /// Maps horizontal distance from the zone center to 0 to 1: 0 inside the inner radius, 1 at or
    /// beyond the outer radius, and linear in between.
    /// </summary>
    public class DropZone
    {
        private float _innerZoneRadius;
        private float _outerZoneRadius;
        private Vector2 _zoneCenter;

        public DropZone(float innerZoneRadius, float outerZoneRadius, Vector2 zoneCenter)
        {
            _innerZoneRadius = innerZoneRadius;
            _outerZoneRadius = outerZoneRadius;
            _zoneCenter = zoneCenter;
        }

        /// <summary>
        /// With an inner radius of 2 and an outer radius of 10, a point 6 away gives (6 − 2) / 8 =
        /// 0.5.
        /// </summary>
        public float DistanceFactor(Vector2 pos)
        {
            float d = Vector2.Distance(pos, _zoneCenter) - _innerZoneRadius;
            var factor = d / (_outerZoneRadius - _innerZoneRadius);
            return Mathf.Clamp01(factor);
        }
    }

    [SerializeField]
    private string _coliderTag;

    [SerializeField]
    private DropObject _dropObject;

    [SerializeField]
    private float _dropsInterval;

    [SerializeField]
    private int _numberOfObjects;

    private string _tag;
    private DropZone _dropZone;

	[SerializeField]
	private float _tolerance = 0.2f;

    public float DropsInterval { get { return _dropsInterval; } }

    public int NumberOfObjects { get { return _numberOfObjects; } }

    readonly string AirplaneColiderTag = "AirplaneBody";
    
    void Awake()
    {
        // An empty or null _coliderTag falls back to the AirplaneBody tag.
        _tag = !string.IsNullOrEmpty(_coliderTag) ? _coliderTag : AirplaneColiderTag;
        var collider = GetComponent<CapsuleCollider>();

		// The inner radius is the collider radius times _tolerance, so radius 10 with the default
		// 0.2 gives 2. The center adds the capsule's local x/z offset straight onto the world
		// position.
		_dropZone = new DropZone( 
        	collider.radius * _tolerance,                                    //accuracy zone
        	collider.radius,                                                        //outer zone
            new Vector2(collider.center.x + collider.transform.position.x,
			collider.center.z + collider.transform.position.z)    //target zone center
        );
    }

	void OnTriggerEnter(Collider collider)
    {
        if (!Active || Completed || collider.tag != _tag)
            return;
    
        var airplane = NGUITools.FindInParents<Airplane>(collider.gameObject);
        airplane.EventObjectDropped += ObjectDropped;
        airplane.EnterDropZone(_dropObject, _dropZone);
    }

    void OnTriggerExit(Collider collider)
    {
        // No Active check here, so the handler added on entry is always removed on exit, even
        // after completion.
        if(collider.tag != _tag)
            return;

        var airplane = NGUITools.FindInParents<Airplane>(collider.gameObject);
        airplane.EventObjectDropped -= ObjectDropped;
        airplane.ExitDropZone();
    }

    public void ObjectDropped(DropObject dropObject)
    {
        if (!Active || Completed)
            return;

		PositionCameras ();

        // Passes 3 to NotifyCompleted, while the other objectives here pass 0.
        NotifyCompleted(3f);
    }
}
