// Stand-in for the Exploder mesh-explosion component: inert; RestoreBodies does nothing.
using UnityEngine;

public class Exploder : MonoBehaviour
{
	public void RestoreBodies()
	{
	}
}
