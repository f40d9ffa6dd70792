/*
 * Keeps a UTC clock corrected by a server-supplied offset, and reports whether that correction can
 * currently be trusted. On Awake it reads the device boot time through an Android Java class and
 * compares it with the boot time saved in PlayerPrefs. If the two are within 10 seconds, it
 * restores the saved offset, marks the clock validated and raises TimeValidated. When remote
 * config reports a server time, it recomputes the offset, saves it with the current boot time and
 * raises the event again. Every frame and on pause, validation is dropped if the reported boot
 * time has moved.
 */
using UnityEngine;
using System;

public class AppDateTime : MonoBehaviour
{
    private static AppDateTime _instance;
    /// <summary>
    /// Boot time arrives as milliseconds since this UTC instant, so a value of 1000 becomes
    /// 1970-01-01 00:00:01 UTC.
    /// </summary>
    static readonly DateTime Epoch = new DateTime(1970,1,1, 0, 0, 0, DateTimeKind.Utc);
    private DateTime _lastBootTime;
    /// <summary>
    /// Holds server time minus device UTC time; it is only added to UtcNow while _validated is
    /// true.
    /// </summary>
    private TimeSpan _serverOffset = TimeSpan.Zero;
    private bool _validated = false;
    /// <summary>
    /// Created on the first GetUtcBootTime call and reused afterwards, because CheckValid calls it
    /// every frame.
    /// </summary>
    private static AndroidJavaClass _javaDateTime = null;
    public static event Action TimeValidated;

    private static AppDateTime Instance
    {
        get
        {
            // The instance is looked up lazily in the scene; if none exists, UtcNow and Validated
            // throw a NullReferenceException when they call through the null reference.
            if (!_instance)
            {
                _instance = FindObjectOfType<AppDateTime>();
            }

            return _instance;
        }
    }
    
    public static DateTime UtcNow
    {
        get
        {
            return Instance.GetUtcNow();
        }
    }

    public static bool Validated
    {
        get
        {
            return Instance.GetValidated();
        }
    }

    private static DateTime GetUtcBootTime()
    {
        if (_javaDateTime == null)
        {
            _javaDateTime = new AndroidJavaClass("com.zalnoro.appdatetime.AppDateTime");
        }

        long utcBootTime = _javaDateTime.CallStatic<long>("getBootTime");

        return Epoch.AddMilliseconds(utcBootTime);
    }

    void Awake()
    {
        App.RemoteConfig.ServerDateTimeUpdated += OnServerTimeUpdated;

        _lastBootTime = GetUtcBootTime();

        // check save
        DateTime savedBootTime;
        TimeSpan savedServerOffset;
        // The saved offset is restored only when the saved boot time matches the current one
        // within 10 seconds; otherwise the clock stays unvalidated until the server reports its
        // time.
        if (DateTime.TryParse(PlayerPrefs.GetString("AppDateTimeBoot"), out savedBootTime)
            && DateTimeApproximately(savedBootTime, _lastBootTime)
            && TimeSpan.TryParse(PlayerPrefs.GetString("AppDateTimeServerOffset"), out savedServerOffset))
        {
            _serverOffset = savedServerOffset;
            _validated = true;

            // Subscribers added after Awake miss this call, so they need to read Validated as
            // well.
            if (TimeValidated != null)
            {
                TimeValidated();
            }
        }

        // The current boot time is written on every start, whether or not the saved offset was
        // accepted.
        PlayerPrefs.SetString("AppDateTimeBoot", _lastBootTime.ToString());
        PlayerPrefs.Save();
    }

    void Update()
    {
        CheckValid();
    }

    private void CheckValid()
    {
        // This only clears validation; only OnServerTimeUpdated sets it again.
        if (_validated && !DateTimeApproximately(_lastBootTime, GetUtcBootTime()))
        {
            Analytics.BootTimeInvalidated();
            _validated = false;
        }
    }

    void OnApplicationPause(bool paused)
    {
        CheckValid();
    }

    void OnDestroy()
    {
        // The unsubscribe is skipped when the App singleton is no longer valid, for example during
        // shutdown.
        if (Framework.Singleton<App>.IsValid)
        {
            App.RemoteConfig.ServerDateTimeUpdated -= OnServerTimeUpdated;
        }

        _instance = null; 
    }

    private bool DateTimeApproximately(DateTime date, DateTime other)
    {
        // The difference must be strictly under 10 seconds: a gap of 9.9 seconds matches, and a
        // gap of 10.0 seconds does not.
        if (Math.Abs((date - other).TotalSeconds) < 10.0)
        {
            return true;
        }

        return false;
    }

    private void OnServerTimeUpdated()
    {
        DateTime? serverTime = App.RemoteConfig.ServerDateTime;
        if (serverTime != null)
        {
            DateTime utcNow = DateTime.UtcNow;
            // For example, a server time of 12:00:05 and a device time of 12:00:00 give +5 s, so
            // UtcNow returns the device time plus 5 seconds.
            _serverOffset = serverTime.Value - utcNow;
            _validated = true;

            // The boot time is re-read here so that later CheckValid and Awake comparisons refer
            // to the moment the offset was measured.
            _lastBootTime = GetUtcBootTime();
            PlayerPrefs.SetString("AppDateTimeBoot", _lastBootTime.ToString());
            PlayerPrefs.SetString("AppDateTimeServerOffset", _serverOffset.ToString());
            PlayerPrefs.Save();

            if (TimeValidated != null)
            {
                TimeValidated();
            }
        }
    }

    private DateTime GetUtcNow()
    {
        if (_validated)
        {
            return DateTime.UtcNow + _serverOffset;
        }

        return DateTime.UtcNow;
    }

    private bool GetValidated()
    {
        return _validated;
    }
}
