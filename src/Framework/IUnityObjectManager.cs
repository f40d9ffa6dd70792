/*
 * Instantiating and destroying go through this interface, with signatures like Unity's
 * Object.Instantiate and Destroy.
 */
using System;
using UnityEngine;

namespace Framework
{
	public interface IUnityObjectManager
	{
		UnityEngine.Object Instantiate(UnityEngine.Object original, Vector3 position, Quaternion rotation);
		void Destroy(UnityEngine.Object obj, float delay);
	}
}
