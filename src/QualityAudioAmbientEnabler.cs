/*
 * Turns the AudioSource on this object on or off to match App.Quality.AudioAmbient; objects
 * without one are skipped.
 */
using UnityEngine;

/// <summary>
/// Enables or disables ambient audio source based on user quality settings.
/// </summary>
public class QualityAudioAmbientEnabler : QualityEnablerBase
{
    /// <summary>
    /// Update audio source.
    /// </summary>
    protected override void UpdateQuality()
    {
        if (audio != null)
            audio.enabled = App.Quality.AudioAmbient;
    }
}
