/*
 * Powerup that opens a drop gate, spawns one randomly chosen object at an anchor, then closes the
 * gate and deactivates, all timed by one coroutine. It leaves particle emission alone. It stays
 * ACTIVE for the whole three-and-a-half-second sequence, so the base Toggle ignores repeats
 * meanwhile.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;


public class DropPowerup : Powerup
{
    [SerializeField]
    private AnimationToggle _dropGateToggle;

    [SerializeField]
    private Transform _dropAnchor;

    [SerializeField]
    private Rigidbody _airplaneRigidBody;

    [SerializeField]
    private List<DropObject> _dropObjects;

	protected override void Activate ()
	{
        _state = State.ACTIVE;
        gameObject.SetActive(true);
        StartCoroutine(DropAction());
	}

    public override string Name { get { return "Drop Powerup"; } }

    IEnumerator DropAction()
    {
        if(_dropGateToggle != null)
            _dropGateToggle.PlayForward();

        yield return new WaitForSeconds(0.5f);

        DropObject();

        yield return new WaitForSeconds(2.5f);

        if (_dropGateToggle != null)
            _dropGateToggle.PlayBackward();

        yield return new WaitForSeconds(0.5f);

        gameObject.SetActive(false);
        _state = State.INACTIVE;
    }

    private void DropObject()
    {
        DropObject dropObject = getRandomDropObject();
        if(dropObject == null)
        {
            return;
        }
        // The copy is placed at the anchor's position but keeps the prefab's own rotation, not the
        // anchor's.
        GameObject go = Instantiate(dropObject.gameObject, _dropAnchor.position, dropObject.transform.rotation) as GameObject;

        if (dropObject.KeepAttached)
        {
            go.transform.parent = _dropAnchor;
        }

        if (dropObject.KeepVelocity)
        {
            // Copying the airplane's velocity makes the drop start moving with the plane instead
            // of from rest.
            go.rigidbody.velocity = _airplaneRigidBody.velocity;
        }
    }

    private DropObject getRandomDropObject() {
        if(_dropObjects == null || _dropObjects.Count == 0) {
            return null;
        }
        // Integer Random.Range excludes its upper bound, so every index from 0 to Count-1 can be
        // chosen.
        return _dropObjects[Random.Range(0, _dropObjects.Count)];
    }
}
