/*
 * Instance calls FindOrCreate(true, true) on every read; Awake keeps only the object that became
 * the instance across scene loads.
 */
using System;
using UnityEngine;

namespace Framework
{
	public abstract class AutoLoadSingleton<T> : Singleton<T> where T : AutoLoadSingleton<T>
	{
		public static new T Instance
		{
			get { return FindOrCreate(true, true); }
		}

		protected override void Awake()
		{
			base.Awake();

			if (Singleton<T>.Instance == this)
			{
				DontDestroyOnLoad(gameObject);
			}
		}
	}
}
