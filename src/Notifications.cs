/*
 * Schedules the app's local reminder notifications and registers the device for Google Cloud
 * Messaging push. Awake asks for notification permission and clears anything still scheduled;
 * Start registers with GCM and begins listening for incoming pushes. When GCM returns a
 * registration id, the device's language and country are read through Java's Locale class. They
 * are sent with the id to the push server in an OAuth-signed PUT keyed by the device's unique
 * identifier. Local notifications are rebuilt whenever the app pauses or quits, and resuming
 * cancels them and checks for remote messages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Framework;
using Prime31;
using UnityEngine;

public class Notifications : MonoBehaviour
{
    #region Constants

    private static readonly string RemotePushBaseUrl = "http://push.example/apps/flightpilot/notifiers/gcm/device";
    private static readonly string RemotePushConsumerKey = "YOUR_CONSUMER_KEY";
    private static readonly string RemotePushConsumerSecret = "YOUR_CONSUMER_SECRET";

    // Google Dev Console project id
    private static readonly string _gcmSenderID = "YOUR_GCM_SENDER_ID";

    /// <summary>
    /// Type tags passed with each local notification so the three kinds can be told apart; the
    /// per-notification id comes from _currentId instead.
    /// </summary>
    private const int RemindAboutItNotificationId = 2;
    private const int StarterPackNotificationId = 3;
    private const int LotteryTicketNotificationId = 4;

    #endregion

    #region Public constants

    public static readonly string SpecialPackBoughtSaveKey = "SpecialPackBoughtSaveKey";
    public static readonly string FirstDisplayDateTimeSaveKey = "FirstDisplayDateTime";
    /// <summary>
    /// The starter pack reminder fires two hours before this window, counted from the first display
    /// time, runs out.
    /// </summary>
    public static readonly int SpecialPackDurationHours = 48;
    /// <summary>
    /// Seconds in one hour and in one day.
    /// </summary>
    public const int Hour2seg = 3600;
    public const int Days2seg = 86400;

    #endregion

    #region Unity

    private void Awake()
    {
        // Cancelling here removes notifications scheduled during the previous background period,
        // since the player is now in the app.
        GameNotificationServices.RegisterForNotifications();
        GameNotificationServices.CancelAllLocalNotifications();
    }

    private void Start()
    {
        RegisterForPush();
        CheckForIncomingRemoteNotifications();
    }

    #endregion

    #region Public methods

    //************************** Start Push Notification **********************

    void RegisterForPush() {
        // Registration is asynchronous; its outcome arrives through the events subscribed below,
        // which call OnRegistrationSucceeded or OnRegistrationFailed.
        GoogleCloudMessaging.register(_gcmSenderID);

        // listen for registration success and failure events
        GoogleCloudMessagingManager.registrationSucceededEvent += OnRegistrationSucceeded;
        GoogleCloudMessagingManager.registrationFailedEvent += OnRegistrationFailed;
    }

    /// <summary>
    /// Coroutine started from OnRegistrationSucceeded; it sends the token, locale, region and time
    /// zone as form fields and waits for the request to finish without inspecting the response.
    /// </summary>
    IEnumerator SendDeviceToken(string token, string locale, string region, string timeZone)
    {
        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("fields[timezone]", timeZone);
        wwwForm.AddField("fields[token]", token);
        wwwForm.AddField("fields[locale]", locale);
        wwwForm.AddField("fields[region]", region);
        OAuthManager oauth = new OAuthManager(RemotePushConsumerKey, RemotePushConsumerSecret);
        string apiUrl = RemotePushBaseUrl + "/" + SystemInfo.deviceUniqueIdentifier;
        // The OAuth manager signs a PUT request for the device URL with the consumer key and
        // secret and returns the URL to request.
        string url = oauth.generateURL("PUT", apiUrl, null);
        var headers = new Dictionary<string, string> { { "x-li-format", "json" } };
        using (var www = new WWW(url, wwwForm.data, headers))
        {
            yield return www;
        }
    }

    /// <summary>
    /// Unity calls this with true when the app goes to the background and false when it returns;
    /// notifications are cleared first in both cases so a pause never leaves duplicates from an
    /// earlier one.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        CancelNotifications();

        // reschedule notifications in the background
        if (paused)
        {
            ScheduleLocalNotifications();
        }
        else
        {
            // On resume, look for remote notifications that arrived while the app was in the
            // background.
            CheckForIncomingRemoteNotifications();
        }
    }

    public void RescheduleNotifications()
    {
        CancelNotifications();
        ScheduleLocalNotifications();
    }

    public void CancelNotifications()
    {
        GameNotificationServices.ClearLocalNotifications();
        GameNotificationServices.CancelAllLocalNotifications();
    }

    #endregion

    #region Private methods

    private string BuildNumber
    {
        get
        {
            return App.BuildInfo == null ? string.Empty : App.BuildInfo.BuildNumber;
        }
    }

    /// <summary>
    /// Resets the id counter so every rebuild numbers from 1: six come-back reminders take ids 1 to
    /// 6, the starter pack reminder (when scheduled) takes 7, and the lottery reminder takes the
    /// next free id, 7 or 8.
    /// </summary>
    private void ScheduleLocalNotifications()
    {
        _currentId = 1;
        ScheduleComeBackNotifications();
        ScheduleStarterPackNotifications();
        ScheduleLotteryRewardNotifications();
    }

    private void ScheduleLotteryRewardNotifications()
    {
        // Skipped until the app's clock has been validated and the user has a lottery reward date;
        // DateTime.MinValue means no date is set.
        if (!AppDateTime.Validated || App.User.LotteryRewardDate == DateTime.MinValue)
            return;

        var notification = new GameNotificationServices.GameNotification(_currentId++, LotteryTicketNotificationId);
        notification.fireUTCDate = App.User.LotteryRewardDate;
        // The badge shows the id just assigned, because _currentId was already incremented; for
        // the third notification scheduled this is 3.
        notification.badgeCount = _currentId - 1;
        notification.alertBody = Localization.Get("LotteryTicketNotificationMessage");
        GameNotificationServices.ScheduleLocalNotification(notification);
    }

    private void OnApplicationQuit()
    {
        RescheduleNotifications();
    }

    private void ScheduleComeBackNotifications()
    {
        // With no messages to pick from, no come-back reminders are scheduled at all.
        if (_comeBackMessages.Count == 0)
        {
            return;
        }

        ScheduleComeBackForDays(1, 3, 7, 12, 28, 56);
    }

    private void ScheduleStarterPackNotifications()
    {
        if (PlayerPrefs.HasKey(FirstDisplayDateTimeSaveKey) == false)
        {
            return;
        }

        var firstDisplayDateString = PlayerPrefs.GetString(FirstDisplayDateTimeSaveKey, string.Empty);
        // The saved string is parsed with the current culture into local time, so it is compared
        // against DateTime.Now and converted to UTC only when scheduling.
        var firstDisplayDateTime = DateTime.Parse(firstDisplayDateString);
        // For example, a pack first shown at 10:00 gives a fire time of 08:00 two days later (48 -
        // 2 = 46 hours).
        var fireTime = firstDisplayDateTime.AddHours(SpecialPackDurationHours - 2);

        if (fireTime > DateTime.Now)
        {
            var notification = new GameNotificationServices.GameNotification(_currentId++, StarterPackNotificationId);
            notification.fireUTCDate = fireTime.ToUniversalTime();
            notification.badgeCount = _currentId - 1;
            notification.alertBody = "Pilot, this is your last chance to get the starter pack";
            GameNotificationServices.ScheduleLocalNotification(notification);
        }
    }

    private void ScheduleComeBackForDays(params int[] days)
    {
        foreach (var day in days)
        {
            var notification = new GameNotificationServices.GameNotification(_currentId++, RemindAboutItNotificationId);
            notification.fireUTCDate = DateTime.UtcNow.AddDays(day);
            notification.badgeCount = _currentId - 1;
            // Random.Range with int bounds excludes the upper bound, so the index always falls
            // inside the message list.
            notification.alertBody = Localization.Get(_comeBackMessages[UnityEngine.Random.Range(0, _comeBackMessages.Count)]);
            GameNotificationServices.ScheduleLocalNotification(notification);
        }
    }

    public void OnRegistrationSucceeded(string registrationId)
    {
        Analytics.RemoteNotificationsAccepted();

        Debug.Log("OnRegistrationSucceeded: " + registrationId);

        // An empty registration id triggers another registration attempt instead of sending a
        // token.
        if (string.IsNullOrEmpty(registrationId))
        {
            GoogleCloudMessaging.register(_gcmSenderID);
        }
        else
        {
            var localeClass = new AndroidJavaClass("java.util.Locale");
            var defaultLocale = localeClass.CallStatic<AndroidJavaObject>("getDefault");
            var region = defaultLocale.Call<string>("getCountry");
            var language = defaultLocale.Call<string>("getLanguage");

            Debug.Log("region: " + region + " locale: " + language);
            if (string.IsNullOrEmpty(region) || string.IsNullOrEmpty(language))
                return;

            // The time zone is sent as an empty string.
            StartCoroutine(SendDeviceToken(registrationId, language, region, string.Empty));
        }
    }

    public void OnRegistrationFailed(string error)
    {
        Analytics.RemoteNotificationsRegistrationError(error);
    }

    private void CheckForIncomingRemoteNotifications()
    {
        // register for GCM notifications
        GoogleCloudMessagingManager.notificationReceivedEvent -= NotificationReceived;
        // Paired with the removal just above, so repeated calls from Start and from every resume
        // never stack duplicate handlers.
        GoogleCloudMessagingManager.notificationReceivedEvent += NotificationReceived;
        GoogleCloudMessaging.checkForNotifications();
    }

    /// <summary>
    /// Only logs each key and value of the received payload.
    /// </summary>
    private void NotificationReceived(Dictionary<string, object> message)
    {
        Debug.Log("Notification Received");

        foreach (var entry in message)
        {
            Debug.Log(entry.Key + ": " + entry.Value);
        }
    }

    #endregion

    #region Private properties

    /// <summary>
    /// Localization keys for the come-back reminder texts, assigned in the inspector.
    /// </summary>
    [SerializeField]
    private List<string> _comeBackMessages;

    private int _currentId;

    #endregion
}
