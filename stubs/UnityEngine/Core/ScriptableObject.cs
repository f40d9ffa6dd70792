// Stand-in for Unity's ScriptableObject: CreateInstance sends Awake and OnEnable; Destroy sends OnDisable and OnDestroy.
using System;
using System.Reflection;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public ScriptableObject()
		{
			EngineHost.s_Scriptables.Add(this);
		}

		public static ScriptableObject CreateInstance(string className)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				foreach (Type type in SafeTypes(assembly))
					if ((type.Name == className || type.FullName == className) && typeof(ScriptableObject).IsAssignableFrom(type))
						return CreateInstance(type);
			Debug.LogError("Instance of " + className + " couldn't be created because there is no script with that name.");
			return null;
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			Messages.Call(so, "Awake");
			Messages.Call(so, "OnEnable");
			return so;
		}

		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		static Type[] SafeTypes(Assembly assembly)
		{
			try
			{
				return assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException)
			{
				return new Type[0];
			}
		}
	}
}
