/*
 * Marks an object for the mission radar, exposing its shape, drawing state, off-view visibility
 * flag and world position.
 */
using UnityEngine;

/// <summary>
/// Class for representing items that can be visible on mission map.
/// </summary>
public class VisibleOnRadar : MonoBehaviour 
{
    /// <summary>
    /// Shape to use when displaying on radar.
    /// </summary>
    [SerializeField]
    private MissionRadar.ItemShape _shape;

    /// <summary>
    /// Current drawing state.
    /// </summary>
    [SerializeField]
    private MissionRadar.ItemState _state;

    [SerializeField]
    private bool _visibleOutOfRadarView;
    #region Properties

    public int Id { get; private set; }
    public MissionRadar.ItemShape Shape { get { return _shape; } }
    public MissionRadar.ItemState State { get; set; }
    public bool VisibleOutOfRadarView { get { return _visibleOutOfRadarView; } }
    #endregion

    /// <summary>
    /// Called when the script is being loaded.
    /// </summary>
    void Awake()
    {
        // Derives Id from the truncated distance to the world origin: position (3, 4, 0) gives
        // 1005, and a distance of 5.9 also gives 1005.
        Id = 1000 + (int)this.transform.position.magnitude;
        // The serialized _state only seeds State; later writes to State do not touch the field.
        State = _state;
    }

    /// <summary>
    /// Gets position on the map.
    /// </summary>
    /// <returns>Map position</returns>
    public Vector3 MapPosition()
    {
        return this.transform.position;
    }
}
