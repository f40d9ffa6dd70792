/*
 * Acts as the app-wide singleton that owns the player profile, save files, audio settings, session
 * timing and scene changes. Static members forward to AutoLoadSingleton<App>.Instance, so callers
 * never hold the component themselves. Awake reads settings, starts a session, gets or creates a
 * user id, then loads the best save or starts a new game. Scene changes run as coroutines that set
 * _appState before loading and raise LevelLoaded, MapLoaded or SceneLoaded once the load finishes.
 * Pausing and quitting write the save, and resuming after a long pause starts a new session.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.CompilerServices;
using User;
using Framework;

public class App : AppBase<App>
{
	public enum AppState
	{
		None,
		Main,
		Map,
		Level
	}
	
	public enum LevelResult
	{
		Unlock,
		Won,
		Lost,
		LostGoFarm,
		GaveUp,
		GotNeededPowerup,
		None
	}
	
	/// <summary>
	/// Pairs a level with the outcome of the most recent attempt at it; LoadLevel keeps one
	/// instance across retries of the same level.
	/// </summary>
	public class PlayedLevel
	{
		LevelData _level;
		LevelResult _state;
		
		public PlayedLevel(LevelData level, LevelResult state = LevelResult.None)
		{
			_level = level;
			_state = state;
		}
		
		public T GetLevel<T>() where T : LevelData { return _level as T; }
		public LevelData Level { get { return _level; } }
		
		public LevelResult State
		{
			get { return _state; }
			// Once the state is Unlock it is frozen and later assignments are ignored, though the
			// constructor can set Unlock directly.
			set
			{
				if (_state != LevelResult.Unlock)
				{
					_state = value;
				}
			}
		}
	}
	
	class Config
	{
		public static readonly Config Default = new Config();
	}
	
	[SerializeField] string _mainSceneName;
	[SerializeField] string _mapSceneName;
	[SerializeField] Loading _loading;
	[SerializeField] float _pausedMinutesThreshold;
	[SerializeField] Profile.ProfileData _userProfileData;
	
	[SerializeField] AudioClipInfo _music;
	
	[SerializeField] SystemLanguage[] _localizationLanguages;
	
	bool _audioEnabled = true;
	bool _musicEnabled = true;
	Profile _userProfile;
	AppState _appState;
	PlayedLevel _lastPlayedLevel;
	bool _isFirstSession;
	static bool _forceQuit = false;
	string _userId = string.Empty;
	bool _notifyNewVersion;
	bool _showAds;
	
	float _pauseTime;
	float _sessionStartTime;
	
	public List<PassengersObjectiveSave> _savedObjectives;

	static Config GetConfig()
	{
		// Falls back to the shared default instance when RemoteConfig has no "App" entry.
		return RemoteConfig.Get<Config>("App") ?? Config.Default;
	}
	
	public static event Action SessionStarted
	{ 
		add { AutoLoadSingleton<App>.Instance.SessionStartedInternal += value; }
		// Unsubscribing does nothing unless Singleton<App>.IsValid, so the handler is only removed
		// through Instance when that check passes.
		remove 
		{ 
			if (Singleton<App>.IsValid) 
				AutoLoadSingleton<App>.Instance.SessionStartedInternal -= value;
		}
	}
	
	event Action SessionStartedInternal;

	public static event Action<string, int> LevelLoaded;
	public static event Action MapLoaded;
	
	public static event Action<string> SceneLoaded;

	public static List<PassengersObjectiveSave> SavedObjectives
	{
		get {
			return AutoLoadSingleton<App>.Instance.GetSavedObjectives();
		}
		set {
			AutoLoadSingleton<App>.Instance.SetSavedObjectives(value);
		}
	}

	List<PassengersObjectiveSave> GetSavedObjectives()
	{
		return _savedObjectives;
	}

	void SetSavedObjectives(List<PassengersObjectiveSave> objectives)
	{
		_savedObjectives = objectives;
	}

	#region Debug
	
	[ContextMenu("Display levels")]
	void DisplayLevel()
	{
		
		foreach (RegionData region in _userProfileData.Regions)
		{
			foreach (LevelData level in region.Levels)
			{
				Console.WriteLine(level.name);
			}
		}
	}
	
	#endregion
	
	#region Properties
	public static string UserId { get { return AutoLoadSingleton<App>.Instance.GetUserId(); } }

	/// <summary>
	/// Returns the first eight characters of the id with a dash after the fourth, e.g. "0123abcd…"
	/// becomes "0123-abcd"; an empty id gives "-".
	/// </summary>
	public static string UserIdShort { get { return !string.IsNullOrEmpty(AutoLoadSingleton<App>.Instance.GetUserId()) ? 
		AutoLoadSingleton<App>.Instance.GetUserId().Substring(0, 8).Insert(4, "-") : "-"; } }
	
	string GetUserId()
	{
		return _userId;
	}

	public static CrossPromo CrossPromo { get { return AutoLoadSingleton<App>.Instance.GetComponent<CrossPromo>(); } }
	public static Churn Churn { get { return AutoLoadSingleton<App>.Instance.GetComponent<Churn>(); } }
	public static Bundles Bundles { get { return AutoLoadSingleton<App>.Instance.GetComponent<Bundles>(); } }
	public static AnalyticsManager AnalyticsManager { get { return AutoLoadSingleton<App>.Instance.GetComponent<AnalyticsManager>(); } }
	public static ABTestManager ABTestManager { get { return AutoLoadSingleton<App>.Instance.GetComponent<ABTestManager>(); } }
	public static OneTimeOfferManager OneTimeOfferManager { get { return AutoLoadSingleton<App>.Instance.GetComponent<OneTimeOfferManager>(); } }
	public static RouletteManager RouletteManager { get { return AutoLoadSingleton<App>.Instance.GetComponent<RouletteManager>(); } }

	public static Store Store { get { return AutoLoadSingleton<App>.Instance.GetComponent<Store>(); } }

	public static Social.AchievementManager Achievements { get { return AutoLoadSingleton<App>.Instance.GetComponent<Social.AchievementManager>(); } }
	public static Social.Facebook Facebook { get { return AutoLoadSingleton<App>.Instance.GetComponent<Social.Facebook>(); } }
	
	public static RemoteConfig RemoteConfig { get { return AutoLoadSingleton<App>.Instance.GetComponent<RemoteConfig>(); } }
	public static Offers Offers { get { return AutoLoadSingleton<App>.Instance.GetComponent<Offers>(); } }
	public static Quality Quality { get { return AutoLoadSingleton<App>.Instance.GetComponent<Quality>(); } }
	public static Ads.Control Ads { get { return AutoLoadSingleton<App>.Instance.GetComponent<Ads.Control>(); } }
	public static Ads.BRIBEVELPickFu BRIBEVELPickFu { get { return AutoLoadSingleton<App>.Instance.GetComponent<Ads.BRIBEVELPickFu>(); } }
	
	public static Profile User { get { return AutoLoadSingleton<App>.Instance == null ? null : AutoLoadSingleton<App>.Instance.GetUserProfile(); } }
	public static AppState State { get { return AutoLoadSingleton<App>.Instance.GetAppState(); } }
	public static PlayedLevel LastPlayedLevel { get { return AutoLoadSingleton<App>.Instance.GetLastPlayedLevel(); } }
	
	public static void PlayMusic() { AutoLoadSingleton<App>.Instance.PlayGameMusic(); }
	public static void StopMusic() { AutoLoadSingleton<App>.Instance.StopGameMusic(); }
	
	public static bool AudioEnabled { get { return AutoLoadSingleton<App>.Instance.GetAudioEnabled(); } set { AutoLoadSingleton<App>.Instance.SetAudioEnabled(value); } }
	public static bool MusicEnabled { get { return AutoLoadSingleton<App>.Instance.GetMusicEnabled(); } set { AutoLoadSingleton<App>.Instance.SetMusicEnabled(value); } }
	
	public static bool ShowAds { get { return AutoLoadSingleton<App>.Instance.GetShowAds(); } set { AutoLoadSingleton<App>.Instance.SetShowAds(value); } }
	
	public static float SessionLength { get { return AutoLoadSingleton<App>.Instance.GetSessionLength(); } }
	public static bool IsFirstSession { get { return AutoLoadSingleton<App>.Instance.GetIsFirstSession(); }}
	
	public static bool NotifyNewVersion { get { return AutoLoadSingleton<App>.Instance.GetNotifyNewVersion(); } set { AutoLoadSingleton<App>.Instance.SetNotifyNewVersion(value); } }
	public static RegionData InitialRegion { get; private set; }
	
	public static SystemLanguage CurrentLanguage { get { return AutoLoadSingleton<App>.Instance.CurrentLanguageInternal(); } }
	
	SystemLanguage CurrentLanguageInternal()
	{
		return Application.systemLanguage;
	}
	
	bool GetIsFirstSession()
	{
		return _isFirstSession;
	}
	
	/// <summary>
	/// Uses the device language when it appears in _localizationLanguages and falls back to English
	/// otherwise, including when the list is empty.
	/// </summary>
	void ApplyMainLanguage()
	{
		SystemLanguage systemLanguage = CurrentLanguage;
		
		foreach (SystemLanguage language in _localizationLanguages)
		{
			if (systemLanguage == language)
			{
				Localization.language = language.ToString();
				return;
			}
		}
		
		Localization.language = SystemLanguage.English.ToString();
	}
	
	#endregion
	
	#region Save / Load
	public enum SaveTag
	{
		PlayerProfile,
		UserProfile
	}
	
	/// <summary>
	/// SaveGame and GetDocumentFromPath both pass this key, so writing and reading must keep using
	/// the same array.
	/// </summary>
	static readonly byte[] SaveGameKey = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

	static string SaveFilePath { get { return Path.Combine(FileSystemFinder.GetFilePath(), "savegame"); } }
	static string TraditionalFilePath { get { return Path.Combine(Application.persistentDataPath, "savegame"); } }
	static string InternalFilePath { get { return Path.Combine(FileSystemFinder.InternalDataPath, "savegame"); } }
	static string ExternalFilePath { get { return Path.Combine(FileSystemFinder.ExternalDataPath, "savegame"); } }
	static string NoMountFilePath { get { return Path.Combine(FileSystemFinder.NoMountDataPath, "savegame"); } }
	
	/// <summary>
	/// Returns false without writing once _forceQuit is set. Otherwise it builds a fresh document,
	/// lets the instance fill its root and reports whether writing to SaveFilePath worked.
	/// </summary>
	public static bool SaveGame()
	{
		if (_forceQuit)
		{
			return false;
		}
		
		SaveDocument doc = new SaveDocument();
		
		doc.Version = 0;
		
		AutoLoadSingleton<App>.Instance.Save(doc.Root, doc);

		if (doc.Save(SaveFilePath, SaveGameKey))
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	static SaveDocument GetDocumentFromPath(string path)
	{
		return SaveDocument.Load(path, SaveGameKey);
	}

	/// <summary>
	/// Yields -1 for a missing document, a missing UserProfile entry or a profile without "Level",
	/// so such saves rank below any real level.
	/// </summary>
	static int GetPlayerLevel(SaveObject save)
	{
		if (save == null)
		{
			return -1;
		}

		if (!save.Has(SaveTag.UserProfile))
		{
			return -1;
		}

		SaveObject userProfile = save[SaveTag.UserProfile] as SaveObject;

		if (userProfile == null || !userProfile.Has("Level"))
		{
			return -1;
		}

		return (int)userProfile["Level"];
	}

	static SaveObject DocRoot(Framework.SaveDocument doc)
	{
		if (doc == null)
		{
			return null;
		}

		return doc.Root;
	}

	/// <summary>
	/// Reads the primary save and four fallback locations, then prefers whichever has the highest
	/// stored player level. The comparison is strict, so on a tie the primary document is kept. If
	/// the primary file is missing and the best fallback reads as -1, nothing is loaded and NewGame
	/// runs instead. The ordered sequence is lazy, so each of the two log lines and FirstOrDefault
	/// re-evaluates it.
	/// </summary>
	public static bool LoadGame()
	{
		var startDocument = GetDocumentFromPath(SaveFilePath);

		var otherSaveFilePaths = new List<string>
		{
			InternalFilePath,
			ExternalFilePath,
			TraditionalFilePath,
			NoMountFilePath
		};

		var otherDocs = otherSaveFilePaths.Select(path => GetDocumentFromPath(path)).ToList();
		// The primary document goes last; OrderByDescending is stable, so among fallbacks with
		// equal levels the earlier path in the list wins.
		otherDocs.Add(startDocument);

		var highestPriorityDocuments = otherDocs
		                               .Compact()
		                               .OrderByDescending(document =>
		                                                  GetPlayerLevel(document.Root));
		
		UnityEngine.Debug.Log("LoadGame: non-null docs: " + highestPriorityDocuments.Count());
		UnityEngine.Debug.Log("LoadGame: Player Level docs: " + 
		                      string.Join(", ", highestPriorityDocuments
		                         .Select(document => GetPlayerLevel(document.Root).ToString())
		                         .ToArray()));

		var bestDocument = highestPriorityDocuments.FirstOrDefault();
		
		//If one of the other documents has a higher player level, load that one
		//instead.
		if(GetPlayerLevel(DocRoot(bestDocument)) > GetPlayerLevel(DocRoot(startDocument)))
		{
			startDocument = bestDocument;
		}
		
		if (null != startDocument)
		{
			AutoLoadSingleton<App>.Instance.Load(startDocument.Root, startDocument);

			return true;
		}
		else
		{
			AutoLoadSingleton<App>.Instance.NewGame();

			return false;
		}
	}
	#endregion
	
	#region State
	/// <summary>
	/// Every navigation call is ignored while ChangingScene is true, so a repeated request during a
	/// transition does not start a second load. Level and Freeflight pin the screen to
	/// landscape-left, while menu scenes allow rotation between the two landscape sides.
	/// </summary>
	public static void PlayLevel(LevelData level)
	{
		if (AutoLoadSingleton<App>.Instance.ChangingScene)
		{
			return;
		}
		
		AutoLoadSingleton<App>.Instance.PlayLevelInternal(level, true);
		
		LockRotation();
	}
	
	public static void GotoFreeflight()
	{
		if (AutoLoadSingleton<App>.Instance.ChangingScene)
		{
			return;
		}
		
		AutoLoadSingleton<App>.Instance.GotoSceneInternal("Freeflight", true);
		
		LockRotation();
	}
	
	public static void GotoModeSelect(RegionData initialRegion = null)
	{
		if (AutoLoadSingleton<App>.Instance.ChangingScene)
		{
			return;
		}
		
		InitialRegion = initialRegion;
		
		AutoLoadSingleton<App>.Instance.GotoSceneInternal("RegionSelect", true);
		
		EnableRotation();
	}
	
	public static void GotoAirplaneSelect()
	{
		if (AutoLoadSingleton<App>.Instance.ChangingScene)
		{
			return;
		}
		
		AutoLoadSingleton<App>.Instance.GotoSceneInternal("AirplaneSelect", true);
		
		EnableRotation();
	}
	
	public static void GotoHome()
	{
		if (AutoLoadSingleton<App>.Instance.ChangingScene)
		{
			return;
		}
		
		AutoLoadSingleton<App>.Instance.GotoMapInternal(true);
		
		EnableRotation();
	}
	
	public static void GotoUpgrades()
	{
		if (AutoLoadSingleton<App>.Instance.ChangingScene)
		{
			return;
		}

		// Unlike the other navigation calls, this one leaves screen orientation as it is.
		AutoLoadSingleton<App>.Instance.GotoSceneInternal("Airplaneupgrades", true);
	}
	
	public static void LockRotation()
	{
		Screen.orientation = ScreenOrientation.LandscapeLeft;
	}
	
	public static void EnableRotation()
	{
		Screen.orientation = ScreenOrientation.AutoRotation;
		
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
	}

	#endregion
	
	#region Settings
	bool GetAudioEnabled()
	{
		return _audioEnabled;
	}
	
	/// <summary>
	/// Writes the flag to PlayerPrefs right away so Awake can restore it next launch, then applies
	/// it to the listener.
	/// </summary>
	void SetAudioEnabled(bool enabled)
	{
		_audioEnabled = enabled;
		
		PlayerPrefs.SetInt("AudioEnabled", _audioEnabled ? 1 : 0);
		PlayerPrefs.Save();
		
		UpdateAudioEnabled();
	}
	
	void UpdateAudioEnabled()
	{
		// Audio stays paused while either the app-level IsAudioMuted or the user setting says so;
		// both are re-checked on resume.
		AudioListener.pause = IsAudioMuted || !_audioEnabled;
	}
	
	bool GetMusicEnabled()
	{
		return _musicEnabled;
	}
	
	void SetMusicEnabled(bool enabled)
	{
		_musicEnabled = enabled;
		
		PlayerPrefs.SetInt("MusicEnabled", _musicEnabled ? 1 : 0);
		PlayerPrefs.Save();
		
		UpdateMusicEnabled();
	}
	
	bool GetShowAds()
	{
		return _showAds;
	}

	void SetShowAds(bool enabled)
	{
		_showAds = enabled;
	}

	void UpdateMusicEnabled()
	{
		Music.Mute = !_musicEnabled;
	}
	
	bool GetNotifyNewVersion()
	{
		return _notifyNewVersion;
	}
	
	void SetNotifyNewVersion(bool value)
	{
		_notifyNewVersion = value;
	}
	
	Profile GetUserProfile()
	{
		return _userProfile;
	}
	
	AppState GetAppState()
	{
		return _appState;
	}
	
	PlayedLevel GetLastPlayedLevel()
	{
		return _lastPlayedLevel;
	}
	
	void PlayGameMusic()
	{
		// Only starts playback when nothing is playing, so repeated calls don't restart the track;
		// the listener volume is reset to full first.
		if (Music.Stopped)
		{
			AudioListener.volume = 1;
			Music.Play(_music);
		}
	}
	
	void StopGameMusic()
	{
		Music.Stop();
	}
	
	/// <summary>
	/// Seconds since StartSession last ran, measured on the real-time clock.
	/// </summary>
	float GetSessionLength()
	{
		return Time.realtimeSinceStartup - _sessionStartTime;
	}
	
	string MakeUserId()
	{
		// The "N" format gives 32 hex digits with no dashes, which UserIdShort slices.
		return Guid.NewGuid().ToString("N");
	}
	
	#endregion
	
	#region Unity
	
	/// <summary>
	/// Order matters here: settings are read before being applied, the session starts before any
	/// load, and the user id exists before LoadGame. _notifyNewVersion is set after LoadGame
	/// because NewGame is what marks a first session.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		_audioEnabled = (PlayerPrefs.GetInt("AudioEnabled", 1) == 1);
		_musicEnabled = (PlayerPrefs.GetInt("MusicEnabled", 1) == 1);
		
		UpdateAudioEnabled();
		UpdateMusicEnabled();
		
		_appState = GetAppStateForScene(Application.loadedLevelName);
		
		AutoCreateSingleton<Analytics>.Create();
		
		StartSession();
		
		SetupAdjust();
		
		_userId = KeychainAccess.GetKeychainString();
		if(string.IsNullOrEmpty(_userId))
		{
			_userId = MakeUserId();
			KeychainAccess.SaveKeychainString(_userId);
		}
		
		LoadGame();
		
		_notifyNewVersion = HasBuildNumberChanged && !_isFirstSession;
		
		ApplyMainLanguage();
		
		AMenu.debugRaycast = true;
	}
	
	/// <summary>
	/// When launched into the main scene, it moves straight to the map without a fade-out. Any
	/// other starting scene only fades in from black.
	/// </summary>
	IEnumerator Start()
	{
		if (_appState == AppState.Main)
		{
			EnableRotation();
			
			yield return GotoMapInternal(false);
		}
		else
		{
			InitialFadeFromBlack();
		}
	}
	
	#endregion
	
	#region Social
	
	/// <summary>
	/// The caller's callback runs first and may be null; achievements refresh only after a
	/// successful sign-in.
	/// </summary>
	public static void SocialConnect(Action<bool> callBack)
	{
		UnityEngine.Social.localUser.Authenticate((bool success) =>
		{
			if(callBack != null)
			{
				callBack(success);
			}
			
			if (success)
			{
				Achievements.Refresh();
			}
		});
	}
	
	#endregion
	
	#region Scene Loading

	/// <summary>
	/// Any scene name that is neither the map nor the main scene counts as a level.
	/// </summary>
	AppState GetAppStateForScene(string scene)
	{
		if (scene == _mapSceneName)
		{
			return AppState.Map;
		}
		if (scene == _mainSceneName)
		{
			return AppState.Main;
		}

		return AppState.Level;
	}

	Coroutine PlayLevelInternal(LevelData level, bool fadeOut)
	{
		Analytics.StartLevel(level);

		return StartCoroutine(LoadLevel(level, fadeOut));
	}
	
	/// <summary>
	/// The state is switched to Level before loading starts. The PlayedLevel is replaced only when
	/// a different level loads, so retrying the same level keeps its recorded result.
	/// </summary>
	IEnumerator LoadLevel(LevelData level, bool fadeOut)
	{
		_appState = AppState.Level;
		
		yield return LoadSceneAsync(level.SceneName, null, null, false, fadeOut, true);
		
		//Create a new played level when a different level is loaded, it will wipe out the former played level
		if (_lastPlayedLevel == null || level != _lastPlayedLevel.Level)
		{
			_lastPlayedLevel = new PlayedLevel(level);
		}
		
		if (LevelLoaded != null)
		{
			LevelLoaded(level.name, level.Number);
		}
	}
	
	Coroutine GotoMapInternal(bool fadeOut)
	{
		return StartCoroutine(LoadMap(fadeOut));
	}
	
	IEnumerator LoadMap(bool fadeOut)
	{
		_appState = AppState.Map;
		
		yield return LoadSceneAsync(_mapSceneName, null, null, false, fadeOut, true);
		
		if (MapLoaded != null)
		{
			MapLoaded();
		}
	}
	
	Coroutine GotoSceneInternal(string sceneName, bool fadeOut)
	{
		return StartCoroutine(LoadScene(sceneName, fadeOut));
	}
	
	/// <summary>
	/// Every scene routed through here, such as Freeflight or RegionSelect, is recorded as
	/// AppState.Map.
	/// </summary>
	IEnumerator LoadScene(string sceneName, bool fadeOut)
	{
		_appState = AppState.Map;
		
		yield return LoadSceneAsync(sceneName, null, null, false, fadeOut, true);
		
		if(SceneLoaded != null)
		{
			SceneLoaded(sceneName);
		}
	}
	
	public static bool ExitSwitch = true;
	
	#endregion
	
	#region Memento

	/// <summary>
	/// Builds the profile from the serialized defaults and flags the first session, which keeps
	/// version-change notices from showing.
	/// </summary>
	void NewGame()
	{
		_userProfile = new Profile(_userProfileData);
		_isFirstSession = true;
	}

	/// <summary>
	/// Load reads the same tags back, so entries added here need a matching read there.
	/// </summary>
	void Save(SaveObject saveObject, SaveDocument document)
	{
		saveObject[SaveTag.UserProfile] = _userProfile.Save(document);
		
		ABTestManager.SaveABTests(saveObject);
	}
	
	/// <summary>
	/// A fresh profile from the defaults is always built first. Saves without a UserProfile entry
	/// are read from the PlayerProfile tag instead.
	/// </summary>
	void Load(SaveObject saveObject, SaveDocument document)
	{
		_userProfile = new Profile(_userProfileData);
		
		if (saveObject.Has(SaveTag.UserProfile))
		{
			_userProfile.Load(saveObject[SaveTag.UserProfile], document);
		}
		else
		{
			_userProfile.Load(saveObject[SaveTag.PlayerProfile], document);
		}
		
		ABTestManager.Load(saveObject);
	}
	#endregion
	
	#region AppBase
	/// <summary>
	/// On pause the game is saved and this session's length is added to the running total. On
	/// resume, a pause of at least _pausedMinutesThreshold minutes (5 means 300 seconds) starts a
	/// new session. A shorter pause keeps the old start time, so the amount just added is
	/// subtracted again; otherwise the next pause would count that stretch twice.
	/// </summary>
	void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			SaveGame();
			
			_pauseTime = Time.realtimeSinceStartup;
			
			PlayerPrefs.SetFloat("TotalSessionTimes", PlayerPrefs.GetFloat("TotalSessionTimes", 0) + SessionLength);
		}
		else
		{
			UpdateAudioEnabled();
			
			UpdateMusicEnabled();
			
			if (Time.realtimeSinceStartup - _pauseTime >= _pausedMinutesThreshold * 60f)
			{
				_isFirstSession = false;
				StartSession();
			}
			else
			{
				PlayerPrefs.SetFloat("TotalSessionTimes", PlayerPrefs.GetFloat("TotalSessionTimes", 0) - (_pauseTime - _sessionStartTime));
			}
		}
	}

	void SetupAdjust()
	{
	}
	
	/// <summary>
	/// Resets the clock used by SessionLength and notifies subscribers of SessionStarted.
	/// </summary>
	void StartSession()
	{
		_sessionStartTime = Time.realtimeSinceStartup;
		
		if (SessionStartedInternal != null)
		{
			SessionStartedInternal();
		}
	}
	
	/// <summary>
	/// Saves before the base quit handling runs; SaveGame itself returns early when _forceQuit is
	/// set.
	/// </summary>
	protected override void OnApplicationQuit()
	{
		SaveGame();
		
		base.OnApplicationQuit();
	}
	#endregion
}
