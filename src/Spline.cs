/*
 * Editor-time tool that turns local-space control points into a flat ribbon mesh.
 * CalculateSplinePoints samples a Hermite curve through the points at roughly even spacing.
 * GenerateGeometry then builds a strip of the given width around those samples on the MeshFilter.
 * Both run in Update only after something sets dirty. In play mode the component removes itself
 * and leaves the last generated mesh in place.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode, RequireComponent(typeof(MeshRenderer)), RequireComponent(typeof(MeshFilter))]
public class Spline : MonoBehaviour
{
	public Vector3[] controlPoints = new Vector3[]{new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(20, 0, 0)};
	public float width = 1.0f;
	public float step = 0.1f;
	
	private List<Vector3> points = new List<Vector3>();
	public float controlSize = 1.0f;
	public float pointSize = 0.1f;
	public Vector3 normalDirection = new Vector3(0, 0, 1);
	public bool showPoints = true;
	
	private Vector3[] 	vertices;
	private Vector4[] 	tangents;
	private Vector2[] 	uvs;
	private int[] 		triangles;
	
	[System.NonSerialized] public bool dirty = false;
	
	private MeshFilter meshFilter;
	
	void Start()
	{
		if (Application.isPlaying)
		{
			// OnDestroy returns early in play mode, so removing the component here keeps the
			// generated mesh.
			Destroy(this);
			return;
		}
		
		meshFilter = GetComponent<MeshFilter>();
	}
	
	void Update()
	{
		if (dirty)
		{
			CalculateSplinePoints();
			GenerateGeometry();
			dirty = false;
		}
	}
	
	void CalculateSplinePoints()
	{
		points.Clear();
		if (controlPoints == null || controlPoints.Length < 2)
			return;
		// A non-positive step would never advance t, so it is replaced and written back to the
		// field.
		if (step <= 0)
			step = 0.01f;
		
		Vector3 p0, p1, m0, m1;
		float t = 1.0f;
		
		for (int i = 0; i < controlPoints.Length - 1; i++)
		{
			p0 = controlPoints[i];
			p1 = controlPoints[i + 1];
			
			// Catmull-Rom style tangents, half the span between the neighbouring points, with
			// one-sided differences at the first and last points.
			if (i > 0)
				m0 = .5f * (controlPoints[i + 1] - controlPoints[i - 1]);
			else
				m0 = controlPoints[i + 1] - controlPoints[i];
			
			if (i < controlPoints.Length - 2)
				m1 = .5f * (controlPoints[i + 2] - controlPoints[i]);
			else
				m1 = controlPoints[i + 1] - controlPoints[i];
			
			// t carries leftover overshoot between segments: starting at 1 it becomes 0 for the
			// first segment, and a segment ending at 1.03 starts the next at 0.03.
			t -= 1.0f;
			
			while (t < 1.0f)
			{
				// Derivative of the Hermite curve; its length is the curve's speed at t.
				Vector3 normFactor = (6 * t*t - 6 * t) * p0 + (3 * t*t - 4*t + 1) * m0 + (-6 * t*t + 6 * t) * p1 + (3 * t*t - 2*t) * m1;
				float normDivider = normFactor.magnitude;
				
				Vector3 point = (2 * t*t*t - 3 * t*t + 1) * p0 + (t*t*t - 2 * t*t + t) * m0 + (-2 * t*t*t + 3 * t*t) * p1 + (t*t*t - t*t) * m1;
				points.Add(point);
				
				// Dividing by that speed makes each advance cover about step units of arc length,
				// keeping samples evenly spaced even where control points are far apart.
				t += step / normDivider;
			}
		}
	}
	
	void GenerateGeometry()
	{
		Mesh mesh = meshFilter.sharedMesh;
		// Only a mesh this component made is rewritten; any other (e.g. a project asset) is replaced, not changed.
		if (!mesh || mesh.name != "GeneratedMesh")
		{
			mesh = new Mesh();
			mesh.name = "GeneratedMesh";
			meshFilter.sharedMesh = mesh;
		}
		
		vertices = new Vector3[2 * points.Count];
		tangents = new Vector4[2 * points.Count];
		uvs = new Vector2[2 * points.Count];
		// Two triangles per gap between consecutive samples, three indices each.
		triangles = new int[3 * Mathf.Max(0, 2 * points.Count - 2)];
		float uf = 1.0f / points.Count;
		
		for (int i = 0; i < points.Count; i++)
		{
			Vector3 side;
			if (i == points.Count - 1)
			{
				// The last sample has no next point, so it reuses the direction from the previous
				// one; the side comes from crossing that direction with normalDirection.
				side = Vector3.Cross(points[i] - points[i - 1], normalDirection);
				Vector3 sideNorm = side.normalized;
				
				vertices[2 * i] = points[i] + sideNorm * width / 2;
				vertices[2 * i + 1] = points[i] - sideNorm * width / 2;
				
				tangents[2 * i] = (points[i] - points[i - 1]).normalized;
				tangents[2 * i + 1] = tangents[2 * i];
			}
			else
			{
				side = Vector3.Cross(points[i + 1] - points[i], normalDirection);
				Vector3 sideNorm = side.normalized;
				
				vertices[2 * i] = points[i] + sideNorm * width / 2;
				vertices[2 * i + 1] = points[i] - sideNorm * width / 2;
				
				tangents[2 * i] = (points[i + 1] - points[i]).normalized;
				tangents[2 * i + 1] = tangents[2 * i];
			}
			
			// U runs i / Count along the strip, e.g. 4 samples give 0, 0.25, 0.5 and 0.75, and V
			// is 0 and 1 across it.
			uvs[2 * i] = new Vector2(i * uf, 0f);
			uvs[2 * i + 1] = new Vector2(i * uf, 1f);
			
			if (i != points.Count - 1)
			{
				// The quad between samples i and i + 1 is split into triangles (2i, 2i+1, 2i+3)
				// and (2i, 2i+3, 2i+2).
				triangles[6 * i] = 2 * i;
				triangles[6 * i + 1] = 2 * i + 1;
				triangles[6 * i + 2] = 2 * i + 3;
				
				triangles[6 * i + 3] = 2 * i;
				triangles[6 * i + 4] = 2 * i + 3;
				triangles[6 * i + 5] = 2 * i + 2;
			}
		}
		
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.tangents = tangents;
		mesh.triangles = triangles;
		
		mesh.RecalculateNormals();
	}
	
	void OnDestroy()
	{
		if (Application.isPlaying)
			return;
		
		if (meshFilter && meshFilter.sharedMesh && meshFilter.sharedMesh.name == "GeneratedMesh")
		{
			// Only the generated mesh is destroyed; assets are never allowed to be.
			DestroyImmediate(meshFilter.sharedMesh);
			meshFilter.sharedMesh = null;
		}
	}
	
	void OnDrawGizmosSelected()
	{
		if (showPoints)
		{
			for (int i = 0; i < points.Count; i++)
			{
				// Samples are stored in local space, so they are moved to world space for drawing.
				Gizmos.DrawSphere(transform.TransformPoint(points[i]), pointSize);
			}
		}

    }
}
