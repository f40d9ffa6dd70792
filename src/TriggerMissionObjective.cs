/*
 * Completes a mission goal when a collider with the configured tag enters, stays in or leaves this
 * trigger. The event must match the single mode chosen in the inspector, and the airplane must be
 * in one of the allowed states. All three Unity trigger callbacks feed one check. Awake resolves
 * the tag, falling back to AirplaneBody when none is set, before any callback compares against it.
 */
using UnityEngine;

/// <summary>
/// Mission objective that is triggered when the player airplane collider
/// enters, stays within or exits the collider this mission objective is attached.
/// </summary>
public class TriggerMissionObjective : MissionObjective
{
    /// <summary>
    /// Mission objective triggering mode.
    /// </summary>
    public enum TriggerState
    {
        Enter,
        Stay,
        Exit
    }

    /// <summary>
    /// Airplane states in which the mission objective can be completed.
    /// </summary>
    [SerializeField]
    private Airplane.State[] _airplaneStates;

    /// <summary>
    /// Mission objective triggering mode.
    /// </summary>
    [SerializeField]
    private TriggerState _triggerState;

    /// <summary>
    /// Name of tag on collider that will trigger mission objective.
    /// </summary>
    [SerializeField]
    private string _colliderTag;

    /// <summary>
    /// Name of tag on airplane collider will trigger mission objective.
    /// </summary>
    [SerializeField]
    private string _airplaneTag;

    string _tag;
	readonly string AirplanecolliderTag = "AirplaneBody";

    /// <summary>
    /// Activate mission.
    /// </summary>
    public override void Activate()
    {
        base.Activate();
    }

    /// <summary>
    /// Run when script is being loaded.
    /// </summary>
    void Awake()
    {
        _tag = !string.IsNullOrEmpty(_colliderTag) ? _colliderTag : AirplanecolliderTag;
    }

    #region Collision detection

    void OnTriggerEnter(Collider collider)
    {
        // Each callback passes its own mode; CheckCompleted ignores any mode that differs from
        // _triggerState.
        CheckCompleted(TriggerState.Enter, collider);
    }

    void OnTriggerExit(Collider collider)
    {
        CheckCompleted(TriggerState.Exit, collider);
    }

    void OnTriggerStay(Collider collider)
    {
        // OnTriggerStay repeats every physics step while the colliders overlap; the Completed
        // check stops repeat notifications after the first success.
        CheckCompleted(TriggerState.Stay, collider);
    }

    #endregion

    /// <summary>
    /// Check if mission objective has been completed; if so call complete method.
    /// </summary>
    /// <param name="triggerState">Trigger state</param>
    /// <param name="collider">Collider</param>
    void CheckCompleted(TriggerState triggerState, Collider collider)
    {
        // Valid state?
        if (!Active || Completed || !collider.CompareTag(_tag))
            return;

        // Check airplane state
        if (_airplane != null && triggerState == _triggerState && AirplaneStateValid(_airplane))
            NotifyCompleted(0f);
    }

    /// <summary>
    /// Airplane in valid state for this mission objective?.
    /// </summary>
    /// <param name="airplane">Airplane</param>
    /// <returns>True if valid state, otherwise false</returns>
    bool AirplaneStateValid(Airplane airplane)
    {
        // Linear scan over the allowed states; an empty array means the objective can never
        // complete.
        foreach (Airplane.State state in _airplaneStates)
            if (state == airplane.GetCurrentState())
                return true;

        return false;
    }
}
