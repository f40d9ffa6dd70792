/*
 * Treats the direct children found at Awake as balloons: PlaceLoonsRandom scatters them over the
 * map above the ground. Each Update checks active balloons against the airplane; a balloon within
 * _pickRadius adds one to the user's TotalLoons, raises EventBalloonAquired and is placed again
 * elsewhere.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BalloonManager : MonoBehaviour
{
	[SerializeField]
	private float _mapSize = 15000f;
	[SerializeField]
	private float _minHeight = 50f;
	[SerializeField]
	private float _maxHeight = 400f;

	[SerializeField]
	private float _pickRadius = 30f;

	private List<Transform> _balloons = new List<Transform>();
	private Airplane _airplane;

	public event Action EventBalloonAquired;

	private void Awake()
	{
		foreach (Transform balloon in transform)
		{
			_balloons.Add(balloon);
		}
	}

	public void PlaceLoonsRandom()
	{
		foreach (Transform balloon in _balloons)
		{
			Place(balloon);
		}
	}

	private void Place(Transform balloon)
	{
		// The ray starts 10000 units up and looks down for the Terrain or Water layers; with no
		// hit, the ground is taken as height 0.
		Vector3 position = new Vector3(UnityEngine.Random.Range(-_mapSize, _mapSize), 10000f, UnityEngine.Random.Range(-_mapSize, _mapSize));
		RaycastHit hit;
		if (Physics.Raycast(new Ray(position, -Vector3.up), out hit, Mathf.Infinity, LayerMask.GetMask("Terrain", "Water")))
		{
			position = hit.point;
		}
		else
		{
			position.y = 0f;
		}
		// The random height is added above the ground point, between _minHeight and _maxHeight.
		position.y += UnityEngine.Random.Range(_minHeight, _maxHeight);
		balloon.position = position;
		balloon.gameObject.SetActive(true);
	}

	private void Update()
	{
		if (_airplane == null)
		{
			// The airplane is searched for each frame until one exists, then kept.
			_airplane = FindObjectOfType<Airplane>();
			if (_airplane == null)
			{
				return;
			}
		}
		foreach (Transform balloon in _balloons)
		{
			// Inactive balloons are skipped; Place reactivates a picked one at its new spot.
			if (balloon.gameObject.activeSelf && Vector3.Distance(balloon.position, _airplane.Position) <= _pickRadius)
			{
				App.User.TotalLoons++;
				if (EventBalloonAquired != null)
				{
					EventBalloonAquired();
				}
				Place(balloon);
			}
		}
	}
}
