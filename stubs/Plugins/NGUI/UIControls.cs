// Stand-in for the NGUI library: buttons, toggles (a change made inside another toggle's onChange runs no onChange), progress/scroll bars, event listener, key binding, and UICamera.Click, the host's way to touch a GameObject.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static bool Click(GameObject go)
	{
		if (!CanTouch(go))
		{
			return false;
		}
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		return true;
	}

	private static bool CanTouch(GameObject go)
	{
		if (go == null || !go.activeInHierarchy)
		{
			return false;
		}
		UIButton button = go.GetComponent<UIButton>();
		return button == null || button.mIsEnabled;
	}
}

public class UIButton : MonoBehaviour
{
	[SerializeField] internal bool mIsEnabled = true;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>
	/// A plain flag here; NGUI's isEnabled reads and sets the enabled state of the button's
	/// collider.
	/// </summary>
	public bool isEnabled
	{
		get { return enabled && mIsEnabled; }
		set { mIsEnabled = value; }
	}

	protected virtual void OnClick()
	{
		if (isEnabled)
		{
			EventDelegate.Execute(onClick);
		}
	}
}

public class UIToggle : MonoBehaviour
{
	public static UIToggle current;

	[SerializeField] private bool mIsActive;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	public bool value
	{
		get { return mIsActive; }
		set
		{
			if (mIsActive == value)
			{
				return;
			}
			mIsActive = value;
			if (current == null)
			{
				current = this;
				EventDelegate.Execute(onChange);
				current = null;
			}
		}
	}

	protected virtual void OnClick()
	{
		if (enabled)
		{
			value = !value;
		}
	}
}

public class UIProgressBar : MonoBehaviour
{
	public delegate void OnDragFinished();

	[SerializeField] protected UIWidget mFG;
	[SerializeField] protected float mValue = 1f;
	public int numberOfSteps = 0;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public OnDragFinished onDragFinished;

	public UIWidget foregroundWidget
	{
		get { return mFG; }
		set { mFG = value; }
	}

	public float value
	{
		get
		{
			if (numberOfSteps > 1)
			{
				return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			}
			return mValue;
		}
		set
		{
			float before = this.value;
			mValue = Mathf.Clamp01(value);
			// No foreground widget is resized here, whereas NGUI updates mFG to show the new
			// value.
			if (before != this.value && enabled && gameObject.activeInHierarchy)
			{
				EventDelegate.Execute(onChange);
			}
		}
	}

	protected void Start()
	{
		OnStart();
	}

	protected virtual void OnStart()
	{
	}
}

public class UISlider : UIProgressBar
{
	protected void OnPress(bool isPressed)
	{
		OnPressForeground(gameObject, isPressed);
	}

	protected void OnPressForeground(GameObject go, bool isPressed)
	{
		if (!isPressed && onDragFinished != null)
		{
			onDragFinished();
		}
	}

	/// <summary>
	/// Empty here, so dragging never moves the value; NGUI's slider follows the drag.
	/// </summary>
	protected void OnDragForeground(GameObject go, Vector2 delta)
	{
	}
}

public class UIScrollBar : UISlider
{
}

public class UIEventListener : MonoBehaviour
{
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public BoolDelegate onPress;
	public VectorDelegate onDrag;

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null)
		{
			listener = go.AddComponent<UIEventListener>();
		}
		return listener;
	}

	private void OnPress(bool isPressed)
	{
		if (onPress != null)
		{
			onPress(gameObject, isPressed);
		}
	}
}

public class UIKeyBinding : MonoBehaviour
{
	public KeyCode keyCode;

	protected virtual void Update()
	{
		if (keyCode != default(KeyCode) && Input.GetKeyDown(keyCode))
		{
			UICamera.Click(gameObject);
		}
	}
}
