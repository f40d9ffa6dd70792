// Flight kit helper: the base of the parts that act on the aircraft's Rigidbody (found on the part's object or its parents), and whether they may act now.
using UnityEngine;

public abstract class FlightPart : MonoBehaviour
{
	private Rigidbody _body;
	private Aircraft _aircraft;

	protected Rigidbody Body
	{
		get { return _body ?? (_body = GetComponentInParent<Rigidbody>()); }
	}

	protected Aircraft Aircraft
	{
		get { return _aircraft ?? (_aircraft = GetComponentInParent<Aircraft>()); }
	}

	protected bool Active
	{
		get { return Body != null && !Body.isKinematic && (Aircraft == null || Aircraft.ControlEnabled); }
	}

	protected bool OnGround
	{
		get { return Active && Aircraft != null && Aircraft.Grounded; }
	}
}
