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
}
