/*
 * Downloads a campaign list for this device type, locale and bundle id, keeps the JSON in
 * PlayerPrefs tagged with the build number, and saves campaign images into the temporary cache
 * folder. Start reloads saved campaigns and requests their images when the version matches, then
 * starts a fresh download. Update downloads again hourly. After each download, ParseCampaigns
 * refreshes _campaignsList and RequestCampaignImages fetches missing images for the first five
 * entries, setting isReady once a file exists. GetCampaign picks a campaign only while the remote
 * "CrossPromo" config is enabled, and the Texture property then loads its image from disk.
 */
using UnityEngine;
using System.Text;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using System;
using System.Linq;

public class CrossPromo : MonoBehaviour
{
	/// <summary>
	/// Fields other than isReady come from the JSON. isReady is set locally once the image file
	/// exists. The shown flag is kept in PlayerPrefs per id.
	/// </summary>
	public class Campaign
	{
		public string id = string.Empty;
		public string app_id = string.Empty;
		public string bundle = string.Empty;
		public string image = string.Empty;
		public int relevance = 1;
		public string type = "interstitial";
		public int close = 5;
		public int testGroup = 0;
		public bool active = false;
		public bool isReady = false;
		
		/// <summary>
		/// Reads the file and creates a new Texture2D on every access, so each caller gets its own
		/// texture. LoadImage replaces the 2x2 placeholder size with the image's real size.
		/// </summary>
		public Texture2D Texture
		{
			get {
				if (File.Exists(ImageCachePath))
				{
					var bytes = File.ReadAllBytes(ImageCachePath);
					
					var texture = new Texture2D(2, 2);
					
					texture.LoadImage(bytes);
					
					return texture;
				}
				
				return null;
			}
		}

		/// <summary>
		/// Fills the three path segments of the image template in order. For example, id "7",
		/// device "AndroidPhone" and image "a.png" give .../mkt/7/AndroidPhone/a.png.
		/// </summary>
		public string ImageURL(string deviceType)
		{
			if (id == null || image == null)
			{
				return null;
			}
			
			return string.Format(ImageFileName, id, deviceType, image);
		}
		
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
			get { return "ShownCampaign" + id; }
		}

		public string ImageCachePath
		{
			get {
				if (id == null || image == null)
				{
					return null;
				}

				// id and image are joined with no separator, so id "7" and image "a.png" give
				// "<cache>/7a.png". An image like "/../../x.png" resolves outside the folder and
				// yields null.
				var path = Application.temporaryCachePath + "/" + id + image;

				return IsInsideCacheFolder(path) ? path : null;
			}
		}

		private static bool IsInsideCacheFolder(string path)
		{
			try
			{
				// Trailing separators are trimmed and exactly one is added back, so a sibling such
				// as "<cache>2/..." fails the ordinal prefix test. Paths GetFullPath rejects throw
				// and return false.
				var basePath = Path.GetFullPath(Application.temporaryCachePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
				var fullPath = Path.GetFullPath(path);

				return fullPath.StartsWith(basePath + Path.DirectorySeparatorChar, StringComparison.Ordinal);
			}
			catch (Exception)
			{
				return false;
			}
		}

		public string AppUrl
		{
			get {
				return string.Format("market://details?id={0}", bundle);
			}
		}
	}
	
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
	
	private class Config
	{
		public static readonly Config Default = new Config();
		
		public bool Enabled = false;
	}
	
	private static readonly string PrefsKeyCacheVersion = "CrossPromo.CacheVersion";
	private static readonly string PrefsKeyCacheData = "CrossPromo.CacheData";
	/// <summary>
	/// Caps how many campaigns each RequestCampaignImages pass looks at.
	/// </summary>
	private static readonly uint MAX_CAMPAIGNS_REQUEST = 5;
	
	private static readonly string ConfigFileName = "http://crosspromo.promo-config.example/config?device={0}&locale={1}&bundleid={2}";
	private static readonly string ImageFileName = "http://cdn.promo-assets.example/mkt/{0}/{1}/{2}";

	// Cache server content
	private bool _downloading;
	private float _downloadTime;
	private string _data;
	
	private List<Campaign> _campaignsList;
	private Dictionary<string, object> _objectCache;
	
	void Awake()
	{
		_objectCache = new Dictionary<string, object>();
	}
	
