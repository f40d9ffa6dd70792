using System;
using UnityEngine;

public class AirplaneSpawner : MonoBehaviour
{
	public Airplane SpawnAirplane(AirplaneData data, Transform spawnPoint)
	{
		throw new NotImplementedException();
	}

	public T SetControlType<T>(Airplane airplane) where T : AirplaneController
	{
		throw new NotImplementedException();
	}
}
