/*
 * Drives a sine wave, sin(angle) * amplitude + offset, and applies it each frame to rotation,
 * position and scale; each channel is active only while its vector is non-zero. Start captures the
 * starting local pose and phase. Stop restores that pose and halts updates, and nothing in this
 * class resumes them, because _running is set only in Start.
 */
using UnityEngine;

/// <summary>
/// Animation script performing oscilating rotation, positioning or scaling of object.
/// </summary>
public class Oscilator : MonoBehaviour
{
    /// <summary>
    /// Axis of rotation; zero to disable.
    /// </summary>
    [SerializeField]
    private Vector3 rotationAxis;

    /// <summary>
    /// Translation vector; zero to disable.
    /// </summary>
    [SerializeField]
    private Vector3 positionVector;

    /// <summary>
    /// Scale vector; zero to disable.
    /// </summary>
    [SerializeField]
    private Vector3 scaleVector;

    /// <summary>
    /// Frequency in radians per second.
    /// </summary>
    [SerializeField]
    private float frequency;

    /// <summary>
    /// Phase in radians.
    /// </summary>
    [SerializeField]
    private float phase;

    /// <summary>
    /// Amplitude of oscilation (rotation, position, scaling).
    /// </summary>
    [SerializeField]
    private float amplitude;

    /// <summary>
    /// Offset added to the oscilation value.
    /// </summary>
    [SerializeField]
    private float offset;

    /// <summary>
    /// Current angle.
    /// </summary>
    private float _angle;

    /// <summary>
    /// Start position.
    /// </summary>
    private Vector3 _startPosition;

    /// <summary>
    /// Start scale.
    /// </summary>
    private Vector3 _startScale;

    /// <summary>
    /// Is oscilation running?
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
    void Start()
    {
        // Guard keeps a second call from recapturing a pose that is already being animated.
        if (_running)
            return;

        // The phase is the starting angle, so a phase of π/2 begins at the peak value amplitude +
        // offset.
        _angle = phase;
        _startPosition = transform.localPosition;
        _orignalRotation = transform.localRotation;
        _startScale = transform.localScale;
        _running = true;
    }

    /// <summary>
    /// Terminate oscilation; restore original rotation, position and scale.
    /// </summary>
    public void Stop()
    {
        if (!_running)
            return;

        _running = false;
        transform.localRotation = _orignalRotation;
        transform.localPosition = _startPosition;
        transform.localScale = _startScale;
    }

    /// <summary>
    /// Called before each frame is rendered; update oscilation.
    /// </summary>
    void Update()
    {
        if (!_running)
            return;

        // Rotation is absolute: the value is used as degrees about rotationAxis and replaces the
        // local rotation instead of adding to the captured one.
        if (rotationAxis != Vector3.zero)
            transform.localRotation = Quaternion.AngleAxis(Mathf.Sin(_angle) * amplitude + offset, rotationAxis);

        // Example: amplitude 2, offset 1 and sin = 1 give 3, so positionVector (0, 1, 0) places
        // the object 3 units above its start; scale follows the same rule.
        if (positionVector != Vector3.zero)
            transform.localPosition = _startPosition + positionVector * (Mathf.Sin(_angle) * amplitude + offset);

        if (scaleVector != Vector3.zero)
            transform.localScale = _startScale + scaleVector * (Mathf.Sin(_angle) * amplitude + offset);

        // Advanced after applying, so the first frame shows the phase value; with frequency in
        // radians per second, 2π gives one cycle per second.
        _angle += frequency * Time.deltaTime;
    }

    #endregion
}
