/*
 * Downloads a JSON config file, keeps it as text and hands out typed sections of it on request.
 * Awake restores the last downloaded text from PlayerPrefs if the same build saved it; Start
 * downloads, and Update downloads again every 15 minutes. A successful download records the
 * server's Date header for ServerDateTime. When the text has changed, it replaces the stored text,
 * clears the decoded sections and raises Changed. Get decodes one root element into T with
 * enum-aware JSON rules and caches the result per element name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Framework;
using Prime31;
using UnityEngine;

public class RemoteConfig : MonoBehaviour
{
    /// <summary>
    /// SimpleJson strategy that writes enums as their names and reads strings back into enum or
    /// nullable-enum fields.
    /// </summary>
    public class EnumSupportedStrategy : PocoJsonSerializerStrategy
    {
        public static EnumSupportedStrategy Instance = new EnumSupportedStrategy();

        protected override object serializeEnum(Enum p)
        {
            return p.ToString();
        }

        public override object deserializeObject(object value, Type type)
        {
            var s = value as string;
            if (s != null)
            {
                // Enum.Parse is case-sensitive here and throws on an unknown name; Get catches
                // that and returns default.
                if (type.IsEnum)
                    return Enum.Parse(type, s);
                if (Prime31.Reflection.ReflectionUtils.isNullableType(type))
                {
                    var underlyingType = Nullable.GetUnderlyingType(type);
                    if (underlyingType.IsEnum)
                        return Enum.Parse(underlyingType, s);
                }
            }
            return base.deserializeObject(value, type);
        }
    }

    #region Constants

    private static readonly string BaseUrl = "https://s3.amazonaws.com/config.example/flightsim/";
    private static readonly string ConfigFileName = "config{0}_android.json";

    private static readonly string PrefsKeyCacheVersion = "RemoteConfig.CacheVersion";
    private static readonly string PrefsKeyCacheData = "RemoteConfig.CacheData";

    private const float ConfigUpdateDelaySeconds = 900f;

    #endregion

    #region Public Events

    public event Action Changed;

    public event Action ServerDateTimeUpdated;

    #endregion

    #region Unity

    private void Awake()
    {
        // A cache saved by another build is ignored, so a new build has no config until its first
        // download.
        if (!string.IsNullOrEmpty(BuildNumber) &&
            PlayerPrefs.GetString(PrefsKeyCacheVersion) == BuildNumber)
        {
            _data = PlayerPrefs.GetString(PrefsKeyCacheData);
        }

        _objectCache = new Dictionary<string, object>();
    }

    private void Start()
    {
        Download();
    }

    private void Update()
    {
        // Counts 900 seconds of real time from the start of the last attempt, so a failed attempt
        // also waits the full interval before retrying.
        if (!_downloading &&
            (Time.realtimeSinceStartup - _downloadTime) > ConfigUpdateDelaySeconds)
        {
            Download();
        }
    }

    #endregion

    #region Public methods

    public T Get<T>(string rootElement) where T : new()
    {
        object cached;
        // The type check lets the same element be requested as a different T, which then decodes
        // again and replaces the cache entry.
        if (_objectCache.TryGetValue(rootElement, out cached) && cached is T)
        {
            return (T)cached;
        }

        if (string.IsNullOrEmpty(_data))
        {
            return default(T);
        }

        var prev = SimpleJson.currentJsonSerializerStrategy;
        // The serializer strategy is global, so it is swapped in only for this decode and restored
        // in finally even when decoding throws.
        SimpleJson.currentJsonSerializerStrategy = EnumSupportedStrategy.Instance;
        try
        {
            var result = SimpleJson.decode<T>(_data, rootElement);
            // Null results are not cached, so a missing section is decoded again on every call.
            if (result != null)
            {
                _objectCache[rootElement] = result;
            }
            return result;
        }
        catch
        {
            // Any decode error yields default(T), which for the config classes in this program is
            // null and triggers their fallback.
            return default(T);
        }
        finally
        {
            SimpleJson.currentJsonSerializerStrategy = prev;
        }
    }

    #endregion

    #region Private methods

    private void Download()
    {
        _downloading = true;
        _downloadTime = Time.realtimeSinceStartup;
        StartCoroutine(DoDownload());
    }

    #endregion

    #region Private properties

    private string BuildNumber
    {
        get
        {
            return App.BuildInfo == null ? string.Empty : App.BuildInfo.BuildNumber;
        }
    }

    private IEnumerator DoDownload()
    {
        // The file name pattern is formatted with an empty string.
        using (var www = new WWW(BaseUrl + string.Format(ConfigFileName, string.Empty)))
        {
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                // On error the previous text and cached sections stay in use.
                _hasInternetConnection = false;
                _downloading = false;
                yield break;
            }

            string date;
            DateTime serverDateTime;
            if (www.responseHeaders.TryGetValue("DATE", out date) &&
                DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out serverDateTime))
            {
                _serverDateTime = serverDateTime;
                // Stores how long the request took, and ServerDateTime adds it once to the header
                // time; for example, a header of 12:00:00 after a 0.8 s request gives 12:00:00.8.
                _serverDateTimeAdjust = TimeSpan.FromSeconds(Time.realtimeSinceStartup - _downloadTime);
                if (ServerDateTimeUpdated != null)
                {
                    ServerDateTimeUpdated();
                }
            }

            if (_data != www.text)
            {
                _data = www.text;
                _objectCache.Clear();
                if (Changed != null)
                {
                    Changed();
                }
            }
        }

        // Saved after every successful download and tagged with the current build so Awake can
        // check it.
        PlayerPrefs.SetString(PrefsKeyCacheData, _data);
        PlayerPrefs.SetString(PrefsKeyCacheVersion, BuildNumber);

        _hasInternetConnection = true;
        _downloading = false;
    }

    #endregion

    #region Private properties

    private DateTime? _serverDateTime;
    private TimeSpan _serverDateTimeAdjust;

    private bool _downloading;
    private float _downloadTime;
    private string _data;

    private Dictionary<string, object> _objectCache;

    private bool _hasInternetConnection;
    #endregion

    #region Public properties

    /// <summary>
    /// Reflects only the outcome of the last finished download, and is false until one succeeds.
    /// </summary>
    public bool HasInternetConnection
    {
        get
        {
            return _hasInternetConnection;
        }
    }

    public DateTime? ServerDateTime
    {
        get
        {
            if (_serverDateTime == null)
            {
                return null;
            }
            return _serverDateTime.Value + _serverDateTimeAdjust;
        }
    }
    #endregion
}
