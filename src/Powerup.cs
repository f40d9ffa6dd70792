/*
 * Base powerup driven by a three-state machine. Activate turns the object and all child particle
 * emitters on. The Stop coroutine turns emission off, waits for particles to fade, disables the
 * object and sets a chosen final state. Leaving Flying stops an active powerup and a crash resets
 * it; pause stops emission but keeps ACTIVE so resume can reactivate.
 */
using UnityEngine;
using System.Collections;

public class Powerup : MonoBehaviour
{
    public enum State
    {
        ACTIVE,
        STOPPING,
        INACTIVE
    }

    protected State _state = State.INACTIVE;

    public virtual void Reset()
    {
        _state = State.INACTIVE;
        gameObject.SetActive(false);
    }

    public void OnPause()
    {
        // Stop all particle systems
        if(_state == State.ACTIVE) {
            // Ending in ACTIVE rather than INACTIVE is what lets OnResume recognise the powerup
            // and call Activate again.
            StartCoroutine(Stop(0, 0.5f, State.ACTIVE));
        }
    }

    public void OnResume() {
        
        if(_state == State.ACTIVE) {
            // A pause fade still pending would disable the object again after Activate.
            StopAllCoroutines();
            Activate();
        }
    }

    public virtual void Toggle(Airplane.State currentAirplaneState)
    {
        if (_state == State.INACTIVE && currentAirplaneState == Airplane.State.Flying) {
            Activate();
        }
    }

    // Deactivate on State change
    public void OnAirplaneStateChange(Airplane.State previous, Airplane.State current)
    {
        if (_state == State.ACTIVE && current != Airplane.State.Flying) {
            StartCoroutine(Stop(0, 0.5f, State.INACTIVE));
        }
        // Reset disables the object at once, so on a crash no fade is shown and the state is
        // INACTIVE immediately.
        if (current == Airplane.State.Crashed) {
            Reset();
        }
    }

    public virtual string Name { get { throw new System.NotSupportedException(); } }

    protected virtual void Activate() 
    {
        _state = State.ACTIVE;
        gameObject.SetActive(true);
        // All particle systems. No need for an explicit list unless it gets too complicated
        foreach(ParticleSystem ps in gameObject.GetComponentsInChildren<ParticleSystem>()) {
            ps.enableEmission = true;
        }
    }

    protected IEnumerator Stop(float waitTime, float particleFadeTime, State finalState)
    {
        if (waitTime > 0) {
            yield return new WaitForSeconds(waitTime);
        }
        foreach(ParticleSystem ps in gameObject.GetComponentsInChildren<ParticleSystem>()) {
            ps.enableEmission = false;
        }

        yield return new WaitForSeconds(particleFadeTime);

        gameObject.SetActive(false);
        _state = finalState;
    }
}
