/*
 * Sets the scene-wide RenderSettings.fog flag from App.Quality.LevelFog, so it affects the whole
 * scene, not only this object.
 */
using UnityEngine;

/// <summary>
/// Enables or disables level fog based on user quality settings.
/// </summary>
public class QualityLevelFogEnabler : QualityEnablerBase
{
    /// <summary>
    /// Update fog.
    /// </summary>
    protected override void UpdateQuality()
    {
        RenderSettings.fog = App.Quality.LevelFog;
    }
}
