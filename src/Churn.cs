/*
 * Fetches a JSON document from a remote endpoint, keeps its text in PlayerPrefs tagged with the
 * current build number, and decodes its "churn" array into UserInfo entries. Start reloads the
 * stored text only when its version matches this build, then starts a download in every case.
 * Update starts another download once an hour has passed and none is running. Each successful
 * download clears the decode cache and saves the new text, and then ParseUserInfo and
 * BringChurnResults run. GetUserInfo hands out an entry only while the remote "Churn" config is
 * enabled.
 */
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using System;
using System.Linq;

public class Churn : MonoBehaviour
{
	/// <summary>
	/// One decoded entry. The shown flag lives in PlayerPrefs under a key built from fiu, so it
	/// survives restarts and is shared by every entry with the same fiu.
	/// </summary>
	public class UserInfo
	{
		public string fiu = string.Empty;
		public string segment = string.Empty;
		public bool isReady;

		public void MarkAsShown()
		{
			PlayerPrefs.SetInt(PlayerPrefsKey, 1);
		}
		
		public bool HasShown
		{
			get { return PlayerPrefs.GetInt(PlayerPrefsKey, 0) == 1; }
		}
		
		private string PlayerPrefsKey
		{
			get { return "ShownUserInfo" + fiu; }
		}
	}

	/// <summary>
	/// Stores the build number that wrote the saved data, so text saved by another build is ignored
	/// on Start.
	/// </summary>
	private static readonly string PrefsKeyCacheVersion = "Churn.CacheVersion";
	private static readonly string PrefsKeyCacheData = "Churn.CacheData";
	/// <summary>
	/// Caps how many entries BringChurnResults walks over.
	/// </summary>
	private static readonly uint MAX_CAMPAIGNS_REQUEST = 5;
	
	private static readonly string ConfigFileName = "http://203.0.113.10:5000/request_segment?fiu={0}";

	// Cache server content
	private bool _downloading;
	/// <summary>
	/// Real-time seconds when the last download started, not when it finished. Update measures the
	/// hourly interval from this value.
	/// </summary>
	private float _downloadTime;
	/// <summary>
	/// Raw JSON text. It is null after a failed download.
	/// </summary>
	private string _data;
	
	private List<UserInfo> _churnsList;
	/// <summary>
	/// Decoded results keyed by root element name. Get fills it, and DoDownload clears it on
	/// success so new text is decoded again.
	/// </summary>
	private Dictionary<string, object> _objectCache;
	
	void Awake()
	{
		_objectCache = new Dictionary<string, object>();
	}
	
	void Start()
	{
		// Without the emptiness check, a missing build number would match the empty string
		// PlayerPrefs returns for an unset version, and stale data would load.
		if (!string.IsNullOrEmpty(BuildNumber) && PlayerPrefs.GetString(PrefsKeyCacheVersion) == BuildNumber)
		{
			_data = PlayerPrefs.GetString(PrefsKeyCacheData);
			ParseUserInfo();
		}
		
		Download();
	}
	
	void Update()
	{
		// Periodic update
		if (!_downloading && Time.realtimeSinceStartup - _downloadTime > 3600)
		{
			Download();
		}
	}
	
	private void Download()
	{
		// Set before the coroutine starts and cleared only at its end, which stops Update from
		// starting a second overlapping download.
		_downloading = true;
		_downloadTime = Time.realtimeSinceStartup;
		
		StartCoroutine(DoDownload());
	}
	
	private string BuildNumber
	{
		get { return Framework.AppBase<App>.BuildInfo == null ? string.Empty : Framework.AppBase<App>.BuildInfo.BuildNumber; }
	}
	
	float GetScreenSizeInches()
	{
		// Screen.dpi is 0 when it is unknown, so 160 is used instead. Example: 1080x1920 at 480
		// dpi gives 2.25 by 4 inches, a diagonal of about 4.59.
		float dpi = (Screen.dpi == 0) ? 160 : Screen.dpi;
		float screenWidth = Screen.width/dpi;
		float screenHeight = Screen.height/dpi;
		return Mathf.Sqrt(screenWidth*screenWidth + screenHeight*screenHeight);
	}

    private string Region {
		get{
        // Replaced by the country code of the Java default Locale whenever the JNI call returns.
        string country = "BR";

        
            using (AndroidJavaClass cls = new AndroidJavaClass("java.util.Locale"))
            using (AndroidJavaObject locale = cls.CallStatic<AndroidJavaObject>("getDefault"))
            {
                country = locale.Call<string>("getCountry");
            }
            
            Debug.Log("region: " + country);
            
            return country;
		}
    }

	
	public bool IsTablet
	{
		get
		{
			// Diagonals above 6 inches count as tablets, so the 4.59-inch example above counts as
			// a phone.
			return GetScreenSizeInches() > 6;
		}
	}
	
