// Stand-in for the NGUI library: UIRoot (fixed activeHeight, Broadcast), UIScrollView (no clipping or layout), UICenterOnChild and SpringPanel (spring the scroll view's local position).
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;

	public int activeHeight { get { return manualHeight; } }

	public static void Broadcast(string funcName)
	{
		foreach (UIRoot root in Object.FindObjectsOfType<UIRoot>())
		{
			foreach (Transform t in root.GetComponentsInChildren<Transform>())
			{
				t.gameObject.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}

public class UIScrollView : MonoBehaviour
{
	public UIProgressBar horizontalScrollBar;
	public bool disableDragIfFits = false;

	public bool shouldMoveHorizontally { get { return horizontalScrollBar != null; } }

	/// <summary>
	/// Only zeroes the scroll bar here; NGUI's ResetPosition also moves the content back to its
	/// starting place.
	/// </summary>
	public void ResetPosition()
	{
		if (horizontalScrollBar != null)
		{
			horizontalScrollBar.value = 0f;
		}
	}

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
	}
}

public class UICenterOnChild : MonoBehaviour
{
	public float springStrength = 8f;
	public SpringPanel.OnFinished onFinished;

	private GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	public void CenterOn(Transform target)
	{
		if (target == null)
		{
			return;
		}
		mCenteredObject = target.gameObject;
		UIScrollView view = NGUITools.FindInParents<UIScrollView>(gameObject);
		Transform moved = view != null ? view.transform : transform;
		// Measured from the moved object's origin, not from a clipped panel's centre as in NGUI.
		Vector3 offset = Vector3.Scale(moved.InverseTransformPoint(target.position), moved.localScale);
		offset.z = 0f;
		SpringPanel.Begin(moved.gameObject, moved.localPosition - offset, springStrength).onFinished = onFinished;
	}
}

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null)
		{
			sp = go.AddComponent<SpringPanel>();
		}
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}

	protected virtual void Update()
	{
		float t = 1f - Mathf.Exp(-strength * Time.unscaledDeltaTime);
		Vector3 pos = Vector3.Lerp(transform.localPosition, target, t);
		if ((pos - target).sqrMagnitude < 0.0001f)
		{
			transform.localPosition = target;
			enabled = false;
			if (onFinished != null)
			{
				onFinished();
			}
		}
		else
		{
			transform.localPosition = pos;
		}
	}
}
