/*
 * Loads assets from Unity asset bundles described by a JSON manifest, fetching and caching each
 * bundle on demand. Awake starts LoadManifest, which takes the manifest from PlayerPrefs, the CDN
 * or StreamingAssets, and hands it to SetManifest. SetManifest rebuilds one BundleState per bundle
 * and starts loading included and preload bundles at once. Request either loads a bundle that is
 * already on the device or queues it for download, and Update runs that queue with at most
 * MaxConnections downloads at a time. Callers such as FindPrefab and RequestAirplane get false or
 * null until the bundle is ready, so they have to poll again later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Framework;
using Prime31;
using UnityEngine;
using Application = UnityEngine.Application;

public class Bundles : MonoBehaviour
{
	/// <summary>
	/// Holds the bundle list decoded from the manifest JSON. Both lookups return null when nothing
	/// matches, and the first match wins if names repeat.
	/// </summary>
	public class Manifest
	{
		public class Bundle
		{
			public string Name;
			public uint Crc;
			public int Version;
			public long Size;
			public bool Included;
			public bool Preload;
			/// <summary>
			/// Asset names this bundle contains; FindBundleAsset searches these when a prefab is
			/// looked up.
			/// </summary>
			public List<string> Assets;

			public Bundle()
			{ }

			public Bundle(string name, uint crc, int version, bool included, bool preload, long size, List<string> assets)
			{
				Name = name;
				Crc = crc;
				Size = size;
				Version = version;
				Included = included;
				Preload = preload;
				Assets = assets;
			}
		}

		public List<Bundle> Bundles = new List<Bundle>();

		public Bundle Get(string name)
		{
			return Bundles.FirstOrDefault(b => b.Name == name);
		}

		public Bundle FindBundleAsset(string assetName)
		{
			return Bundles.FirstOrDefault(b => b.Assets.Contains(assetName));
		}
	}

	private Manifest _manifest;
	/// <summary>
	/// Keyed by Bundle reference, so only Bundle objects from the current _manifest will match;
	/// SetManifest clears and refills it.
	/// </summary>
	private readonly Dictionary<Manifest.Bundle, BundleState> _bundlesStates = new Dictionary<Manifest.Bundle, BundleState>();
	/// <summary>
	/// Bundles waiting to download plus those in progress; an entry whose Www is non-null is an
	/// active download.
	/// </summary>
	private readonly List<BundleState> _downloadQueue = new List<BundleState>();

	/// <summary>
	/// Becomes true once the idle check in Update finds no uncached airplane in the inventory,
	/// which stops further background requests.
	/// </summary>
	private bool _allAirplanesReady;

	/// <summary>
	/// Seconds, unscaled by timescale, that the download queue has been empty; reset whenever the
	/// queue has entries.
	/// </summary>
	private float _idleTime;

	#region Static params
	private static readonly string BaseUrl = "http://cdn.bundle-host.example/bundles/";
	public static readonly string AssetNamePrefix = "__";

	private static readonly int MaxConnections = 4;

	private static readonly string PrefsKeyManifestCacheVersion = "Bundles.ManifestCacheVersion";
	private static readonly string PrefsKeyManifestCacheData = "Bundles.ManifestCacheData";

	private static readonly string ManifestName = "Manifest";
	#endregion

	#region Events
	public event Action<string> EventFinishedRequest;

	public event Action EventManifestSet;
	#endregion

	#region Properties
	public bool ManifestLoaded
	{
		get { return _manifest != null; }
	}

	#region Urls
	private string PlatformUrl
	{
		get
		{
			switch (UnityEngine.Application.platform)
			{
				case RuntimePlatform.IPhonePlayer: return BaseUrl + "ios/";
				case RuntimePlatform.Android: return BaseUrl + "android/";
				case RuntimePlatform.OSXWebPlayer:
				case RuntimePlatform.WindowsWebPlayer: return BaseUrl + "webplayer/";
				case RuntimePlatform.WindowsPlayer: return BaseUrl + "windows/";
				// Other platforms have no bundle folder, so any URL built from PlatformUrl throws
				// here.
				default: throw new InvalidOperationException("Unsupported bundle platform");
			}
		}
	}

	private string IncludedBundlesPath
	{
		get { return Path.Combine(Application.streamingAssetsPath, "Bundles") + "/"; }
	}

	private string BundlesUrl
	{
		// Adds the build number as a subfolder when one exists, for example PlatformUrl + "123/"
		// for build "123".
		get { return PlatformUrl + (!string.IsNullOrEmpty(BuildNumber) ? BuildNumber + "/" : string.Empty); }
	}

	private string BuildNumber
	{
		get { return AppBase<App>.BuildInfo == null ? string.Empty : AppBase<App>.BuildInfo.BuildNumber; }
	}

	private string IncludedBundlesUrl
	{
		get { return IncludedBundlesPath.Contains("://") ? IncludedBundlesPath : "file://" + IncludedBundlesPath; }
	}
	#endregion

	private bool HasBundles
	{
		get { return _manifest != null; }
	}
	#endregion

	#region MonoBehaviour
	private void Awake()
	{
		StartCoroutine(LoadManifest());
	}

	/// <summary>
	/// Tries three sources in order: the manifest cached in PlayerPrefs for this exact build, then
	/// the server, then the copy shipped in StreamingAssets. The cache is used only when
	/// BuildNumber is non-empty and matches the stored version.
	/// </summary>
	private IEnumerator LoadManifest()
	{
		bool manifestOverrideLoaded = false;

		if (!string.IsNullOrEmpty(BuildNumber) && PlayerPrefs.GetString(PrefsKeyManifestCacheVersion) == BuildNumber)
		{
			Manifest manifest = null;

			try
			{
				string manifestData = PlayerPrefs.GetString(PrefsKeyManifestCacheData);
				manifest = Prime31.SimpleJson.decode<Manifest>(manifestData);

				// Turns a null decode result into the same path as a parse error, so an unusable
				// cache falls through to the download.
				if (manifest == null) throw new Exception();
			}
			catch
			{
				Debug.LogError("Error parsing manifest override");
			}

			if (manifest != null)
			{
				yield return StartCoroutine(SetManifest(manifest));
				manifestOverrideLoaded = true;
			}
		}

		// Yielding a plain value makes Unity resume the coroutine on the next frame.
		yield return manifestOverrideLoaded;

		if (manifestOverrideLoaded)
		{
			yield break;
		}

		string manifestUrl = BundlesUrl + ManifestName;

		using (WWW www = new WWW(manifestUrl))
		{
			while (!www.isDone)
			{
				yield return null;
			}

			if (string.IsNullOrEmpty(www.error))
			{
				string manifestData = www.text;
				Manifest manifest = Prime31.SimpleJson.decode<Manifest>(manifestData);

				yield return StartCoroutine(SetManifest(manifest));

				// Caches the downloaded JSON under the build number, so the next launch of the
				// same build skips the request.
				if (!string.IsNullOrEmpty(BuildNumber))
				{
					PlayerPrefs.SetString(PrefsKeyManifestCacheVersion, BuildNumber);
					PlayerPrefs.SetString(PrefsKeyManifestCacheData, manifestData);
				}
			}
			else
			{
				// Server request failed, so the manifest shipped with the app is used instead;
				// this copy is not cached.
				manifestUrl = IncludedBundlesUrl + ManifestName;

				using (WWW manifestWww = new WWW(manifestUrl))
				{
					while (!manifestWww.isDone)
					{
						yield return null;
					}

					string manifestData = manifestWww.text;
					Manifest manifest = Prime31.SimpleJson.decode<Manifest>(manifestData);

					yield return StartCoroutine(SetManifest(manifest));
				}
			}
		}
	}

	/// <summary>
	/// Loads a bundle shipped in StreamingAssets. It ends in either Ready or ErrorInvalidBundle and
	/// raises EventFinishedRequest in both cases, so listeners must check the state themselves.
	/// </summary>
	private IEnumerator LoadIncludedAssetBundle(Manifest.Bundle bundle)
	{
		string bundleUrl = IncludedBundlesUrl + bundle.Name;

		_bundlesStates[bundle].CurrentStatus = BundleState.Status.Loading;

		using (WWW www = new WWW(bundleUrl))
		{
			while (!www.isDone)
			{
				yield return null;
			}

			BundleState bundleState = _bundlesStates[bundle];

			if (string.IsNullOrEmpty(www.error))
			{
				bundleState.AssetBundle = www.assetBundle;
				bundleState.CurrentStatus = BundleState.Status.Ready;
			}
			else
			{
				bundleState.CurrentStatus = BundleState.Status.ErrorInvalidBundle;
				Debug.LogErrorFormat("Error loading included bundle: {0}, {1}", bundle.Name, www.error);
			}
		}

		if (EventFinishedRequest != null)
		{
			EventFinishedRequest(bundle.Name);
		}
	}

	/// <summary>
	/// Replaces every existing bundle state, so earlier AssetBundle references and queued states
	/// are no longer tracked. Each started coroutine runs up to its first yield inside
	/// StartCoroutine, so EventManifestSet fires after all loads have begun but before they finish.
	/// </summary>
	private IEnumerator SetManifest(Manifest manifest)
	{
		_manifest = manifest;
		_bundlesStates.Clear();

		foreach (Manifest.Bundle bundle in _manifest.Bundles)
		{
			BundleState bundleState = new BundleState(bundle);
			_bundlesStates[bundle] = bundleState;

			if (bundle.Preload || bundle.Included)
			{
				if (bundle.Included)
				{
					StartCoroutine(LoadIncludedAssetBundle(bundle));
				}
				else
				{
					StartCoroutine(DoLoad(bundleState));
				}
			}
		}

		if (EventManifestSet != null)
		{
			EventManifestSet();
		}

		yield break;
	}
	#endregion

	#region Public methods
	/// <summary>
	/// Does the same cache check as the first part of LoadManifest, yielding whether a cached
	/// manifest was applied.
	/// </summary>
	private IEnumerator TryManifestOverride()
	{
		bool manifestOverrideLoaded = false;

		if (!string.IsNullOrEmpty(BuildNumber) && PlayerPrefs.GetString(PrefsKeyManifestCacheVersion) == BuildNumber)
		{
			Manifest manifest = null;

			try
			{
				string manifestData = PlayerPrefs.GetString(PrefsKeyManifestCacheData);
				manifest = Prime31.SimpleJson.decode<Manifest>(manifestData);

				if (manifest == null) throw new Exception();
			}
			catch
			{
				Debug.LogError("Error parsing manifest override");
			}

			if (manifest != null)
			{
				yield return StartCoroutine(SetManifest(manifest));
				manifestOverrideLoaded = true;
			}
		}

		yield return manifestOverrideLoaded;
	}

	/// <summary>
	/// Does the same server step as LoadManifest, without the StreamingAssets fallback when the
	/// request fails.
	/// </summary>
	private IEnumerator DownloadManifestOverride()
	{
		string manifestUrl = BundlesUrl + ManifestName;

		using (WWW www = new WWW(manifestUrl))
		{
			while (!www.isDone)
			{
				yield return null;
			}

			if (string.IsNullOrEmpty(www.error))
			{
				string manifestData = www.text;
				Manifest manifest = Prime31.SimpleJson.decode<Manifest>(manifestData);

				yield return StartCoroutine(SetManifest(manifest));

				if (!string.IsNullOrEmpty(BuildNumber))
				{
					PlayerPrefs.SetString(PrefsKeyManifestCacheVersion, BuildNumber);
					PlayerPrefs.SetString(PrefsKeyManifestCacheData, manifestData);
				}
			}
		}
	}

	private void Update()
	{
		// Does nothing until Unity's cache system is ready and a manifest is set, because Request
		// depends on both.
		if (!Caching.ready || _manifest == null)
		{
			return;
		}

		if (_downloadQueue.Count > 0)
		{
			_idleTime = 0;
			var bundlesInQueue = _downloadQueue.Where(b => b.Www == null);
			int freeConnections = MaxConnections - (_downloadQueue.Count - bundlesInQueue.Count());

			if (freeConnections > 0)
			{
				foreach (var bundleState in bundlesInQueue.Take(freeConnections))
				{
					StartCoroutine(DoDownload(bundleState));
				}
			}
		}
		else
		{
			// After more than 5 idle seconds, on a local network and outside a level, it
			// prefetches one uncached owned airplane at a time. The request fills the queue, which
			// resets _idleTime, so the next airplane is checked only after another idle period.
			if (_idleTime > 5f)
			{
				if (!_allAirplanesReady && App.State != App.AppState.Level && UnityEngine.Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
				{
					AirplaneData uncachedAirplane = App.User.Inventory.GetItemsData<AirplaneData>().FirstOrDefault(w => !IsAirplaneCached(w));

					if (uncachedAirplane != null)
					{
						_allAirplanesReady = false;
						RequestAirplane(uncachedAirplane);
					}
					else
					{
						_allAirplanesReady = true;
					}
				}
			}
			else
			{
				_idleTime += Time.unscaledDeltaTime;
			}
		}
	}

	private BundleState this[Manifest.Bundle bundle]
	{
		// Throws KeyNotFoundException for a bundle that is not in the current manifest.
		get { return _bundlesStates[bundle]; }
	}

	/// <summary>
	/// Downloads with a plain WWW request rather than the versioned cache. The result counts only
	/// if there is no error, the bundle decodes, and its name equals the manifest name.
	/// </summary>
	private IEnumerator DoDownload(BundleState bundleState)
	{
		Manifest.Bundle bundle = bundleState.Bundle;
		string bundleUrl = BundlesUrl + bundle.Name;

		using (bundleState.Www = new WWW(bundleUrl))
		{
			while (!bundleState.Www.isDone)
			{
				yield return null;
			}

			try
			{
				if (string.IsNullOrEmpty(bundleState.Www.error) && (bundleState.Www.assetBundle != null) && (bundleState.Www.assetBundle.name == bundle.Name))
				{
					bundleState.SetReady(bundleState.Www.assetBundle);
				}
				else
				{
					Debug.LogWarningFormat("Wrong bundle {0}, {1}", bundle.Name, bundleState.Www.error);

					// An error while the device reports no reachability is shown as a connection
					// problem; any other failure, including a wrong or undecodable bundle, counts
					// as a failed download.
					if (!string.IsNullOrEmpty(bundleState.Www.error) && Application.internetReachability == NetworkReachability.NotReachable)
					{
						bundleState.CurrentStatus = BundleState.Status.ErrorNoInternetConnection;
					}
					else
					{
						bundleState.CurrentStatus = BundleState.Status.ErrorDownloadFailed;
					}
				}
			}
			finally
			{
				// Clearing Www and leaving the queue frees a connection slot, so Update can start
				// the next waiting bundle on a later frame.
				bundleState.Www = null;
				_downloadQueue.Remove(bundleState);
			}
		}

		if (EventFinishedRequest != null)
		{
			EventFinishedRequest(bundle.Name);
		}
	}

	/// <summary>
	/// Loads a bundle through Unity's versioned cache, downloading it when the cached version does
	/// not match bundle.Version. Www is set while the load runs so that ReadySize can report
	/// progress.
	/// </summary>
	private IEnumerator DoLoad(BundleState bundleState)
	{
		Manifest.Bundle bundle = bundleState.Bundle;
		string bundleUrl = BundlesUrl + bundle.Name;

		// Set before the wait, so Request sees Loading and does not start a second DoLoad for the
		// same bundle.
		bundleState.CurrentStatus = BundleState.Status.Loading;

		while (!Caching.ready)
		{
			yield return null;
		}

		using (bundleState.Www = WWW.LoadFromCacheOrDownload(bundleUrl, bundle.Version))
		{
			try
			{
				while (!bundleState.Www.isDone)
				{
					yield return null;
				}

				bool broken = !string.IsNullOrEmpty(bundleState.Www.error);

				if (!broken)
				{
					bundleState.AssetBundle = bundleState.Www.assetBundle;
					bundleState.CurrentStatus = BundleState.Status.Ready;
				}
				else
				{
					bundleState.CurrentStatus = BundleState.Status.ErrorInvalidBundle;
					Debug.LogWarningFormat("Corrupted bundle {0}, {1}", bundle.Name, bundleState.Www.error);
				}
			}
			finally
			{
				bundleState.Www = null;
			}
		}

		if (EventFinishedRequest != null)
		{
			EventFinishedRequest(bundle.Name);
		}
	}

	/// <summary>
	/// True when the bundle is already in memory, or when it can be loaded without the network:
	/// shipped with the app, or cached at the manifest version.
	/// </summary>
	private bool IsCached(Manifest.Bundle bundle)
	{
		if (IsReady(bundle))
		{
			return true;
		}

		return Caching.ready && (bundle.Included || Caching.IsVersionCached(bundle.Name, bundle.Version));
	}

	private bool IsCached(string bundleName)
	{
		// The name must exist in the manifest; otherwise Get returns null and the dictionary
		// lookup throws on the null key.
		return IsCached(_manifest.Get(bundleName));
	}

	private bool IsReady(Manifest.Bundle bundle)
	{
		var bundleState = _bundlesStates[bundle];
		return bundleState.AssetBundle != null;
	}

	private bool IsReady(string bundleName)
	{
		return IsReady(_manifest.Get(bundleName));
	}

	/// <summary>
	/// Returns true only when the AssetBundle is already loaded. Otherwise it starts a local load
	/// or queues a download and returns false, so callers poll until it returns true.
	/// </summary>
	private bool Request(Manifest.Bundle bundle)
	{
		BundleState bundleState = _bundlesStates[bundle];

		if (bundleState.AssetBundle != null)
		{
			return true;
		}

		if (!Caching.ready)
		{
			return false;
		}

		if (bundle.Included || Caching.IsVersionCached(bundle.Name, bundle.Version))
		{
			if (bundleState.CurrentStatus != BundleState.Status.Loading)
			{
				StartCoroutine(DoLoad(bundleState));
			}
		}
		else
		{
			// The Contains check stops repeated polling from adding the same state more than once.
			if (!_downloadQueue.Contains(bundleState))
			{
				_downloadQueue.Add(bundleState);
			}
		}

		return false;
	}

	private bool Request(string bundleName)
	{
		return Request(_manifest.Get(bundleName));
	}

	/// <summary>
	/// Returns null while bundles are missing, the asset is in no bundle, or its bundle is not
	/// loaded yet; each call re-requests the bundle.
	/// </summary>
	public GameObject FindPrefab(string prefabName)
	{
		if (!HasBundles)
		{
			return null;
		}

		Manifest.Bundle bundle = _manifest.FindBundleAsset(prefabName);

		if (bundle == null)
		{
			return null;
		}

		if (!Request(bundle))
		{
			return null;
		}

		// Assets are stored under a prefixed name, so "Jet" is loaded as "__Jet".
		UnityEngine.Object asset = _bundlesStates[bundle].AssetBundle.Load(AssetNamePrefix + prefabName, typeof(GameObject));
		return asset as GameObject;
	}

	private IEnumerable<Manifest.Bundle> GetAirplaneBundles(AirplaneData airplane)
	{
		foreach (string bundleName in GetAirplaneBundleNames(airplane))
		{
			yield return _manifest.Get(bundleName);
		}
	}

	private IEnumerable<string> GetAirplaneBundleNames(AirplaneData airplane)
	{
		// Each airplane currently maps to exactly one bundle, named by its BaseName.
		yield return airplane.BaseName;
	}

	public bool RequestAirplane(AirplaneData airplane)
	{
		if (!HasBundles)
		{
			return false;
		}

		bool result = true;

		foreach (string bundleName in GetAirplaneBundleNames(airplane))
		{
			// The non-short-circuit &= calls Request for every bundle even after one returns
			// false, so all of them start loading in the same call.
			result &= Request(bundleName);
		}

		return result;
	}

	public bool IsAirplaneCached(AirplaneData airplane)
	{
		if (!HasBundles)
		{
			return false;
		}

		foreach (string bundleName in GetAirplaneBundleNames(airplane))
		{
			if (!IsCached(bundleName))
			{
				return false;
			}
		}

		return true;
	}

	public bool IsAirplaneReady(AirplaneData airplane)
	{
		if (!HasBundles)
		{
			return false;
		}

		foreach (string bundleName in GetAirplaneBundleNames(airplane))
		{
			if (!IsReady(bundleName))
			{
				return false;
			}
		}

		return true;
	}

	public struct AirplaneBundleState
	{
		public enum Status
		{
			Ready = 0,
			Downloading = 1,

			ErrorNoInternetConnection = -1,
			ErrorDownloadFailed = -2,
			ErrorNoBundles = -3
		}

		public Status CurrentStatus;
		public long ReadySize;
		public long TotalSize;

		public AirplaneBundleState(Status status, long readySize, long totalSize)
		{
			CurrentStatus = status;
			ReadySize = readySize;
			TotalSize = totalSize;
		}

		/// <summary>
		/// Fraction loaded from 0 to 1. A TotalSize of 0 gives NaN or infinity from float division,
		/// which is why the no-bundles case uses 1.
		/// </summary>
		public float Progress
		{
			get { return (float)ReadySize / TotalSize; }
		}
	}

	/// <summary>
	/// Sums the manifest sizes and the current ready sizes over the airplane's bundles. For
	/// example, size 1000 with 250 ready and no error gives Downloading with Progress 0.25. Errors
	/// are reported only while the sizes differ, and a connection error takes priority over other
	/// failures.
	/// </summary>
	public AirplaneBundleState GetAirplaneState(AirplaneData airplane)
	{
		if (!HasBundles)
		{
			return new AirplaneBundleState(AirplaneBundleState.Status.ErrorNoBundles, 0, 1);
		}

		long totalSize = 0;
		long readySize = 0;
		bool errorOccured = false;
		bool noConnectionError = false;

		foreach (Manifest.Bundle bundle in GetAirplaneBundles(airplane))
		{
			BundleState bundleState = _bundlesStates[bundle];

			totalSize += bundle.Size;
			readySize += bundleState.ReadySize;

			// Relies on every error status having a negative value.
			if (bundleState.CurrentStatus < 0)
			{
				errorOccured = true;

				if (bundleState.CurrentStatus == BundleState.Status.ErrorNoInternetConnection)
				{
					noConnectionError = true;
				}
			}
		}

		if (totalSize != readySize)
		{
			if (errorOccured)
			{
				if (noConnectionError)
				{
					return new AirplaneBundleState(AirplaneBundleState.Status.ErrorNoInternetConnection, readySize, totalSize);
				}

				return new AirplaneBundleState(AirplaneBundleState.Status.ErrorDownloadFailed, readySize, totalSize);
			}

			return new AirplaneBundleState(AirplaneBundleState.Status.Downloading, readySize, totalSize);
		}

		return new AirplaneBundleState(AirplaneBundleState.Status.Ready, readySize, totalSize);
	}

	private class BundleState
	{
		public enum Status
		{
			Unknown,
			Ready,
			Downloading,
			Loading,

			ErrorNoInternetConnection = -1,
			ErrorDownloadFailed = -2,
			ErrorInvalidBundle = -3
		}

		public Manifest.Bundle Bundle;
		public Status CurrentStatus;
		public WWW Www;
		public AssetBundle AssetBundle;

		public BundleState(Manifest.Bundle bundle)
		{
			Bundle = bundle;
		}

		public long ReadySize
		{
			get
			{
				// A ready bundle counts its full manifest size; otherwise progress is estimated
				// from the active request, for example 0.25 * 1000 gives 250, or 0 when no request
				// is running.
				if (CurrentStatus == Status.Ready)
				{
					return Bundle.Size;
				}

				return Www != null ? (long)(Www.progress * Bundle.Size) : 0L;
			}
		}

		public void SetReady(AssetBundle assetBundle)
		{
			CurrentStatus = Status.Ready;
			AssetBundle = assetBundle;
		}
	}
	#endregion

	/// <summary>
	/// False when the device reports no reachability. Otherwise true if any active bundle request
	/// has no error, falling back to the remote config's flag.
	/// </summary>
	public bool IsConnectionAvailable
	{
		get
		{
			if (UnityEngine.Application.internetReachability == NetworkReachability.NotReachable)
			{
				return false;
			}

			if (_bundlesStates.Where(p => p.Value.Www != null).Any(p => string.IsNullOrEmpty(p.Value.Www.error)))
			{
				return true;
			}

			if (App.RemoteConfig.HasInternetConnection)
			{
				return true;
			}

			return false;
		}
	}
}
