/*
 * Hands out GameObject copies through IUnityObjectManager and keeps released ones inactive, in one
 * stack per original. The next Instantiate of that original reactivates one of them. _originals
 * records every GameObject the pool created, and only those are pooled on Destroy; any other
 * object is really destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Framework
{
	// Reuses the GameObjects of a scene instead of destroying and instantiating them again; it goes away with the scene.
	public class SceneGameObjectPool : Manager<SceneGameObjectPool>, IUnityObjectManager
	{
		readonly Dictionary<UnityEngine.Object, Stack<GameObject>> _free = new Dictionary<UnityEngine.Object, Stack<GameObject>>();
		readonly Dictionary<GameObject, UnityEngine.Object> _originals = new Dictionary<GameObject, UnityEngine.Object>();

		public static IUnityObjectManager Pool
		{
			get { return FindOrCreate(false, false); }
		}

		UnityEngine.Object IUnityObjectManager.Instantiate(UnityEngine.Object original, Vector3 position, Quaternion rotation)
		{
			Stack<GameObject> free;
			if (_free.TryGetValue(original, out free))
			{
				// Entries destroyed elsewhere compare equal to null under Unity's Object equality,
				// so they are discarded until a live one turns up.
				while (free.Count > 0)
				{
					GameObject reused = free.Pop();
					if (reused != null)
					{
						reused.transform.position = position;
						reused.transform.rotation = rotation;
						reused.SetActive(true);
						return reused;
					}
				}
			}

			UnityEngine.Object instance = UnityEngine.Object.Instantiate(original, position, rotation);
			GameObject gameObjectInstance = instance as GameObject;
			if (gameObjectInstance != null)
			{
				_originals[gameObjectInstance] = original;
			}

			return instance;
		}

		void IUnityObjectManager.Destroy(UnityEngine.Object obj, float delay)
		{
			GameObject pooled = obj as GameObject;
			if (pooled == null || !_originals.ContainsKey(pooled))
			{
				UnityEngine.Object.Destroy(obj, delay);
			}
			else if (delay > 0f)
			{
				// The object stays active and in use until the delay ends.
				StartCoroutine(ReleaseAfter(pooled, delay));
			}
			else
			{
				Release(pooled);
			}
		}

		IEnumerator ReleaseAfter(GameObject pooled, float delay)
		{
			yield return new WaitForSeconds(delay);

			Release(pooled);
		}

		void Release(GameObject pooled)
		{
			// Skipping inactive objects means that releasing the same object twice pushes it only
			// once. An object deactivated elsewhere is not pooled.
			if (pooled == null || !pooled.activeSelf)
			{
				return;
			}

			pooled.SetActive(false);

			Stack<GameObject> free;
			if (!_free.TryGetValue(_originals[pooled], out free))
			{
				free = new Stack<GameObject>();
				_free.Add(_originals[pooled], free);
			}

			free.Push(pooled);
		}
	}
}
