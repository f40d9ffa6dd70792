using System;
using System.Collections.Generic;
using UnityEngine;

public class SpaceSubdivisionNavigator
{
	private readonly SpaceSubdivisionData _data;

	public event Action EventRegionsChanged;

	public SpaceSubdivisionNavigator(SpaceSubdivisionData data)
	{
		_data = data;
	}

	public void UpdateSurroundingRegions(Vector3 position, int radius, ref List<SpaceSubdivisionData.SubdivisionRegion> regions)
	{
		throw new NotImplementedException();
	}
}
