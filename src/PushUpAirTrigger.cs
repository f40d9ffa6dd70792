/*
 * Acts as an updraft zone: while an airplane body collider stays inside, its body object is lifted
 * each physics step. Entering or leaving is reported through events after a half-second delay.
 * PlaceRandom moves the zone to a random spot above terrain or water.
 */
using UnityEngine;

public class PushUpAirTrigger : MonoBehaviour 
{
    [SerializeField] private int _id;
    [SerializeField] private float _force;

    public System.Action EventEnterAirCurrent;
    public System.Action EventExitAirCurrent;

    public enum TriggerState
    {
        None,
        Enter,
        Exit
    }

    public int Id { get { return _id; } }

    private readonly string AirplanecolliderTag = "AirplaneBody";

    private TriggerState _state;
    private float _changedStateTimer;
    private bool _changed;
    private GameObject _parent;
    private int _layerMask;

    private void Awake()
    {
        // The mask is built in Awake, so PlaceRandom relies on Awake having run.
        _layerMask = LayerMask.GetMask("Terrain", "Water");
    }

    private void Start()
    {
        _state = TriggerState.None;
    }

    private void OnTriggerStay(Collider collider)
    {
        if (collider.tag == AirplanecolliderTag) 
        {
            // The lifted object is looked up on the first contact and kept for every later one.
            if (_parent == null)
            {
                _parent = FindParentWithRigidBody(collider.gameObject);
            }

            // Translate uses the object's own axes, so the lift is _force units per second along
            // its local up.
            _parent.transform.Translate(Vector3.up * _force * Time.deltaTime);
        }
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (AirplanecolliderTag != collider.tag)
            return;
        _changed = true;
        _state = TriggerState.Enter;
    }

    private void OnTriggerExit(Collider collider)
    {
        if (AirplanecolliderTag != collider.tag)
            return;
        _changed = true;
        _state = TriggerState.Exit;
    }

    private void Update()
    {
        // A new enter or exit does not reset the timer, so if both happen within half a second,
        // only the latest state's event fires.
        if (_changed && _changedStateTimer < .5f)
        {
            _changedStateTimer += GameTime.DeltaTime;
            if (_changedStateTimer >= .5f)
            {
                _changed = false;
                _changedStateTimer = 0;
                if (_state == TriggerState.Enter)
                {
                    if(EventEnterAirCurrent != null)
                        EventEnterAirCurrent();
                }
                else if (_state == TriggerState.Exit)
                {
                    if(EventExitAirCurrent != null)
                        EventExitAirCurrent();
                }
            }
        }
    }

    /// <summary>
    /// Climbs from the collider's parent to the first ancestor with a rigidbody. If there is none,
    /// returns the hierarchy root.
    /// </summary>
    private GameObject FindParentWithRigidBody(GameObject child)
    {
        var parent = child.transform.parent;
        while (parent != null)
        {
            if (parent.rigidbody)
            {
                return parent.gameObject;
            }
            parent = parent.parent;
        }
        return child.transform.root.gameObject;
    }
	
    public void PlaceRandom()
    {
        // Integer Range excludes the maximum, so x and z fall in -15000..14999.
        int x = UnityEngine.Random.Range(-15000, 15000);
        int z = UnityEngine.Random.Range(-15000, 15000);

        RaycastHit hit = new RaycastHit();
        Ray r = new Ray(new Vector3(x, 10000f, z), -Vector3.up);

        // Casts straight down from height 10000; if nothing is hit, the zone stays where it was.
        if (Physics.Raycast(r, out hit, Mathf.Infinity, _layerMask))
        {
            Vector3 position = hit.point;
            position.y += UnityEngine.Random.Range(50f, 400f);
            this.transform.position = position;
        }
    }
}
