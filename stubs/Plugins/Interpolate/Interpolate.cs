// Stand-in for the Interpolate spline utility: Catmull-Rom points through the nodes' world positions, read lazily; slices+1 points per segment starting at its node, then the last node (loop closes back to node 0).
using System.Collections.Generic;
using UnityEngine;

public static class Interpolate
{
	public static IEnumerable<Vector3> NewCatmullRom(Transform[] nodes, int slices, bool loop)
	{
		if (nodes == null || nodes.Length == 0)
		{
			yield break;
		}
		int count = nodes.Length;
		int segments = loop && count > 1 ? count : count - 1;
		int steps = Mathf.Max(0, slices) + 1;
		for (int i = 0; i < segments; i++)
		{
			Vector3 p0 = Node(nodes, i - 1, loop);
			Vector3 p1 = Node(nodes, i, loop);
			Vector3 p2 = Node(nodes, i + 1, loop);
			Vector3 p3 = Node(nodes, i + 2, loop);
			for (int j = 0; j < steps; j++)
			{
				yield return CatmullRom(p0, p1, p2, p3, (float)j / steps);
			}
		}
		yield return Node(nodes, segments, loop);
	}

	private static Vector3 Node(Transform[] nodes, int index, bool loop)
	{
		int count = nodes.Length;
		index = loop ? ((index % count) + count) % count : Mathf.Clamp(index, 0, count - 1);
		return nodes[index].position;
	}

	private static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		float t2 = t * t;
		float t3 = t2 * t;
		return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
	}
}
