/*
 * A screen base that shows and hides its GameObject, optionally running every UITweener on or
 * around it forward on Show and in reverse on Hide. Each started tweener is counted and reports
 * back through TweenFinished. When the count reaches zero, EventAllAnimationsFinished fires, and a
 * pending Hide deactivates the object only then. _dismissing covers the gap between Hide and that
 * last callback, which IsActive and Dismissing expose.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public abstract class UIScreen : MonoBehaviour
{
	[SerializeField]
	private bool animate;

	public System.Action<UIScreen> EventAllAnimationsFinished;

	private bool _dismissing;

	private int _activeTweeners;

	public bool Dismissing {
		get {
			return _dismissing;
		}
	}

	public virtual void Show()
	{
		gameObject.SetActive(true);
		
		if (animate) {
			_dismissing = false;
			_activeTweeners = 0;
			// Distinct keeps a tweener found by several lookups from being subscribed or counted
			// twice, which would stop the count from ever reaching zero.
			foreach (UITweener tweener in Tweeners.Distinct()) {
				EventDelegate.Remove(tweener.onFinished, TweenFinished);
				// Playing forward first sets the direction, so ResetToBeginning rewinds to the
				// start of the forward run; the second PlayForward then starts it.
				tweener.PlayForward();
				tweener.ResetToBeginning();
				EventDelegate.Add(tweener.onFinished, TweenFinished);
				_activeTweeners += 1;
				tweener.PlayForward();
			}
		}
	}
	
	public bool IsActive()
	{
		return gameObject.activeInHierarchy || _dismissing;
	}
	
	public virtual void Hide()
	{
		_dismissing = true;
		_activeTweeners = 0;
		if (animate) {
			if (gameObject.activeInHierarchy) {
				foreach (UITweener tweener in Tweeners.Distinct()) {
					EventDelegate.Remove(tweener.onFinished, TweenFinished);
					tweener.PlayReverse();
					tweener.ResetToBeginning();
					EventDelegate.Add(tweener.onFinished, TweenFinished);
					_activeTweeners += 1;
					tweener.PlayReverse();
				}
			}
		}
		
		// Zero when animate is off, the object is inactive or no tweener was found; then the
		// screen hides and reports at once.
		if (_activeTweeners == 0) {
			_dismissing = false;
			gameObject.SetActive(false);
			if (EventAllAnimationsFinished != null) {
				EventAllAnimationsFinished(this);
			}
		}
	}

	private void TweenFinished()
	{
		_activeTweeners -= 1;
		if (_activeTweeners == 0) {
			if (EventAllAnimationsFinished != null) {
				EventAllAnimationsFinished(this);
			}
			
			if (_dismissing) {
				_dismissing = false;
				gameObject.SetActive(false);
			}
		}
	}

	private IEnumerable<UITweener> Tweeners {
		get {
			UITweener tween = null;
			Transform icon = null;

			tween = NGUITools.FindInParents<UITweener>(gameObject);
			if (tween != null) {
				yield return tween;
			}

			foreach(UITweener t in gameObject.GetComponentsInChildren<UITweener>()) {
				yield return t;
			}
			
			icon = transform.Find("Background/IconTarget/Icon");

			if (icon != null)
			{
				tween = icon.GetComponent<UITweener>();
							
				if (tween != null) {
					yield return tween;
				}			
			}
			
			tween = ChildTweener("Background/IconTarget");

			if (tween != null)
				yield return tween;

			tween = ChildTweener("Background/PanelButtons/ButtonYes");
			
			if (tween != null)
				yield return tween;
			

			tween = ChildTweener("Background/PanelButtons/ButtonNo");
			
			if (tween != null)
				yield return tween;

		}
	}

	// The tweener on the child at path, or null when the child or its tweener is missing.
	private UITweener ChildTweener(string path)
	{
		Transform child = transform.Find(path);
		return child != null ? child.GetComponent<UITweener>() : null;
	}
}
