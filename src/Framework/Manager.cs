using System;
using UnityEngine;

namespace Framework
{
	// A singleton that belongs to a scene: it goes away with the scene, and Instance is null where the scene has none.
	public abstract class Manager<T> : Singleton<T> where T : Manager<T>
	{
	}
}
