// Stand-in for Unity's Terrain and TerrainData: nothing is drawn; TerrainCollider's raycasts see a flat terrain at its transform's height over terrainData.size (x/z).

namespace UnityEngine
{
	public class TerrainData : Object
	{
		public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);
	}

	public class Terrain : Behaviour
	{
		public float basemapDistance { get; set; } = 1000f;
		public float heightmapPixelError { get; set; } = 5f;
	}
}
