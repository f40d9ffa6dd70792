/*
 * Each frame until it succeeds, parents this object to a fixed transform, or to the first object
 * found with a tag when one is set, then stops trying.
 */
using UnityEngine;

/// <summary>
/// Re-parent object (which has this script) with the input GameObject...
/// </summary>
public class Reparent : MonoBehaviour {

    [SerializeField]
    private Transform _newParent;

    [SerializeField]
    private string _newParentTag;

    private bool _alreadySet;

    void Update () {

        // Already set so don't bother checking, just return...
        if(_alreadySet)
        {
            return;
        }
	
        if(string.IsNullOrEmpty(_newParentTag))
        {
            // Use the _newParent reference
            transform.parent = _newParent;
            // With no tag, this sets the parent in a single frame even when the reference is
            // empty, which moves the object to the scene root.
            _alreadySet = true;
        }
        else
        {
            // Find the new parent with the tag...
            GameObject newParent = GameObject.FindWithTag(_newParentTag);
            // If no tagged object exists yet, the search repeats next frame, so a parent spawned
            // later is still found.
            if(newParent) {
                transform.parent = newParent.transform;
                _alreadySet = true;
            }
        }
	}
}
