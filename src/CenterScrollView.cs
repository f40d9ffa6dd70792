/*
 * After a 0.1 second delay, scrolls the attached UIScrollView to its start and turns off dragging
 * when its content fits.
 */
using UnityEngine;

public class CenterScrollView : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Invoke("SetUpScrollView",0.1f);
	}

	void SetUpScrollView()
	{
		UIScrollView horizontalScrollView = gameObject.GetComponent<UIScrollView>();

		horizontalScrollView.ResetPosition();

		if (horizontalScrollView.shouldMoveHorizontally)
		{
			horizontalScrollView.horizontalScrollBar.value = 0;
		}
		horizontalScrollView.disableDragIfFits = true;
	}
}
