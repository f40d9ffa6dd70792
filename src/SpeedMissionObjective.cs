/*
 * Mission objective that completes once the tracked airplane's airspeed in knots reaches the
 * configured target speed.
 */
using UnityEngine;

public class SpeedMissionObjective : MissionObjective {

    [SerializeField] float _targetSpeed;
    [SerializeField] string _airplaneTag;


    public override void Activate() {
        base.Activate();

    }

    protected override void Update() {

        base.Update();

        if (!Active || Completed)
            return;

        // The check is inclusive, so reaching exactly the target speed counts.
        if(_airplane != null && _airplane.Aircraft.GetAirspeedKnots() >= _targetSpeed ) {
            NotifyCompleted(0);
        }

    }
}
