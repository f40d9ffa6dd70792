/*
 * Spins an object about its own local _axis at _rotationSpeed degrees per second while running.
 * Start records the current rotation and Stop snaps back to it. Start is public, so callers can
 * restart after a Stop, which captures the rotation at that moment anew. A second Start while
 * running is ignored, so the first captured rotation is kept.
 */
using UnityEngine;

/// <summary>
/// Script for rotating an object.
/// </summary>
public class SimpleRotator : MonoBehaviour
{
    /// <summary>
    /// Rotation axis.
    /// </summary>
    [SerializeField]
    private Vector3 _axis;

    /// <summary>
    /// Rotation speed (degrees per second).
    /// </summary>
    [SerializeField]
    private float _rotationSpeed;

    /// <summary>
    /// Is rotation running?
    /// </summary>
    private bool _running;

    /// <summary>
    /// Store starting rotation value;
    /// </summary>
    private Quaternion _orignalRotation;

    #region Start, Stop & Update

    /// <summary>
    /// Called before all Update &amp; FixedUpdate functions.
    /// </summary>
    public void Start()
    {
        if (_running)
            return;

        _running = true;
        _orignalRotation = transform.localRotation;
    }

    /// <summary>
    /// Terminate rotation; restore original rotation.
    /// </summary>
    public void Stop()
    {
        if (!_running)
            return;

        _running = false;
        transform.localRotation = _orignalRotation;
    }

    /// <summary>
    /// Called before each frame is rendered; update rotation.
    /// </summary>
    void Update()
    {
        if (!_running)
            return;

        // Multiplying on the right turns about the local axis, so the axis follows the object's
        // own orientation as it spins.
        transform.localRotation *= Quaternion.AngleAxis(_rotationSpeed * Time.deltaTime, _axis);
    }

    #endregion
}
