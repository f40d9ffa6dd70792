// Stand-in for Unity's Application: settable platform facts (Android by default), data paths under EngineHost.DataFolder, level loading, OpenURL logged, Quit flagged.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		internal static string s_LoadedLevelName = "";

		public static RuntimePlatform platform { get; set; }
		public static NetworkReachability internetReachability { get; set; }
		public static SystemLanguage systemLanguage { get; set; }
		public static int targetFrameRate { get; set; }
		public static bool isPlaying { get { return true; } }
		public static string loadedLevelName { get { return s_LoadedLevelName; } }
		public static string persistentDataPath { get { return Folder("persistent"); } }
		public static string temporaryCachePath { get { return Folder("cache"); } }
		public static string streamingAssetsPath { get { return Folder("streaming"); } }

		static Application()
		{
			ResetSettings();
		}

		internal static void ResetSettings()
		{
			platform = RuntimePlatform.Android;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			systemLanguage = SystemLanguage.English;
			targetFrameRate = -1;
			s_LoadedLevelName = "";
		}

		static string Folder(string name)
		{
			string path = Path.Combine(EngineHost.DataFolder, name);
			Directory.CreateDirectory(path);
			return path;
		}

		/// <summary>
		/// Only logs the URL here; Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		/// <summary>
		/// Only sets EngineHost.QuitRequested; Unity shuts the player down, and ignores Quit in the
		/// editor.
		/// </summary>
		public static void Quit() { EngineHost.QuitRequested = true; }
		public static void LoadLevel(string name) { EngineHost.LoadLevel(name, false); }
		public static AsyncOperation LoadLevelAsync(string levelName) { return EngineHost.LoadLevelAsync(levelName, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return EngineHost.LoadLevelAsync(levelName, true); }
	}
}
