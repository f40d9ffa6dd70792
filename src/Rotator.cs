/*
 * Spins an object about _rotationAxis at a fixed rate scaled by GameTime.DeltaTime, optionally
 * from a random start angle.
 */
using UnityEngine;

/// <summary>
/// Script for rotating an object.
/// </summary>
public class Rotator : MonoBehaviour
{
    /// <summary>
    /// Rotation speed (degrees per second).
    /// </summary>
    [SerializeField]
    private float _rotationSpeed;

    /// <summary>
    /// Rotation axis;
    /// </summary>
    [SerializeField]
    private Vector3 _rotationAxis;

    /// <summary>
    /// Start initial rotation with random angle?
    /// </summary>
    [SerializeField]
    private bool _randomInitialAngle;

    /// <summary>
    /// Called when the script is being loaded.
    /// </summary>
    void Awake()
    {
        if (_randomInitialAngle)
        {
            // The int overload of Random.Range excludes its maximum, so the start angle is a whole
            // number from 0 to 358 degrees.
            transform.Rotate(_rotationAxis, Random.Range(0, 359));
        }
    }

    /// <summary>
    /// Rotate object.
    /// </summary>
    void Update()
    {
        // Rotate works in local space by default, so the axis follows the object's own
        // orientation.
        transform.Rotate(_rotationAxis, _rotationSpeed * GameTime.DeltaTime);
    }
}
