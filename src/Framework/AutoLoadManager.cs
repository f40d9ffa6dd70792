/*
 * Instance calls FindOrCreate(true, false) on every read and adds no Awake of its own.
 */
using System;
using UnityEngine;

namespace Framework
{
	public abstract class AutoLoadManager<T> : Manager<T> where T : AutoLoadManager<T>
	{
		public static new T Instance
		{
			get { return FindOrCreate(true, false); }
		}
	}
}
