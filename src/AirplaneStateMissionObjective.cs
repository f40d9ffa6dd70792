/*
 * Completes once the tracked airplane's current state is any of the listed states. In speed mode
 * it also needs the airspeed to be below a limit. The check runs every frame after base.Update and
 * stops once the objective is inactive or completed.
 */
using UnityEngine;

public class AirplaneStateMissionObjective : MissionObjective {

    [SerializeField]
    private Airplane.State[] _airplaneStates;
    [SerializeField]
    private string _airplaneTag;
    [SerializeField]
    private bool _checkBySpeed;
    [SerializeField]
    private float _maxSpeed = 20f;

    public override void Activate()
    {
        base.Activate();
    }

    protected override void Update()
    {
        base.Update();
        if (!Active || Completed)
            return;

        if (_checkBySpeed)
        {
            // Speed mode needs both a matching state and an airspeed under _maxSpeed knots
            // (default 20); exactly 20 does not count.
            if (_airplane != null && AirplaneStateValid(_airplane) && _airplane.Aircraft.GetAirspeedKnots() < _maxSpeed)
            {
                NotifyCompleted(0);
            }
        }
        else
        {
            if (_airplane != null && AirplaneStateValid(_airplane))
            {
                NotifyCompleted(0);
            }
        }
    }

    private bool AirplaneStateValid(Airplane airplane)
    {
        // With an empty state list this never returns true, so the objective can't complete.
        foreach (Airplane.State state in _airplaneStates)
        {
            if (state == airplane.GetCurrentState())
                return true;
        }
        return false;
    }
}
