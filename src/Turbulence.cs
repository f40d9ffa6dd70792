/*
 * Holds a turbulence intensity set in the inspector, where the slider limits it to 0–1, and
 * exposes it read-only to other scripts.
 */
using UnityEngine;

/// <summary>
/// Script handling how turbulence is rendered;
/// </summary>
public class Turbulence : MonoBehaviour
{
    /// <summary>
    /// Maximum level of turbulence effect on airplane.
    /// </summary>
    [SerializeField]
	[Range(0f, 1f)]
	private float _intensity;

    #region Properties

    /// <summary>
    /// Gets maximum level of turbulence effect on airplane.
    /// </summary>
    public float Intensity
    {
        get { return _intensity; }
    }

    #endregion
}
