/// <summary>
/// Quality Shadow Enabler.
/// </summary>
public class QualityShadowEnabler : QualityEnablerBase
{
    /// <summary>
    /// Update.
    /// </summary>
    protected override void UpdateQuality()
    {
        // Deactivates the whole object; its event subscription remains, so a later quality change
        // can reactivate it.
        this.gameObject.SetActive(App.Quality.ProjectedShadow);
    }
}
