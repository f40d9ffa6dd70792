/*
 * Shows a rate-the-app popup at most once per install, gated by remote config settings.
 * AskForRating checks the saved asked flag, network reachability, the Enabled switch and the level
 * and star thresholds. Only then does it open the shared InfoPopupScreen with a localized title
 * and message. Choosing continue opens the store URL matching the current operating system, and
 * both buttons detach the popup handlers.
 */
using UnityEngine;
using System.Collections.Generic;

public class AppRater : Framework.AutoCreateSingleton<AppRater>
{
    #region saveTag
    class SaveTag
    {
        public static readonly string AskedForRating = "AppRaterAskedForRating";
    }
    #endregion

    #region Config
    /// <summary>
    /// Filled from the "AppRater" remote config entry. Default leaves Enabled false, so when that
    /// entry is missing AskForRating always returns false.
    /// </summary>
    class Config
    {
        public static readonly Config Default = new Config();

        public bool Enabled;
        public int MinimumLevelNumber;
        public string ButtonYes = "Rate It";
        public string ButtonNo = "No";
        public int MinimumStars = 6;

        /// <summary>
        /// The "*" key is the fallback, used only when no other key matches the operating system
        /// string.
        /// </summary>
        public Dictionary<string, string> Url = new Dictionary<string, string>() 
        { // default
            {"*", "market://details?id=com.zalnoro.flightpilot"},
        };

        public Dictionary<string, string> Title = new Dictionary<string, string>();

        public Dictionary<string, string> Message = new Dictionary<string, string>();

        public string GetOSUrl()
        {
            if (Url == null)
            {
                return null;
            }

            string operatingSystem = SystemInfo.operatingSystem;
            // The first key found inside SystemInfo.operatingSystem wins. Dictionary enumeration
            // order is not guaranteed, so keys that overlap, such as one being a substring of
            // another, can resolve either way.
            foreach (var pair in Url)
            {
                if (operatingSystem.Contains(pair.Key))
                {
                    return pair.Value;
                }
            }
            if (Url.ContainsKey("*"))
            {
                return Url["*"];
            }

            return null;
            
        }

        public string GetTitle()
        {
            if (Title == null)
            {
                return null;
            }

            string title = null;
            // Looks up by the current language name and falls back to the key "AppRateTitle". The
            // result is localized if it exists as a localization key and is otherwise shown as
            // literal text; GetMessage follows the same pattern.
            if (!Title.TryGetValue(App.CurrentLanguage.ToString(), out title))
            {
                title = "AppRateTitle";
            }

            if (Localization.Exists(title))
            {
                return Localization.Get(title);
            }

            return title;
        }

        public string GetMessage()
        {
            if (Message == null)
            {
                return null;
            }

            string msg = null;
            if (!Message.TryGetValue(App.CurrentLanguage.ToString(), out msg))
            {
                msg = "AppRateMessage";
            }

            if (Localization.Exists(msg))
            {
                return Localization.Get(msg);
            }

            return msg;
        }
    }
    #endregion


    public static bool AskedForRating
    {
        get
        {
            // A missing key reads as 0, so a fresh install has not been asked.
            return PlayerPrefs.GetInt(SaveTag.AskedForRating) != 0;
        }
    }

    private static Config GetConfig()
    {
        return App.RemoteConfig.Get<Config>("AppRater") ?? Config.Default;
    }

    public static bool AskForRating(int levelNumber, int stars)
    {
        if (AskedForRating)
        {
            return false;
        }

        // The asked flag is not set on this path, so a later call can still show the popup.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // no network connection; wait for next chance
            return false;
        }

        Config config = GetConfig();
        if (!config.Enabled)
        {
            return false;
        }

        // With MinimumLevelNumber 5 and MinimumStars 3, level 5 with 3 stars passes, while level 4
        // or 2 stars returns false.
        if (levelNumber < config.MinimumLevelNumber || stars < config.MinimumStars)
        {
            return false;
        }

        AppRater.Instance.ShowRatingPopup(config);
        // The flag is saved as soon as the popup is shown, whatever the user then chooses, so the
        // prompt never repeats.
        PlayerPrefs.SetInt(SaveTag.AskedForRating, 1);
        PlayerPrefs.Save();
        return true;
    }

    private static void _askForReview(string title, string message, string iTunesUrl, bool displayLater)
    {
    }

    private static void _continueToRateURL()
    {
    }

    private void ShowRatingPopup(Config config)
    {
        AskForReview(config.GetTitle(), config.GetMessage(), config.GetOSUrl(), false, config.ButtonYes, config.ButtonNo, string.Empty);
        Analytics.ShowReviewPopup();
    }

    /// <summary>
    /// The iTunesUrl, displayLater and buttonLater arguments are not used here. Both handlers are
    /// attached on every call, and each handler removes both, so repeated popups do not stack
    /// subscriptions.
    /// </summary>
    private void AskForReview(string title, string message, string iTunesUrl, bool displayLater, string buttonYes, string buttonNo, string buttonLater)
    {
        InfoPopupScreen infoPopup = FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
        infoPopup.Show();
        infoPopup.Setup(title, message, buttonNo, buttonYes);
        infoPopup.EventButtonPressed += RateContinue;
        infoPopup.EventCancelPressed += RateCancel;
    }

    private void RateContinue()
    {
        InfoPopupScreen infoPopup = FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
        infoPopup.EventButtonPressed -= RateContinue;
        infoPopup.EventCancelPressed -= RateCancel;
        ContinueToRateURL();
    }

    private void RateCancel()
    {
        InfoPopupScreen infoPopup = FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
        infoPopup.EventButtonPressed -= RateContinue;
        infoPopup.EventCancelPressed -= RateCancel;
    }

    private void AskLikeGame(string title, string message, string buttonYes, string buttonNo)
    {
    }

    private void ContinueToRateURL()
    {
        // The URL is read from remote config again at click time rather than taken from the config
        // that opened the popup.
        Application.OpenURL(GetConfig().GetOSUrl());
    }

    private void AppLikeOptionSelected(string option)
    {
        // Only the exact string "like" leads to the rating popup; any other value is logged as a
        // no.
        if (option == "like")
        {
            Analytics.LikeGameYesSelected();
            ShowRatingPopup(GetConfig());
        }
        else
        {
            Analytics.LikeGameNoSelected();
        }
    }

    private void AppReviewOptionSelected(string option)
    {
        if (option == "review")
        {
            Analytics.ReviewAppSelected();
            ContinueToRateURL();
        }
        else
        {
            Analytics.CancelReviewSelected();
        }

        // The singleton's game object is destroyed after either choice.
        Destroy(gameObject);
    }

}
