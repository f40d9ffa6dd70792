/*
 * Holds serialized prefab, layer mask, spread and density settings and has no behaviour of its
 * own.
 */
using UnityEngine;

public class ObjectPlaceParameterHolder : MonoBehaviour
{
	public GameObject[] prefabs;
	public LayerMask layerMask;
    public float spread;
    public int density;
}
