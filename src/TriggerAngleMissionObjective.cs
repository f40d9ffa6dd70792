/*
 * Completes a mission goal when a collider with the expected tag enters this gate while the
 * airplane is in an allowed state and its roll is within 10 degrees of the gate's roll. A larger
 * roll difference shows the angle-fail message instead. While both references exist, Update turns
 * a shadow object by the negated change in the airplane's roll each frame. It then tints the arc
 * green or red by whether that shadow lines up with the gate. Activate shows the shadow, syncs it
 * once and sets the starting arc colour.
 */
using UnityEngine;

/// <summary>
/// Mission objective that is triggered when the player airplane collider
/// enters the collider this mission objective is attached to with a matching roll angle.
/// </summary>
public class TriggerAngleMissionObjective : MissionObjective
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

    [SerializeField]
    GameObject _shadow;

    [SerializeField]
    Material _matGreen;

    [SerializeField]
    Material _matRed;

    [SerializeField]
    GameObject _arc;
    /// <summary>
    /// Roll tolerance in degrees for both the trigger check and the arc colour; the comparisons are
    /// strict, so a difference of exactly 10 fails.
    /// </summary>
    float _maxAngleDifference = 10f;

    /// <summary>
    /// Tag actually compared against; resolved once in Awake from _colliderTag or the AirplaneBody
    /// fallback.
    /// </summary>
    string _tag;
	readonly string AirplanecolliderTag = "AirplaneBody";
    /// <summary>
    /// Airplane roll seen at the previous setShadow call; it starts at 0, so the first call turns
    /// the shadow by the full negated roll.
    /// </summary>
    float planeZrotation;
    /// <summary>
    /// Arc colour last applied, so Update writes the material only when the result changes.
    /// </summary>
    bool green = true;

    /// <summary>
    /// Activate mission.
    /// </summary>
    public override void Activate()
    {
        base.Activate();
        _shadow.SetActive(true);
        // setShadow dereferences _airplane, so it must be assigned by the time Activate runs.
        setShadow();
        if (!isGreen())
        {
            _arc.renderer.material.color = new Color(0.9f, 0, 0, 0.7f);
            green = false;
        }
        else
        {
            _arc.renderer.material.color = new Color(0, 0.9f, 0, 0.7f);
            green = true;
        }

    }

    /// <summary>
    /// Run when script is being loaded.
    /// </summary>
    void Awake()
    {
        _tag = !string.IsNullOrEmpty(_colliderTag) ? _colliderTag : AirplanecolliderTag;
        // Turns the shadow back by its own z angle to zero its roll, so later turns from setShadow
        // start from level, then hides it until Activate.
        _shadow.transform.Rotate(Vector3.forward, -_shadow.transform.rotation.eulerAngles.z);
        _shadow.SetActive(false);
    }

    #region Collision detection

    void OnTriggerEnter(Collider collider)
    {
        float airplaneRoll, gateRoll, rollDifference;
        // Maps eulerAngles.z from 0..360 to -180..180, e.g. 355 becomes -5; with the airplane at
        // 355 and the gate at 3, rollDifference is -8 and the pass succeeds.
        airplaneRoll = collider.transform.eulerAngles.z > 180 ? collider.transform.eulerAngles.z - 360 : collider.transform.eulerAngles.z;
        gateRoll = this.transform.eulerAngles.z > 180 ? this.transform.eulerAngles.z - 360 : this.transform.eulerAngles.z;
        rollDifference=Mathf.DeltaAngle(gateRoll, airplaneRoll);
        // Only enter events reach the angle check, so completion needs _triggerState set to Enter.
        CheckCompleted(TriggerState.Enter, collider,rollDifference);
    }

    void OnTriggerExit(Collider collider)
    {
    }

    void OnTriggerStay(Collider collider)
    {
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
    /// Applies the same tag, state and mode checks as the overload above; when they pass, a roll
    /// difference under _maxAngleDifference completes the objective and anything else asks the
    /// scene's LevelController to show the angle failure.
    /// </summary>
    void CheckCompleted(TriggerState triggerState, Collider collider, float angle)
    {
        // Valid state?
        if (!Active || Completed || !collider.CompareTag(_tag))
            return;

        // Check airplane state
        if (_airplane != null && triggerState == _triggerState && AirplaneStateValid(_airplane))
        {
            if (Mathf.Abs(angle) < _maxAngleDifference)
            {
                NotifyCompleted(0f);
            }
            else
            {
                FindObjectOfType<LevelController>().ShowMissionFailAngle();
            }
        }
    }
    
    /// <summary>
    /// Airplane in valid state for this mission objective?.
    /// </summary>
    /// <param name="airplane">Airplane</param>
    /// <returns>True if valid state, otherwise false</returns>
    bool AirplaneStateValid(Airplane airplane)
    {
        // An empty _airplaneStates array never matches, so the objective cannot complete.
        foreach (Airplane.State state in _airplaneStates)
            if (state == airplane.GetCurrentState())
                return true;

        return false;
    }
    void setShadow()
    {
        float rollChange;
        // Turns by the previous roll minus the current one, so turns accumulate as the negated
        // airplane roll: the plane at 30 and then 40 gives turns of -30 and then -10.
        rollChange = this.planeZrotation - _airplane.transform.rotation.eulerAngles.z;
        this.planeZrotation = _airplane.transform.rotation.eulerAngles.z;
        _shadow.transform.Rotate(Vector3.forward, rollChange);
    }
    bool isGreen()
    {
        float shadowRoll, gateRoll, rollDifference;
        shadowRoll = _shadow.transform.eulerAngles.z;
        gateRoll = this.transform.eulerAngles.z;
        // DeltaAngle wraps the difference into -180..180, so 355 and 5 differ by 10 and land just
        // outside the tolerance.
        rollDifference = Mathf.DeltaAngle(shadowRoll, gateRoll);
        return Mathf.Abs(rollDifference) < _maxAngleDifference;
    }
    void Update()
    {
        // Skips the frame while either reference is missing.
        if (_shadow != null && _airplane != null)
        {
            setShadow();
            if (green && !isGreen())
            {
                _arc.renderer.material.color = new Color(0.9f, 0, 0, 0.7f);
                green = false;
            }
            else if (!green && isGreen())
            {
                _arc.renderer.material.color = new Color(0, 0.9f, 0, 0.7f);
                green = true;
            }
        }
    }
}
