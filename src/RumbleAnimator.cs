/*
 * Jitters an object around its starting local position with fresh random offsets each frame,
 * giving a rumble whose spread per axis is _amplitudeVector scaled by Amplitude.
 */
using UnityEngine;

/// <summary>
/// Animation script generating rumble effect.
/// </summary>
public class RumbleAnimator : MonoBehaviour
{
    /// <summary>
    /// Amplitude axis.
    /// </summary>
    [SerializeField]
    private Vector3 _amplitudeVector;

    /// <summary>
    /// Random noise amplitude.
    /// </summary>
    [SerializeField]
    private float _amplitude;

    /// <summary>
    /// Starting position.
    /// </summary>
    private Vector3 _startPosition;

    #region Start, Stop, Properties & Update

    /// <summary>
    /// Get amplitude.
    /// </summary>
    public float Amplitude
    {
        get { return _amplitude; }
        set { _amplitude = value; }
    }

    /// <summary>
    /// Called before all Update &amp; FixedUpdate functions.
    /// </summary>
    void Start()
    {
        // Captured once; Update overwrites the local position every frame, so any other change to
        // it is lost.
        _startPosition = transform.localPosition;
    }

    /// <summary>
    /// Move object
    /// </summary>
    void Update()
    {
        // Offsets are recomputed from the start position each frame, not accumulated: vector (0,
        // 1, 0) with amplitude 0.2 keeps y within ±0.2, and amplitude 0 holds the object at its
        // start.
        transform.localPosition = _startPosition + new Vector3(_amplitudeVector.x * Random.Range(-1f, 1f),
                _amplitudeVector.y * Random.Range(-1f, 1f), _amplitudeVector.z * Random.Range(-1f, 1f)) * _amplitude;
    }

    #endregion
}
