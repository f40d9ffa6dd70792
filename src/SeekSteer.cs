using UnityEngine;

public class SeekSteer : MonoBehaviour {

    [SerializeField]
    private Track _track;

	public float waypointRadius = 1.5f; //distance to call a way point reached
	public float damping = .1f; //how fast to face the heading, larger = quicker
	public float speed = 2.0f; //units to move per second
	public bool faceHeading = true; //transform should face the heading
	public bool loop = false;
	
	private Vector3[] waypoints; //store waypoints
	private Vector3 currentHeading; //the current heading of the ship, local x
	private Vector3 targetHeading; //desired heading to target way point
	private int targetwaypoint; //store the index of the targeted waypoint
	private Transform xform; //store a local reference to transform
	private bool useRigidbody; //true if using a rigidbody
	private Rigidbody rigidmember;//store a reference to that rigidbody
	
	/***********************
	 * start - called at the first available frame before Update() or Fixed_Update()
	 * initialize to for Update()
	 */
	void Start () {
        waypoints = _track.GetPath();
		xform = transform; //a little faster
		currentHeading = xform.forward; //start out the way we are facing
		
		if(waypoints.Length <= 0) {
			Debug.Log("No waypoints on " + name);
			enabled = false;
		}
			
		//start on the target waypoint
		targetwaypoint = 0;
		
		//set 'useRigidbody', true if there is a rigidbody and false if there isn't
		//moving code will determine whether to use the rigidbody or move the transform
		if(rigidbody != null){
			useRigidbody = true;
			rigidmember = rigidbody;	
		}
		else {
			useRigidbody = false;	
		}
	}
	
	/***********************
	 * fixedUpdate - called at the end of the physics loop
	 * physics related movements should be placed here to
	 * prevent odd behavior when rigidbodies haven't had a chance
	 * to get physics information
	 */
	void FixedUpdate () {
		
		//desired heading is the vector that points from our position to the target waypoint
		targetHeading = waypoints[targetwaypoint] - xform.position;
		
		//lerp the current heading to the desired for smooth turning
		currentHeading = Vector3.Lerp(currentHeading, targetHeading, damping * Time.deltaTime);
	}
		
	/***********************
	 * Update - called once per frame
	 * most updates should be placed here
	 */
	void Update () {
		
		
		//should we use the rigidbody?
		if(useRigidbody){
			//units from the rigidbody based on speed
			rigidmember.velocity = currentHeading * speed;
		}
		else {
			//units to move this frame by transform
			xform.position += currentHeading * Time.deltaTime * speed;	
		}
		
		//now, make the object face the heading
		if (faceHeading) {

			xform.LookAt( xform.position + currentHeading);
		}
			
		//check distance to target
		if (Vector3.Distance(xform.position, waypoints[targetwaypoint]) <=  waypointRadius) {
			
			//set current waypoint to next
			targetwaypoint++;
			
			//if we are going to far, reset to 0, or disable
			if(targetwaypoint >= waypoints.Length){
				targetwaypoint = 0;
				if(loop == false){
					enabled = false;
				}
			}
		}
	}
}
