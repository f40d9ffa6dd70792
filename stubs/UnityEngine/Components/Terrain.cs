// Stand-in for Unity's Terrain and TerrainData: nothing is drawn; the terrain is flat at its transform's height over terrainData.size (x/z), which TerrainCollider uses for raycasts.
using System;

namespace UnityEngine
{
	public class TerrainData : Object
	{
		public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);
	}

	public class Terrain : Behaviour
	{
		public TerrainData terrainData { get; set; }
		public float basemapDistance { get; set; } = 1000f;
		public float heightmapPixelError { get; set; } = 5f;

		public static Terrain activeTerrain
		{
			get
			{
				foreach (Terrain terrain in FindObjectsOfType<Terrain>())
					if (terrain.enabled)
						return terrain;
				return null;
			}
		}

		public float SampleHeight(Vector3 worldPosition) { return 0f; }
	}
}
