/*
 * Restarts this object's UITweener from its beginning each time the object is enabled.
 */
using UnityEngine;

public class ShowOnEnable : MonoBehaviour
{
	
	void OnEnable()
	{
		UITweener tweener			= GetComponent<UITweener>();
		tweener.PlayForward();
		tweener.ResetToBeginning();
	}
	
}
