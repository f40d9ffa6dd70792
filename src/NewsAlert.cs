using UnityEngine;

/// <summary>
/// News alert controls the visibility state for the alert UI widget.
/// </summary>
public class NewsAlert : MonoBehaviour
{
    #region Serialized fields

    /// <summary>
    /// Alert widget.
    /// </summary>
    [SerializeField]
    private UIWidget _alert;

    #endregion

    #region Unity event handler methods

    void OnEnable()
    {
        _alert.gameObject.SetActive(NewsScreen.HasUnreadNews);
    }

    /// <summary>
    /// Occurs when the remote configuration is changed.
    /// </summary>
    void OnRemoteConfigChanged()
    {
        _alert.gameObject.SetActive(NewsScreen.HasUnreadNews);
    }
    #endregion
}
