/*
 * Describes a scene split into square regions on the XZ plane, stored row by row. Each region
 * lists the objects to place in it with their position and rotation. Instance is a run-time slot
 * left out of serialization.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpaceSubdivisionData : ScriptableObject
{
	[Serializable]
	public class SubdivisionRegion
	{
		[SerializeField]
		private List<SubdivisionElement> _elements = new List<SubdivisionElement>();

		public List<SubdivisionElement> Elements { get { return _elements; } }
	}

	[Serializable]
	public class SubdivisionElement
	{
		[SerializeField]
		private GameObject _object;
		[SerializeField]
		private Vector3 _position;
		[SerializeField]
		private Quaternion _rotation;
		[NonSerialized]
		public GameObject Instance;

		public GameObject Object { get { return _object; } }
		public Vector3 Position { get { return _position; } }
		public Quaternion Rotation { get { return _rotation; } }
	}

	[SerializeField]
	private Vector3 _origin;
	[SerializeField]
	private float _regionSize = 500f;
	[SerializeField]
	private int _columns;
	[SerializeField]
	private List<SubdivisionRegion> _regions = new List<SubdivisionRegion>();

	public Vector2 CellOf(Vector3 position)
	{
		// Floors, so negative offsets land in negative cells: origin 0, size 500, x 1200 and z -10
		// give (2, -1).
		return new Vector2(Mathf.Floor((position.x - _origin.x) / _regionSize), Mathf.Floor((position.z - _origin.z) / _regionSize));
	}

	public SubdivisionRegion GetRegion(int column, int row)
	{
		int index = row * _columns + column;
		// Row-major: with 4 columns, cell (1, 2) is index 9. Rows past the end of the list give
		// null, like other cells outside the grid.
		if (column < 0 || column >= _columns || row < 0 || index >= _regions.Count)
		{
			return null;
		}
		return _regions[index];
	}
}
