/*
 * Holds every UIScreen under this object and shows one at a time. ShowScreen asks all other
 * screens to hide and counts them in _activeScreens. It shows the target only after each has
 * raised EventAllAnimationsFinished. While that count is above zero, ShowScreen changes nothing
 * and only returns the requested screen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ScreenController : MonoBehaviour
{
	
	#region Variables
	
	private UIScreen _uiToShow 				= null;
	private int _activeScreens 				= 0;
	private List<UIScreen> _screenList 		= new List<UIScreen>();
	/// <summary>
	/// Showing A, then B, then calling Back shows A and sets this to B, so repeated Back toggles
	/// between the two.
	/// </summary>
	private Type _previousScreen			= null;
	
	#endregion
	
	#region Unity Methods
	
	void Awake()
	{
		_screenList.AddRange(GetComponentsInChildren<UIScreen>(true));
	}

	#endregion
	
	#region Public Methods
	
	public T ShowScreen<T>() where T : UIScreen
	{
		return ShowScreen(typeof(T)) as T;
	}
	
	public UIScreen ShowScreen(Type screenType)
	{
		if (_activeScreens == 0)
		{
			foreach (UIScreen screen in _screenList)
			{
				if (screen.GetComponent(screenType) != null)
				{
					if (_uiToShow != null)
						_previousScreen = _uiToShow.GetType();
					
					_uiToShow = screen;
				}
				else
				{
					// Every non-target screen is counted and subscribed, whether or not it is
					// currently visible.
					_activeScreens++;
					screen.EventAllAnimationsFinished += CheckAllFinished;
				}
			}
			
			if (_activeScreens == 0)
			{
				_uiToShow.Show();
			}
			else
			{
				foreach (UIScreen screen in _screenList.FindAll(scr => scr.GetComponent(screenType) == null))
				{
					screen.Hide();
				}
			}
		}

		return GetScreen(screenType);
	}
	
	private void CheckAllFinished(UIScreen screen)
	{
		screen.EventAllAnimationsFinished -= CheckAllFinished;
		// The clamp keeps the count from dropping below zero.
		_activeScreens = Mathf.Clamp(_activeScreens -= 1, 0, int.MaxValue);
		
		if (_activeScreens == 0)
			_uiToShow.Show();
	}
	
	public void Back()
	{
		if (_previousScreen != null)
		{
			ShowScreen(_previousScreen);
		}
		else
		{
			// With no earlier screen type, the current screen is hidden and nothing replaces it.
			_uiToShow.Hide();
		}
	}
	
	public T GetScreen<T>() where T : UIScreen
	{
		return GetScreen(typeof(T)) as T;
	}
	
	public UIScreen GetScreen(Type screenType)
	{
		foreach (UIScreen screen in _screenList)
		{
			// The first screen whose GameObject carries a component of that type wins; null if
			// none does.
			UIScreen found = screen.GetComponent(screenType) as UIScreen;
			
			if (found != null)
				return found;
		}

		return null;
	}
	
	#endregion
	
}
