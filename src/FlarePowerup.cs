/*
 * Flare powerup that emits for four seconds, then fades its particles over half a second and
 * deactivates.
 */
using UnityEngine;

public class FlarePowerup : Powerup
{
    protected override void Activate ()
	{
        base.Activate();
        StartCoroutine(Stop(4f, 0.5f, State.INACTIVE));
    }

    public override string Name { get { return "Flare Powerup"; } }
}
