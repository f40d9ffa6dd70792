/*
 * Copies the heightmap pixel error and base map distance from App.Quality to the Terrain on this
 * object whenever quality is applied.
 */
using UnityEngine;

/// <summary>
/// Quality Terrain Change Clas.
/// Changes the terrain render quality
/// </summary>
public class QualityTerrainChange : QualityEnablerBase
{
    /// <summary>
    /// Updates quality.
    /// </summary>
    protected override void UpdateQuality()
    {
        GetComponent<Terrain>().heightmapPixelError = App.Quality.TerrainPixelError;
        GetComponent<Terrain>().basemapDistance = App.Quality.TerrainBaseMapDist;
    }
}
