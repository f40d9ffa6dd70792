/*
 * Holds per-point data for a Track: a roll angle in degrees that Track blends between neighbours,
 * and a speed factor.
 */
using UnityEngine;

public class TrackControlPoint : MonoBehaviour {
    
    [SerializeField]
    private float                   _angle;
    [SerializeField]
    private float                   _speedFactor = 1.0f;
    
    public float Angle
    {
        get
        {
            return _angle;
        }
    }
    
    public float SpeedFactor
    {
        get
        {
            return _speedFactor;
        }
    }
}
