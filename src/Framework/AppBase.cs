/*
 * A scene change runs as a coroutine that counts itself in _sceneChanges, fades and shows the
 * Loading child as asked, then runs its callbacks. Awake, on the instance only, finds the Loading
 * child, compares the build number with the one stored in PlayerPrefs and creates the shared
 * screen overlay. Static fields belong to each closed type AppBase<T>.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Framework
{
	// The application shell: the persistent App object, scene changes behind the screen overlay and the loading screen, build info.
	public abstract class AppBase<T> : AutoLoadSingleton<T> where T : AppBase<T>
	{
		const string BuildNumberPref = "Framework.BuildNumber";

		static BuildInfo _buildInfo;
		static ScreenOverlay _screenOverlay;

		int _sceneChanges;
		bool _buildNumberChanged;
		Loading _loadingScreen;

		#region Properties

		public static BuildInfo BuildInfo
		{
			get
			{
				if (_buildInfo == null)
				{
					// When Resources holds no BuildInfo, the field stays null and the load is
					// tried again on the next read.
					_buildInfo = Resources.Load<BuildInfo>(BuildInfo.ResourceName);
				}

				return _buildInfo;
			}
		}

		public static ScreenOverlay ScreenOverlay
		{
			get
			{
				if (_screenOverlay == null)
				{
					_screenOverlay = CreateScreenOverlay();
				}

				return _screenOverlay;
			}
		}

		public bool ChangingScene
		{
			// A counter rather than a flag keeps ChangingScene true until every overlapping load
			// has finished.
			get { return _sceneChanges > 0; }
		}

		public bool HasBuildNumberChanged
		{
			get { return _buildNumberChanged; }
		}

		// Android has no mute switch or shared audio session that could silence the game.
		public bool IsAudioMuted
		{
			get { return false; }
		}

		#endregion

		#region Scene Loading

		public static Coroutine LoadSceneAdditiveAsync(string sceneName, Action onLoaded)
		{
			// Additive loads use no fades, no loading screen and no onFaded callback.
			return Instance.LoadSceneAsync(sceneName, onLoaded, null, true, false, false);
		}

		public Coroutine LoadSceneAsync(string sceneName, Action onLoaded, Action onFaded, bool additive, bool fadeOut, bool fadeIn)
		{
			return StartCoroutine(LoadScene(sceneName, onLoaded, onFaded, additive, fadeOut, fadeIn));
		}

		public void InitialFadeFromBlack()
		{
			HideLoadingScreen();
			ScreenOverlay.SetBlack();
			ScreenOverlay.FadeFromBlack();
		}

		IEnumerator LoadScene(string sceneName, Action onLoaded, Action onFaded, bool additive, bool fadeOut, bool fadeIn)
		{
			_sceneChanges++;
			try
			{
				if (fadeOut)
				{
					yield return ScreenOverlay.FadeToBlack();
				}

				if (!additive)
				{
					ShowLoadingScreen(true);
				}

				yield return additive ? Application.LoadLevelAdditiveAsync(sceneName) : Application.LoadLevelAsync(sceneName);

				if (!additive)
				{
					HideLoadingScreen();
				}

				if (onLoaded != null)
				{
					onLoaded();
				}

				if (fadeIn)
				{
					yield return ScreenOverlay.FadeFromBlack();
				}

				if (onFaded != null)
				{
					onFaded();
				}
			}
			finally
			{
				// The finally block keeps the count balanced when a callback throws.
				_sceneChanges--;
			}
		}

		void ShowLoadingScreen(bool show)
		{
			// A Loading component on the App object itself is not switched, since that would
			// deactivate App.
			if (_loadingScreen != null && _loadingScreen.gameObject != gameObject)
			{
				_loadingScreen.gameObject.SetActive(show);
			}
		}

		void HideLoadingScreen()
		{
			ShowLoadingScreen(false);
			if (_loadingScreen != null)
			{
				// RemoveSplash is called even when the screen itself was not switched.
				_loadingScreen.RemoveSplash();
			}
		}

		#endregion

		#region Unity

		protected override void Awake()
		{
			base.Awake();

			// A copy that did not become the instance stops here.
			if (Singleton<T>.Instance != this)
			{
				return;
			}

			Loading[] loadingScreens = GetComponentsInChildren<Loading>(true);
			_loadingScreen = loadingScreens.Length > 0 ? loadingScreens[0] : null;

			CheckBuildNumber();

			if (_screenOverlay == null)
			{
				// The overlay object survives scene loads, so one is made per T.
				_screenOverlay = CreateScreenOverlay();
			}
		}

		static ScreenOverlay CreateScreenOverlay()
		{
			GameObject overlay = new GameObject("ScreenOverlay");
			DontDestroyOnLoad(overlay);
			return overlay.AddComponent<ScreenOverlay>();
		}

		void CheckBuildNumber()
		{
			if (BuildInfo == null)
			{
				_buildNumberChanged = false;
				return;
			}

			string current = BuildInfo.BuildNumber ?? string.Empty;
			// Stored "41" with current "42" gives true; on first launch the stored value is empty,
			// so it is true unless the current number is empty too. Saving it makes the next
			// launch false.
			_buildNumberChanged = PlayerPrefs.GetString(BuildNumberPref, string.Empty) != current;

			PlayerPrefs.SetString(BuildNumberPref, current);
			PlayerPrefs.Save();
		}

		#endregion
	}
}