	void Start()
	{
		if (!string.IsNullOrEmpty(BuildNumber) && PlayerPrefs.GetString(PrefsKeyCacheVersion) == BuildNumber)
		{
			_data = PlayerPrefs.GetString(PrefsKeyCacheData);
			ParseCampaigns();
			RequestCampaignImages();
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
		float dpi = (Screen.dpi == 0) ? 160 : Screen.dpi;
		float screenWidth = Screen.width/dpi;
		float screenHeight = Screen.height/dpi;
		return Mathf.Sqrt(screenWidth*screenWidth + screenHeight*screenHeight);
	}

    private string Region {
		get{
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
			return GetScreenSizeInches() > 6;
		}
	}
	
	private string DeviceType
	{
		get { 
			// The same value goes into the config query and the image URL path.
			return IsTablet ? "AndroidTablet" : "AndroidPhone";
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

			// Region is read here and again in the format call, so each URL build makes two JNI
			// lookups and logs the region twice.
			if (BundleId == null || Region == null)
			{
				return null;
			}

			return string.Format(ConfigFileName, DeviceType, Region, BundleId);
		}
    }
	
	IEnumerator DoDownload()
	{
		string url = ConfigURL;
		
		Debug.Log("[CrossPromo] Requesting promos from: " + url);
		
		WWW www = new WWW(url);
		yield return www;
		
		// Parse campaigns
		_data = string.IsNullOrEmpty(www.error) ? www.text : null;
		// On failure the saved text and decode cache are left alone, so ParseCampaigns can still
		// find a list decoded earlier.
		if (_data != null)
		{
			_objectCache.Clear();
			PlayerPrefs.SetString(PrefsKeyCacheData, _data);
			PlayerPrefs.SetString(PrefsKeyCacheVersion, BuildNumber);
		}
		
		// Parse and load
		ParseCampaigns();
		RequestCampaignImages();
		
		// Finagle
		_downloading = false;
	}

	private void ParseCampaigns()
	{
		var campaigns = Get<List<Campaign>>("campaigns");
		
		if (campaigns != null)
		{
			// Copied into a new list, so _campaignsList is not the instance cached in
			// _objectCache.
			_campaignsList = new List<Campaign>(campaigns);
		}
	}
	
	private void RequestCampaignImages()
	{
		if (_campaignsList == null) return;
		
		int campaigns = 0;
		
		foreach(var campaign in _campaignsList)
		{
			// The counter goes up before the isReady check. Campaigns that are already ready still
			// use up one of the five slots, and list order decides which five.
			if (campaigns++ >= MAX_CAMPAIGNS_REQUEST)
				break;
				
			if (!campaign.isReady)
				RequestImage(campaign);
		}
	}
	
	private void RequestImage(Campaign campaign)
	{
		// A rejected path leaves the campaign not ready, so GetCampaign never returns it.
		if (campaign.ImageCachePath == null)
		{
			return;
		}

		// Check if the image exists in cache
		if (!File.Exists(campaign.ImageCachePath))
		{
			StartCoroutine(DownloadImage(campaign));
		}
		else
		{
			// A file already on disk from an earlier run marks the campaign ready with no
			// download.
			campaign.isReady = true;
		}
	}
	
	IEnumerator DownloadImage(Campaign campaign)
	{
		var url = campaign.ImageURL(DeviceType);
		
		Debug.Log("[CrossPromo] Downloading image for campaign: " + campaign.id + " (URL: " + url + ")");
		
		WWW www = new WWW(url);
		
		yield return www;
		
		// On error the campaign stays not ready. The next pass, after the next download, tries
		// again.
		if(!string.IsNullOrEmpty(www.error))
		{
			Debug.LogWarning("[CrossPromo] Couldn't download image, erro: " + www.error);
		}
		else
		{
			var texture = www.texture;
			// Whatever the source format, the image is saved as PNG. The file is written before
			// isReady is set, so a ready campaign always has its image on disk. The temporary
			// texture is then destroyed.
			SaveImageToFile(campaign.ImageCachePath, texture);
			Destroy(texture);
			campaign.isReady = true;
			
			Debug.Log("[CrossPromo] Image for campaign " + campaign.id + " OK! Image saved to cache");
		}
		
		www.Dispose();
	}

	private void SaveImageToFile(string path, Texture2D texture)
	{
		var bytes = texture.EncodeToPNG();
		
		File.WriteAllBytes(path, bytes);
	}
	
	public Campaign GetCampaign()
	{
		if(!CrossPromoEnabled) return null;
	
		if (_campaignsList == null) return null;
	
		// Sorts by ascending relevance; OrderBy is stable, so ties keep list order. Example:
		// relevances 3, 1, 2 with the 1 already shown returns the 2. Returns null if nothing is
		// active, ready and unshown.
		return _campaignsList.OrderBy((Campaign s) => s.relevance).FirstOrDefault((Campaign s) => s.active && s.isReady && !s.HasShown);
	}
	
	/// <summary>
	/// Same caching and decode rules as in Churn: type-checked cache hit, null on empty text or on
	/// decode failure, and the strategy restored in finally.
	/// </summary>
	private T Get<T>(string rootElement) where T : new()
	{
		object cachedObject;
		
		if (_objectCache.TryGetValue(rootElement, out cachedObject) && cachedObject is T)
		{
			return (T) cachedObject;
		}
		
		if (string.IsNullOrEmpty(_data))
		{
			return default(T);
		}
		
		var previousJsonStrategy = SimpleJson.currentJsonSerializerStrategy;
		SimpleJson.currentJsonSerializerStrategy = EnumSupportedStrategy.Instance;
		
		try
		{
			var result = SimpleJson.decode<T>(_data, rootElement);
			
			if (result != null)
			{
				_objectCache[rootElement] = result;
			}
			
			return result;
		}
		catch
		{
			return default(T);
		}
		finally
		{
			SimpleJson.currentJsonSerializerStrategy = previousJsonStrategy;
		}
	}

	private Config GetConfig()
	{
		// Uses Config.Default, which is disabled, when remote config has no "CrossPromo" entry.
		return App.RemoteConfig.Get<Config>("CrossPromo") ?? Config.Default;
	}

	private bool CrossPromoEnabled
	{
		get
		{
			return GetConfig().Enabled;
		}
	}
}
