using System;
using UnityEngine;

/// <summary>
/// News screen shows the server-side news in a screen.
/// </summary>
public class NewsScreen : UIScreen
{
    #region Nested classes

    private class Config
    {
        /// <summary>
        /// Enabled.
        /// </summary>
        public bool Enabled;

        /// <summary>
        /// News text.
        /// </summary>
        public string Text = string.Empty;

        public static readonly Config Default = new Config();
    }

    #endregion

    #region Events

    public Action EventBackPressed;

    #endregion

    #region Serialized fields

    /// <summary>
    /// Label.
    /// </summary>
    [SerializeField]
    private UILabel _newsLabel;

    /// <summary>
    /// Empty text localization id.
    /// </summary>
    [SerializeField]
    private string _emptyText;

    #endregion

    #region Private fields

    private TopBarController _topBar;

    #endregion

    #region Static properties

    /// <summary>
    /// Gets the configuration.
    /// </summary>
    /// <returns>The configuration.</returns>
    private static Config GetConfig()
    {
        return App.RemoteConfig.Get<Config>("News") ?? Config.Default;
    }

    /// <summary>
    /// Gets or sets the last read news text.
    /// </summary>
    /// <value>The last read news text.</value>
    private static string LastReadText
    {
        get
        {
            return PlayerPrefs.GetString("NewsLastReadText", string.Empty);
        }

        set
        {
            PlayerPrefs.SetString("NewsLastReadText", value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance has unread news.
    /// </summary>
    /// <value><c>true</c> if this instance has unread news; otherwise, <c>false</c>.</value>
    public static bool HasUnreadNews
    {
        get
        {
            Config config = GetConfig();
            if (string.IsNullOrEmpty(config.Text))
            {
                return false;
            }

            return LastReadText != config.Text;
        }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Occurs when the back button is pressed.
    /// </summary>
    public void BackPressed()
    {
        if (EventBackPressed != null)
        {
            EventBackPressed();
        }
    }
    #endregion

    #region Unity event handler methods

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        _topBar = GameObject.FindObjectOfType<TopBarController>();
    }

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    void OnEnable()
    {
        UpdateUI();
        _topBar.RegisterBack(BackPressed);
    }

    /// <summary>
    /// Raises the disable event.
    /// </summary>
    void OnDisable()
    {
        _topBar.UnregisterBack(BackPressed);
    }

    /// <summary>
    /// Occurs when the remote configuration is changed.
    /// </summary>
    void OnRemoteConfigChanged()
    {
        UpdateUI();
    }

    /// <summary>
    /// Updates the UI.
    /// </summary>
    private void UpdateUI()
    {
        Config config = GetConfig();
        if (!string.IsNullOrEmpty(config.Text))
        {
            _newsLabel.text = config.Text;
            LastReadText = config.Text;
        }
        else
        {
            _newsLabel.text = Localization.Get(_emptyText);
            LastReadText = string.Empty;
        }
    }
    #endregion
}
