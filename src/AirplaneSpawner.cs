/*
 * Spawns an airplane prefab at a spawn point and leaves it with a controller of the requested
 * type, reusing one already on it.
 */
using System;
using UnityEngine;

public class AirplaneSpawner : MonoBehaviour
{
	public Airplane SpawnAirplane(AirplaneData data, Transform spawnPoint)
	{
		GameObject airplane = Instantiate(data.Airplane, spawnPoint.position, spawnPoint.rotation) as GameObject;
		return airplane.GetComponent<Airplane>();
	}

	public T SetControlType<T>(Airplane airplane) where T : AirplaneController
	{
		foreach (AirplaneController controller in airplane.GetComponents<AirplaneController>())
		{
			if (controller is T)
			{
				return (T)controller;
			}
			// Controllers of other types found before a match are destroyed; Unity removes them at
			// the end of the frame.
			Destroy(controller);
		}
		return airplane.gameObject.AddComponent<T>();
	}
}
