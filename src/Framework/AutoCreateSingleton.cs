/*
 * Instance calls Create on every read, passing FindOrCreate(false, true). Awake marks only the
 * object that became Singleton<T>.Instance to survive scene loads; naming Singleton<T> reads the
 * base property instead of re-entering Create.
 */
using System;
using UnityEngine;

namespace Framework
{
	public abstract class AutoCreateSingleton<T> : Singleton<T> where T : AutoCreateSingleton<T>
	{
		public static new T Instance
		{
			get { return Create(); }
		}

		public static T Create()
		{
			return FindOrCreate(false, true);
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
