/*
 * Base for components that apply one quality setting. Awake subscribes UpdateQuality to
 * App.Quality.LevelChanged and applies it once immediately. OnDestroy unsubscribes only while the
 * App singleton is still valid.
 */
using UnityEngine;

public abstract class QualityEnablerBase : MonoBehaviour
{
    protected abstract void UpdateQuality();

    /// <summary>
    /// Mono behavior method.	Called when the script is being loaded.
    /// </summary>
    private void Awake()
    {
        App.Quality.LevelChanged += UpdateQuality;
        UpdateQuality();
    }

    /// <summary>
    /// Mono behavior method. Called when the MonoBehaviour will be destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if (Framework.Singleton<App>.IsValid)
            App.Quality.LevelChanged -= UpdateQuality;
    }
}
