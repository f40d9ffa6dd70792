/*
 * Smoke powerup that runs until toggled again. A second Toggle while active marks it STOPPING,
 * which blocks further toggles until the fade ends at INACTIVE; with the object inactive in the
 * hierarchy no fade can run, so it is INACTIVE at once.
 */
using UnityEngine;

public class SmokePowerup : Powerup
{
    // Toggle Override to stop the coroutine on another Toggle
    public override void Toggle(Airplane.State currentAirplaneState) {
        if (_state == State.INACTIVE && currentAirplaneState == Airplane.State.Flying) {
            Activate();
        }
        else if (_state == State.ACTIVE) {
            if (!this.gameObject.activeInHierarchy) {
                Debug.Log("attempt to stop while inactive");
                // No coroutine can run here, so stop at once.
                Reset();
                return;
            }
            _state = State.STOPPING;
            StartCoroutine(Stop(0, 0.5f, State.INACTIVE));
        }
    }

    public override string Name { get { return "Smoke Powerup"; } }
}
