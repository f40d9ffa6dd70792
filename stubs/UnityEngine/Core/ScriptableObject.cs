// Stand-in for Unity's ScriptableObject: CreateInstance sends Awake and OnEnable; Destroy sends OnDisable and OnDestroy.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public ScriptableObject()
		{
			EngineHost.s_Scriptables.Add(this);
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			Messages.Call(so, "Awake");
			Messages.Call(so, "OnEnable");
			return so;
		}

		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}
}
