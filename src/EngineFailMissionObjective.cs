/*
 * Triggers an engine event and then completes. Timed mode stops the engines after 5 seconds of
 * game time. Otherwise it compares the airplane's distance from this object with
 * _airplaneDistanceTrigger and calls EngineFail at or beyond it when _greater is set, or closer
 * than it when not.
 */
using UnityEngine;

public class EngineFailMissionObjective : MissionObjective {

    [SerializeField]
    private bool _greater;

    [SerializeField]
    private bool _timed;

    [SerializeField]
    private string _airplaneTag;

    [SerializeField]
    private float _airplaneDistanceTrigger = 1000f;
    
    private float _timer;
    
    public override void Activate ()
    {
        base.Activate();
    }

    protected override void Update()
    {
        base.Update();

        if (!Active || Completed)
            return;

        if (_airplane != null)
        {
            if (_timed)
            {
                // The timer only advances while the objective is active and an airplane exists,
                // and the action fires on the frame it first reaches 5.
                if (_timer < 5f)
                {
                    _timer += GameTime.DeltaTime;
                    if (_timer >= 5f)
                    {
                        _airplane.StopEngines();
                        NotifyCompleted(0);
                    }
                }
            }
            else
            {
                // Full 3D distance, so altitude counts; the default trigger is 1000 units.
                float airplaneDistance = Vector3.Distance(_airplane.transform.position, this.transform.position);
                if (_greater)
                {
                    if (airplaneDistance >= _airplaneDistanceTrigger)
                    {
                        _airplane.EngineFail();
                        NotifyCompleted(0);
                    }
                }
                else
                {
                    if (airplaneDistance < _airplaneDistanceTrigger)
                    {
                        _airplane.EngineFail();
                        NotifyCompleted(0);
                    }
                }
            }
        }
    }
}
