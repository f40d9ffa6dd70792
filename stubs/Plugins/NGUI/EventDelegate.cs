// Stand-in for the NGUI library: EventDelegate, a callback kept in the lists (onClick, onChange, onFinished) that NGUI components run; a script method is kept as target + name, so Instantiate remaps it to the clone.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[SerializeField] private MonoBehaviour mTarget;
	[SerializeField] private string mMethodName;
	private Callback mCallback;

	public EventDelegate(Callback call)
	{
		mCallback = call;
		mTarget = call == null ? null : call.Target as MonoBehaviour;
		mMethodName = (object)mTarget != null ? call.Method.Name : null;
	}

	public bool Execute()
	{
		if (mMethodName != null)
		{
			if (mTarget == null)
			{
				return false;
			}
			if (mCallback == null)
			{
				for (Type t = mTarget.GetType(); t != null && mCallback == null; t = t.BaseType)
				{
					// Only parameterless methods are found here; NGUI's EventDelegate can also
					// call methods with parameters it stores.
					MethodInfo m = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
					if (m != null && m.ReturnType == typeof(void))
					{
						mCallback = (Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, m);
					}
				}
			}
		}
		if (mCallback == null)
		{
			return false;
		}
		mCallback();
		return true;
	}

	private bool Matches(Callback call)
	{
		if (call == null)
		{
			return false;
		}
		if (mCallback != null)
		{
			return mCallback.Equals(call);
		}
		return (object)mTarget != null && ReferenceEquals(call.Target, mTarget) && call.Method.Name == mMethodName;
	}

	/// <summary>
	/// Unlike NGUI, this stub has no one-shot delegates, so every entry stays in the list after it
	/// runs.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
		{
			return;
		}
		foreach (EventDelegate del in list.ToArray())
		{
			if (del != null)
			{
				del.Execute();
			}
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null)
		{
			return null;
		}
		foreach (EventDelegate del in list)
		{
			if (del != null && del.Matches(callback))
			{
				return del;
			}
		}
		EventDelegate added = new EventDelegate(callback);
		list.Add(added);
		return added;
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null)
		{
			return false;
		}
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] != null && list[i].Matches(callback))
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}
}