	private string DeviceType
	{
		get { 
			return IsTablet ? "iPad" : "iPhone";
		}
	}
	
	private string BundleId
    {
		get {
			return Framework.AppBase<App>.BuildInfo.iPhoneBundleIdentifier;
		}
    }

	private string ConfigURL
	{
		get {

			// Returns null if the bundle id or region is null. Otherwise it fills the single
			// placeholder with a constant, so BundleId and Region only take part in this check.
			if (BundleId == null || Region == null)
			{
				return null;
			}

			return string.Format(ConfigFileName, "ajsiosdjf");
		}
    }
	
	IEnumerator DoDownload()
	{
		string url = ConfigURL;
		
		Debug.Log("[Churn] Requesting churn from: " + url);
		
		WWW www = new WWW(url);
		yield return www;
		
		// Parse configuration data
		_data = string.IsNullOrEmpty(www.error) ? www.text : null;
		if (_data != null)
		{
			_objectCache.Clear();
			PlayerPrefs.SetString(PrefsKeyCacheData, _data);
			// The version is written right after the data so the saved pair always belongs to the
			// same build.
			PlayerPrefs.SetString(PrefsKeyCacheVersion, BuildNumber);
		}
		
		// Parse and load
		ParseUserInfo();
		BringChurnResults();
		
		// Finagle
		_downloading = false;
	}

	private void ParseUserInfo()
	{
		var info = Get<List<UserInfo>>("churn");
		
		if (info != null)
		{
			// Copied into a new list, so _churnsList is a different instance from the one held in
			// _objectCache.
			_churnsList = new List<UserInfo>(info);
		}
	}
	
	private void BringChurnResults()
	{
		if (_churnsList == null) return;
		
		int count = 0;
		
		foreach(var userInfo in _churnsList)
		{
			// The post-increment lets counts 0 through 4 pass, so at most five entries are logged.
			if (count++ >= MAX_CAMPAIGNS_REQUEST)
				break;
		
			Debug.Log("usuario está no segmento: " + userInfo.segment);
		}
	}
	
	public UserInfo GetUserInfo()
	{
		if(!ChurnEnabled) return null;
	
		if (_churnsList == null) return null;
	
		// Picks the entry with the smallest fiu under default string ordering. The predicate is
		// always true, so HasShown and isReady are not checked. Returns null on an empty list.
		return _churnsList.OrderBy((UserInfo s) => s.fiu).FirstOrDefault((UserInfo s) => true);
	}
	
	/// <summary>
	/// Writes enums as their names and reads strings back into enum or nullable-enum fields by
	/// name. An unknown name makes Enum.Parse throw, and Get's catch handles that.
	/// </summary>
	private class EnumSupportedStrategy : PocoJsonSerializerStrategy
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
				if (type.IsEnum)
				{
					return Enum.Parse(type, s);
				}
				
				if (Prime31.Reflection.ReflectionUtils.isNullableType(type))
				{
					Type underlyingType = Nullable.GetUnderlyingType(type);
					
					if (underlyingType.IsEnum)
					{
						return Enum.Parse(underlyingType, s);
					}
				}
			}
			
			return base.deserializeObject(value, type);
		}
	}
	
	private T Get<T>(string rootElement) where T : new()
	{
		object cachedObject;
		
		// The type test stops an object cached under the same key as another type from being
		// returned.
		if (_objectCache.TryGetValue(rootElement, out cachedObject) && cachedObject is T)
		{
			return (T) cachedObject;
		}
		
		if (string.IsNullOrEmpty(_data))
		{
			return default(T);
		}
		
		// The serializer strategy is process-wide, so it is swapped only for this decode and
		// restored in finally, even when decoding throws.
		var previousJsonStrategy = SimpleJson.currentJsonSerializerStrategy;
		SimpleJson.currentJsonSerializerStrategy = EnumSupportedStrategy.Instance;
		
		try
		{
			var result = SimpleJson.decode<T>(_data, rootElement);
			
			if (result != null)
			{
				// Null results are not cached, so the next call tries decoding again.
				_objectCache[rootElement] = result;
			}
			
			return result;
		}
		catch
		{
			// Any decode failure yields default(T), which is null for the list types used here.
			return default(T);
		}
		finally
		{
			SimpleJson.currentJsonSerializerStrategy = previousJsonStrategy;
		}
	}
	
	private class Config
	{
		public static readonly Config Default = new Config();
		
		public bool Enabled = false;
	}
	
	private Config GetConfig()
	{
		// Falls back to Config.Default when remote config has no "Churn" entry. Its Enabled is
		// false, so the feature stays off.
		return App.RemoteConfig.Get<Config>("Churn") ?? Config.Default;
	}

	private bool ChurnEnabled
	{
		get
		{
			return GetConfig().Enabled;
		}
	}
}
