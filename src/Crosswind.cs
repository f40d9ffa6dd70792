/*
 * Inspector-set crosswind data: an intensity limited to 0 to 1 and a transform giving its
 * direction, exposed read-only.
 */
using UnityEngine;

public class Crosswind : MonoBehaviour 
{
    [SerializeField]
    [Range(0,1)]
    float _intensity;
	public float Intensity { get { return _intensity; } }

    [SerializeField]
    Transform _direction;
	public Transform Direction { get { return _direction; } }

}
