/*
 * Publishes a base map texture as the global shader texture _BaseMapTex on Awake, in edit mode
 * too, and offers context-menu actions that set the basemap distance of the terrain.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Terrain))]
public class TerrainTextures : MonoBehaviour
{
	[SerializeField]
	private Texture _basemapTexture;
	
	private void Awake()
	{
		UpdateMaterial();
	}
	
	[ContextMenu("Update Material")]
	private void UpdateMaterial()
	{
		Shader.SetGlobalTexture("_BaseMapTex", _basemapTexture);	
	}
	
	[ContextMenu("Disable Base Map")]
	private void DisableBaseMap()
	{
		// A distance this large keeps the terrain off its base map at any practical range.
		GetComponent<Terrain>().basemapDistance = 1000000.0f;
	}
	
	[ContextMenu("Enable Base Map")]
	private void EnableBaseMap()
	{
		GetComponent<Terrain>().basemapDistance = 2000.0f;
	}
}
