// Flight kit helper: finds the Rigidbody and Aircraft a part acts on (on its object or its parents) and whether it may act now.
using UnityEngine;

internal static class FlightParts
{
	internal static Rigidbody Body(Component part, ref Rigidbody cache)
	{
		if (cache == null)
		{
			cache = part.GetComponentInParent<Rigidbody>();
		}
		return cache;
	}

	internal static Aircraft Aircraft(Component part, ref Aircraft cache)
	{
		if (cache == null)
		{
			cache = part.GetComponentInParent<Aircraft>();
		}
		return cache;
	}

	internal static bool Active(Rigidbody body, Aircraft aircraft)
	{
		return body != null && !body.isKinematic && (aircraft == null || aircraft.ControlEnabled);
	}

	internal static bool OnGround(Rigidbody body, Aircraft aircraft)
	{
		return Active(body, aircraft) && aircraft != null && aircraft.Grounded;
	}
}
