/*
 * Switches an AudioReverbZone and an AudioReverbFilter on this object on or off together to match
 * App.Quality.AudioDsp. Only the types actually present are touched.
 */
using System;
using UnityEngine;

/// <summary>
/// Enables or disables audio reverb zone based on user quality settings.
/// </summary>
public class QualityAudioDspEnabler : QualityEnablerBase
{
    private static readonly Type[] DspTypes =
        new Type[] { typeof(AudioReverbZone), typeof(AudioReverbFilter) };

    /// <summary>
    /// Update reverb zone.
    /// </summary>
    protected override void UpdateQuality()
    {
        foreach (Type type in DspTypes)
        {
            Behaviour dspBehaviour = GetComponent(type) as Behaviour;
            if (dspBehaviour != null)
                dspBehaviour.enabled = App.Quality.AudioDsp;
        }
    }
}
