// Stand-in for Unity's script messages: methods found by name with reflection (non-public, inherited, virtual), cached per type.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Found = new Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo[] Lookup(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!s_Cache.TryGetValue(type, out byName))
				s_Cache[type] = byName = new Dictionary<string, MethodInfo[]>();
			MethodInfo[] found;
			if (!byName.TryGetValue(name, out found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null && !Cloner.IsCoreType(t); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(Flags))
						if (m.Name == name && !m.ContainsGenericParameters && m.GetParameters().Length <= 1)
							list.Add(m);
				byName[name] = found = list.ToArray();
			}
			return found;
		}

		internal static MethodInfo Find(Type type, string name, int parameterCount)
		{
			MethodInfo found;
			(Type, string, int) key = (type, name, parameterCount);
			if (s_Found.TryGetValue(key, out found))
				return found;
			foreach (MethodInfo m in Lookup(type, name))
				if (found == null && m.GetParameters().Length == parameterCount)
					found = m;
			s_Found[key] = found;
			return found;
		}

		internal static object Invoke(object target, MethodInfo method, object[] args)
		{
			try
			{
				return method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (ArgumentException e)
			{
				Debug.LogError("Failed to call function " + method.Name + " of class " + target.GetType().Name + ": " + e.Message);
			}
			return null;
		}

		internal static bool Call(Object target, string name)
		{
			MethodInfo m = Find(target.GetType(), name, 0);
			if (m == null)
				return false;
			Invoke(target, m, null);
			return true;
		}

		internal static bool Call(Object target, string name, object value)
		{
			MethodInfo m = Pick(target.GetType(), name, value);
			if (m == null)
				return false;
			Invoke(target, m, m.GetParameters().Length == 1 ? new object[] { value } : null);
			return true;
		}

		static MethodInfo Pick(Type type, string name, object value)
		{
			MethodInfo none = null, one = null;
			foreach (MethodInfo m in Lookup(type, name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0 && none == null)
					none = m;
				else if (ps.Length == 1 && one == null && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
					one = m;
			}
			if (value == null)
				return none ?? one;
			return one ?? none;
		}

		internal static void Deliver(GameObject go, string name, object value, SendMessageOptions options)
		{
			if (!Send(go, name, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		static bool Send(GameObject go, string name, object value)
		{
			if (!go.activeInHierarchy)
				return false;
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
				if (c is MonoBehaviour && !c.m_Destroyed)
					received |= Call(c, name, value);
			return received;
		}
	}
}
