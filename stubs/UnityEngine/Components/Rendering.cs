// Stand-in for Unity's Renderer, MeshRenderer, Material, Mesh and MeshFilter: nothing is drawn; they keep what is set, material getters make a per-renderer copy as Unity does, and meshes compute their bounds.
using System;

namespace UnityEngine
{
	public class Material : Object
	{
		internal Object m_Owner;

		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public Shader shader { get; set; }

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
			shader = source.shader;
		}
	}

	public class Renderer : Component
	{
		private Material[] m_Materials = new Material[1];

		public Material sharedMaterial { get { return m_Materials.Length > 0 ? m_Materials[0] : null; } set { Material[] m = Copy(m_Materials, 1); m[0] = value; m_Materials = m; } }
		public Material[] sharedMaterials { get { return Copy(m_Materials, 0); } set { m_Materials = Copy(value, 0); } }
		public Material material { get { return materials[0]; } set { sharedMaterial = value; } }
		public Material[] materials { get { Material[] m = Copy(m_Materials, 1); for (int i = 0; i < m.Length; i++) m[i] = Own(m[i]); m_Materials = m; return Copy(m, 0); } set { sharedMaterials = value; } }

		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				Mesh mesh = filter != null ? filter.sharedMesh : null;
				return mesh != null ? Collider.BoxBounds(transform, mesh.bounds.center, mesh.bounds.size) : new Bounds(transform.position, Vector3.zero);
			}
		}

		private Material Own(Material m)
		{
			if (m != null && m.m_Owner == this)
				return m;
			Material copy = m != null ? new Material(m) : new Material((Shader)null);
			copy.name = (m != null ? m.name : "Default-Material") + " (Instance)";
			copy.m_Owner = this;
			return copy;
		}

		private static Material[] Copy(Material[] source, int minLength)
		{
			Material[] result = new Material[Math.Max(minLength, source != null ? source.Length : 0)];
			if (source != null)
				Array.Copy(source, result, source.Length);
			return result;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public sealed class Mesh : Object
	{
		private Vector3[] m_Vertices = new Vector3[0];
		private Vector4[] m_Tangents = new Vector4[0];
		private Vector2[] m_Uv = new Vector2[0];
		private int[] m_Triangles = new int[0];

		public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); } }
		public Vector4[] tangents { get { return Copy(m_Tangents); } set { m_Tangents = Copy(value); } }
		public Vector2[] uv { get { return Copy(m_Uv); } set { m_Uv = Copy(value); } }
		public int[] triangles { get { return Copy(m_Triangles); } set { m_Triangles = Copy(value); RecalculateBounds(); } }
		public Bounds bounds { get; set; }

		public void Clear()
		{
			m_Vertices = new Vector3[0];
			m_Tangents = new Vector4[0];
			m_Uv = new Vector2[0];
			m_Triangles = new int[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			Bounds b = new Bounds(m_Vertices.Length > 0 ? m_Vertices[0] : Vector3.zero, Vector3.zero);
			foreach (Vector3 v in m_Vertices)
				b.Encapsulate(v);
			bounds = b;
		}

		/// <summary>
		/// Does nothing here, and the mesh keeps no normals; Unity computes vertex normals from the
		/// vertices and triangles.
		/// </summary>
		public void RecalculateNormals() { }

		private static T[] Copy<T>(T[] source) { return source != null ? (T[])source.Clone() : new T[0]; }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}
}
