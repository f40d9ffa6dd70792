/*
 * Keeps a list of the regions around a moving position. It rebuilds the list only when the cell or
 * radius changes, then raises EventRegionsChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpaceSubdivisionNavigator
{
	private readonly SpaceSubdivisionData _data;
	private bool _located;
	private int _column;
	private int _row;
	private int _radius;

	public event Action EventRegionsChanged;

	public SpaceSubdivisionNavigator(SpaceSubdivisionData data)
	{
		_data = data;
	}

	public void UpdateSurroundingRegions(Vector3 position, int radius, ref List<SpaceSubdivisionData.SubdivisionRegion> regions)
	{
		Vector2 cell = _data.CellOf(position);
		int column = (int)cell.x;
		int row = (int)cell.y;
		if (_located && column == _column && row == _row && radius == _radius)
		{
			return;
		}
		_located = true;
		_column = column;
		_row = row;
		_radius = radius;
		regions.Clear();
		// Covers a square of side 2 × radius + 1: radius 1 at cell (0, 0) checks nine cells but
		// adds only the four inside the grid.
		for (int r = row - radius; r <= row + radius; r++)
		{
			for (int c = column - radius; c <= column + radius; c++)
			{
				SpaceSubdivisionData.SubdivisionRegion region = _data.GetRegion(c, r);
				if (region != null)
				{
					regions.Add(region);
				}
			}
		}
		if (EventRegionsChanged != null)
		{
			EventRegionsChanged();
		}
	}
}
