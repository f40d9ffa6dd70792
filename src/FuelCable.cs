/*
 * Data only: a target transform and an attach flag.
 */
using UnityEngine;

public class FuelCable : MonoBehaviour
{
	[SerializeField]
	private Transform _target;

	public Transform Target { get { return _target; } set { _target = value; } }
	public bool Attach { get; set; }
}
