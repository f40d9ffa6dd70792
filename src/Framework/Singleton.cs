using System;
using UnityEngine;

namespace Framework
{
	// Whether the application is shutting down: one state for every singleton, cleared when a singleton starts again.
	static class ApplicationLifetime
	{
		internal static bool Quitting;
	}

	public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
	{
		static T _instance;
		static bool _loading;

		public static T Instance
		{
			get { return _instance; }
		}

		public static bool IsValid
		{
			get { return _instance != null && !ApplicationLifetime.Quitting; }
		}

		// The live instance, else one found in the loaded scenes, else a copy of the Resources prefab named after T
		// (when fromResources), else a new GameObject carrying T.
		protected static T FindOrCreate(bool fromResources, bool keepAcrossScenes)
		{
			if (_instance != null || ApplicationLifetime.Quitting || _loading)
			{
				return _instance;
			}

			_loading = true;
			try
			{
				T found = FindObjectOfType(typeof(T)) as T;
				if (found != null)
				{
					_instance = found;
					return _instance;
				}

				GameObject prefab = fromResources ? Resources.Load<GameObject>(typeof(T).Name) : null;
				GameObject instance = prefab != null ? (GameObject)Instantiate(prefab) : new GameObject();
				instance.name = typeof(T).Name;
				if (keepAcrossScenes)
				{
					DontDestroyOnLoad(instance);
				}

				if (!instance.activeSelf)
				{
					instance.SetActive(true);
				}

				T component = instance.GetComponent<T>();
				if (component == null)
				{
					component = instance.AddComponent<T>();
				}

				if (_instance == null)
				{
					_instance = component;
				}
			}
			finally
			{
				_loading = false;
			}

			return _instance;
		}

		protected virtual void Awake()
		{
			if (_instance != null && _instance != this)
			{
				Debug.LogWarning(typeof(T).Name + " already exists, destroying the copy on " + name);
				Destroy(gameObject);
				return;
			}

			_instance = (T)this;
			ApplicationLifetime.Quitting = false;
		}

		protected virtual void OnApplicationQuit()
		{
			ApplicationLifetime.Quitting = true;
		}

		protected virtual void OnDestroy()
		{
			if (_instance == this)
			{
				_instance = null;
			}
		}
	}
}
