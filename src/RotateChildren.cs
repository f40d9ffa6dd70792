/*
 * Swings every child about _axis between two angles, easing toward a target factor set through
 * Rotate. Each child keeps its starting rotation as a base.
 */
using UnityEngine;

public class RotateChildren : MonoBehaviour 
{
    [SerializeField]
    private Vector3 _axis;

    [SerializeField]
    private float _angleMin;

    [SerializeField]
    private float _angleMax;

    [SerializeField]
    private float _speed = 1f;

    private Quaternion[] _rotation;

    private float _currentFactor;
    private float _targetFactor;

    private void Awake()
    {
        // Indices follow child order at Awake, so children added later have no stored base.
        _rotation = new Quaternion[transform.childCount];

        int i = 0;
        foreach( Transform child in transform )
        {
            _rotation[i++] = child.localRotation;
        }
    }

    public float Rotate
    {
        set
        {
            _targetFactor = Mathf.Clamp01(value);
        }
    }

    private void Update()
    {
        // One easing step a frame, shared by all children: with speed 1 and delta 0.02 it covers 2% of
        // the remaining gap.
        _currentFactor = Mathf.Lerp(_currentFactor, _targetFactor, GameTime.DeltaTime * _speed);
        float angle = Mathf.LerpAngle(_angleMin, _angleMax, _currentFactor);
        int i = 0;
        foreach( Transform child in transform )
        {
            // The angle is applied on top of the stored base rotation.
            child.localRotation = _rotation[i++] * Quaternion.AngleAxis(angle, _axis);
        }
    }
}
