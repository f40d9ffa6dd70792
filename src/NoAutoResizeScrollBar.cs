using UnityEngine;

/// <summary>
/// Scroll bar that does not auto-resize the collider of its foreground.
/// </summary>
public class NoAutoResizeScrollBar : UIScrollBar 
{
	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void OnStart ()
	{
		base.OnStart ();
		
		if (mFG != null && mFG.collider != null && mFG.gameObject != gameObject)
		{
			UIEventListener fg = UIEventListener.Get(mFG.gameObject);
			fg.onPress += OnPressForeground;
			fg.onDrag += OnDragForeground;
			mFG.autoResizeBoxCollider = false;
		}
	}
}
