/*
 * Water powerup that emits for four seconds, then fades its particles over one and a half seconds
 * before deactivating.
 */
using UnityEngine;

public class WaterPowerup : Powerup
{

	protected override void Activate ()
	{
        base.Activate();
        StartCoroutine(Stop(4f, 1.5f, State.INACTIVE));
    }

    public override string Name { get { return "Water Powerup"; } }
}
