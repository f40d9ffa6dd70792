/*
 * A singleton registry that tracks tips by name id in a list of registered tips and a list of
 * active ones, and routes static show, hide, reset and query calls to the instance. A tip is shown
 * and added to the active list only if it is not done and not already active. Hiding removes it
 * from that list and marks it done, either at once or after a delay. Register and unregister skip
 * when no instance exists, while the other static calls use the instance directly, and ShowTip is
 * also gated by Enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using Framework;

public class TipSystemManager : Manager<TipSystemManager> 
{
	private List<Tip> _listeners = new List<Tip>();

	private List<Tip> _active = new List<Tip>();

	/// <summary>
	/// A static bool starts false, so ShowTip does nothing until some caller sets it to true.
	/// </summary>
	public static bool Enabled { get; set; }

	public static void RegisterListener(Tip listener)
	{
		if (Singleton<TipSystemManager>.Instance != null)
		{
			Singleton<TipSystemManager>.Instance.RegisterListenerInternal(listener);
		}
	}

	public static void UnRegisterListener(Tip listener)
	{
		if (Singleton<TipSystemManager>.Instance != null)
		{
			Singleton<TipSystemManager>.Instance.UnRegisterListenerInternal(listener);
		}
	}

	public static void ShowTip(string nameId, float time = 0.0f)
	{
		if (Enabled)
		{
			Singleton<TipSystemManager>.Instance.ShowTipInternal(nameId, time);
		}
	}

	public static bool IsTipDone(string nameId)
	{
		return Singleton<TipSystemManager>.Instance.IsTipDoneInternal(nameId);
	}

	public static void Hide(string nameId, float time = 0.0f)
	{
		Singleton<TipSystemManager>.Instance.HideInternal(nameId, time);
	}

	public static void Reset(string nameId)
	{
		Singleton<TipSystemManager>.Instance.ResetInternal(nameId);
	}

	public static void HideAll()
	{
		Singleton<TipSystemManager>.Instance.HideAllInternal();
	}

	public static Tip GetTip(string nameId)
	{
		return Singleton<TipSystemManager>.Instance.GetTipInternal(nameId);
	}

	private void RegisterListenerInternal(Tip listener)
	{
		_listeners.Add(listener);
	}

	private void UnRegisterListenerInternal(Tip listener)
	{
		if(_active.Contains(listener))
		{
			_active.Remove(listener);
		}
		_listeners.Remove(listener);
	}

	private void ShowTipInternal(string nameId, float time = 0.0f)
	{
		foreach (Tip listener in _listeners)
		{
			// Only the first registered tip with a matching id is used; the return ends the search
			// even when that tip is done or already active.
			if (listener.NameId == nameId)
			{
				if (listener.IsTipDone() == false && _active.Contains(listener) == false )
				{
					_active.Add(listener);
					// Delays of 0.001 seconds or less count as immediate.
					if (time > 0.001f)
					{
						listener.ShowTip(time);
					}
					else
					{
						listener.ShowTip();
					}
				}
				return;
			}
		}
	}

	private void HideInternal(string nameId, float time = 0.0f)
	{
		// The break after the removal leaves the loop before the enumerator advances again, which
		// a modified List would reject.
		foreach (Tip listener in _active)
		{
			if (listener.NameId == nameId)
			{
				if (_active.Contains(listener))
				{
					_active.Remove(listener);
					if (time > 0.001f)
					{
						// The delayed path calls TipDone later through Invoke, so its done flag is
						// written after the save below.
						listener.HideTip(time);
					}
					else
					{
						listener.HideTip();
						listener.TipDone();
					}
				}
				break;
			}
		}
		// Flushes PlayerPrefs so the done flag of a once-tip hidden immediately is stored.
		PlayerPrefs.Save();
	}

	private void ResetInternal(string nameId)
	{
		foreach (Tip listener in _listeners)
		{
			if (listener.NameId == nameId)
			{
				// Unlike show and query, reset applies to every tip that shares the id.
				listener.Reset();
			}
		}
	}

	private bool IsTipDoneInternal(string nameId)
	{
		foreach (Tip listener in _listeners)
		{
			if (listener.NameId == nameId)
			{
				return listener.IsTipDone();
			}
		}
		// An id with no registered tip counts as done.
		return true;
	}

	private void HideAllInternal()
	{
		// Iterates over a copy so that items can be removed from _active inside the loop.
		foreach (Tip tip in new List<Tip>(_active))
		{
			_active.Remove(tip);
			// TipDone is not called here, so these tips are not marked done and can be shown
			// again.
			tip.HideTip();
		}
	}

	private Tip GetTipInternal(string nameId)
	{
		foreach (Tip listener in _listeners)
		{
			if (listener.NameId == nameId)
			{
				return listener;
			}
		}
		return null;
	}
}
