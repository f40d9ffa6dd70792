// Stand-in for Unity's yield instructions, coroutines and Invoke timers; EngineHost.Frame drives the Scheduler.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal string m_MethodName;
		internal IEnumerator m_Routine;
		internal Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		internal object m_Wait;
		internal double m_ResumeAt;
		internal int m_Frame;
		internal int m_Pass;

		internal Coroutine()
		{
		}
	}

	/// <summary>
	/// Only isDone exists here, unlike Unity's AsyncOperation, which also has progress and
	/// priority.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;
		internal Action m_Complete;
		internal int m_DueFrame;

		public bool isDone { get { return m_IsDone; } }
	}

	internal static class Scheduler
	{
		sealed class InvokeEntry
		{
			public MonoBehaviour Target;
			public string Name;
			public double At;
			public float Repeat;
			public bool Cancelled;
		}

		static List<Coroutine> s_Coroutines = new List<Coroutine>();
		static List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly Dictionary<Type, PropertyInfo> s_IsDone = new Dictionary<Type, PropertyInfo>();
		static int s_Pass;

		internal static void Clear()
		{
			s_Coroutines = new List<Coroutine>();
			s_Invokes = new List<InvokeEntry>();
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.m_Owner = owner;
			c.m_MethodName = methodName;
			c.m_Routine = routine;
			c.m_Stack.Push(routine);
			s_Coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static Coroutine Start(MonoBehaviour owner, string methodName, object value)
		{
			MethodInfo m = Messages.Find(owner.GetType(), methodName, value == null ? 0 : 1) ?? Messages.Find(owner.GetType(), methodName, 0);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = (IEnumerator)Messages.Invoke(owner, m, m.GetParameters().Length == 1 ? new object[] { value } : null);
			return Start(owner, routine, methodName);
		}

		internal static void Stop(MonoBehaviour owner, object which)
		{
			for (int i = 0; i < s_Coroutines.Count; i++)
			{
				Coroutine c = s_Coroutines[i];
				if (c.m_Owner == (object)owner && !c.m_Done && (which == null || which == c || which == c.m_Routine || (which is string && (string)which == c.m_MethodName)))
					Finish(c);
			}
		}

		static void Finish(Coroutine c)
		{
			c.m_Done = true;
			c.m_Stack.Clear();
			for (int i = 0; i < s_Coroutines.Count; i++)
				if (s_Coroutines[i].m_Wait == c && !s_Coroutines[i].m_Done)
					Step(s_Coroutines[i]);
		}

		static void Step(Coroutine c)
		{
			c.m_Frame = Time.frameCount;
			c.m_Pass = s_Pass;
			c.m_Wait = null;
			while (!c.m_Done)
			{
				IEnumerator e = c.m_Stack.Peek();
				bool moved;
				try
				{
					moved = e.MoveNext();
				}
				catch (Exception ex)
				{
					Debug.LogException(ex);
					Finish(c);
					return;
				}
				if (c.m_Done)
					return;
				if (!moved)
				{
					c.m_Stack.Pop();
					if (c.m_Stack.Count == 0)
						Finish(c);
					continue;
				}
				object y = e.Current;
				Coroutine inner = y as Coroutine;
				if (inner != null && inner.m_Done)
					continue;
				if (y is IEnumerator && IsDoneProperty(y.GetType()) == null)
				{
					c.m_Stack.Push((IEnumerator)y);
					continue;
				}
				c.m_Wait = y;
				if (y is WaitForSeconds)
					c.m_ResumeAt = Time.s_Time + ((WaitForSeconds)y).m_Seconds;
				return;
			}
		}

		static PropertyInfo IsDoneProperty(Type type)
		{
			PropertyInfo p;
			if (!s_IsDone.TryGetValue(type, out p))
			{
				p = type.GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
				s_IsDone[type] = p = p != null && p.PropertyType == typeof(bool) ? p : null;
			}
			return p;
		}

		static bool Ready(Coroutine c, int kind)
		{
			object w = c.m_Wait;
			if (w is WaitForFixedUpdate)
				return kind == 1 && c.m_Pass < s_Pass;
			if (w is WaitForEndOfFrame)
				return kind == 2 && c.m_Pass < s_Pass;
			if (kind != 0)
				return false;
			if (w is Coroutine)
				return ((Coroutine)w).m_Done;
			if (c.m_Frame >= Time.frameCount)
				return false;
			if (w is WaitForSeconds)
				return Time.s_Time >= c.m_ResumeAt;
			PropertyInfo isDone = w == null ? null : IsDoneProperty(w.GetType());
			return isDone == null || (bool)isDone.GetValue(w, null);
		}

		// kind 0: after Update, 1: after a fixed step, 2: end of frame
		internal static void Resume(int kind)
		{
			s_Pass++;
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done)
					continue;
				if (!Object.Alive(c.m_Owner) || !c.m_Owner.gameObject.activeInHierarchy)
					Finish(c);
				else if (Ready(c, kind))
					Step(c);
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		internal static void AddInvoke(MonoBehaviour target, string name, float time, float repeat)
		{
			InvokeEntry e = new InvokeEntry();
			e.Target = target;
			e.Name = name;
			e.At = Time.s_Time + time;
			e.Repeat = repeat;
			s_Invokes.Add(e);
		}

		internal static void CancelInvoke(MonoBehaviour target, string name)
		{
			foreach (InvokeEntry e in s_Invokes)
				if (e.Target == (object)target && (name == null || e.Name == name))
					e.Cancelled = true;
		}

		internal static void RunInvokes()
		{
			foreach (InvokeEntry e in s_Invokes.ToArray())
			{
				if (e.Cancelled || Time.s_Time < e.At)
					continue;
				if (!Object.Alive(e.Target))
				{
					e.Cancelled = true;
					continue;
				}
				if (e.Repeat < 0f)
					e.Cancelled = true;
				else
					e.At += Math.Max(e.Repeat, 1e-6f);
				MethodInfo m = Messages.Find(e.Target.GetType(), e.Name, 0);
				if (m == null)
				{
					Debug.LogError("Trying to Invoke method: " + e.Target.GetType().Name + "." + e.Name + " couldn't be called.");
					e.Cancelled = true;
					continue;
				}
				Messages.Invoke(e.Target, m, null);
			}
			s_Invokes.RemoveAll(e => e.Cancelled);
		}
	}
}
