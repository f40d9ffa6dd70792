/*
 * Drives the home scene through real boots of the App and checks its screens, top bar, options,
 * news, quit popup and airplane download. BootHome registers BuildHome as the content of the "Map"
 * scene and registers two hangar airplane prefabs. It then starts the App in a fresh temporary
 * folder and runs frames until BuildHome has stored the built objects in the static _home and the
 * hangar screen is showing. Each boot test finishes with Boot.Quit. The last two tests build a
 * ScreenController and number labels on their own after EngineHost.Reset, with no boot.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Framework;
using Player;
using Servers;
using UnityEngine;
using Xunit;
using static Game.Tests.ServerTestSupport;
using static Game.Tests.LevelScene;

namespace Game.Tests
{
	public class HomeTests
	{
		// The objects the home scene holds: the top bar, the screens under a ScreenController, the home controller with its buttons.
		sealed class Home
		{
			public HomeUIController Controller;
			public TopBarController TopBar;
			public ScreenController Screens;
			public GameObject HangarCameraObject;
			public GameObject NewsButton, OptionsButton, Alert;
		}

		/// <summary>
		/// Written only at the end of BuildHome, so a non-null value means the whole scene has been
		/// built. BootHome and the download test clear it first, so their waits only pass once a
		/// new build has run.
		/// </summary>
		static Home _home;

		static GameObject Child(Transform parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent;
			return go;
		}

		/// <summary>
		/// The object is deactivated before the component is added, so the screen starts hidden and
		/// its Awake waits until the ScreenController first activates it.
		/// </summary>
		static T Screen<T>(ScreenController screens) where T : UIScreen
		{
			GameObject go = Child(screens.transform, typeof(T).Name);
			go.SetActive(false);
			return Fill(go.AddComponent<T>());
		}

		static GameObject Button(Transform parent, string name, EventDelegate.Callback call)
		{
			return Wire(Child(parent, name), call);
		}

		/// <summary>
		/// Reuses a UIButton already on the object if there is one, so a filled field that already
		/// carries a button is not given a second.
		/// </summary>
		static GameObject Wire(GameObject go, EventDelegate.Callback call)
		{
			EventDelegate.Add((go.GetComponent<UIButton>() ?? go.AddComponent<UIButton>()).onClick, call);
			return go;
		}

		static void BuildHome()
		{
			Home home = new Home();
			GameObject root = new GameObject("UI Root");
			root.AddComponent<UIRoot>();
			Child(root.transform, "Tips").AddComponent<TipSystemManager>();
			Child(root.transform, "BgBtnAdd");
			Child(root.transform, "WidgetAdCoins");
			GameObject container = Child(root.transform, "ContainerAndroid");
			Child(container.transform, "2BtnPackages");
			Child(container.transform, "2BtnAchievements");
			home.TopBar = Fill(Child(root.transform, "TopBar").AddComponent<TopBarController>());
			// The back button is wired to TopBar.BackPressed and starts hidden; the options test
			// expects it hidden on the home and shown only while Options is open.
			Wire(Get<GameObject>(home.TopBar, "_back"), home.TopBar.BackPressed).SetActive(false);
			home.Screens = Child(root.transform, "Screens").AddComponent<ScreenController>();
			HangarScreen hangar = Screen<HangarScreen>(home.Screens);
			OptionsScreen options = Screen<OptionsScreen>(home.Screens);
			Child(options.transform, "Button");
			// The options screen's social button and both toggles are wired here, so the options
			// test can drive them with UICamera.Click rather than calling the handlers itself.
			Wire(Get<GameObject>(options, "_googlePlayButton"), options.SocialButtonPress);
			EventDelegate.Add(Get<UIToggle>(options, "_audioToggle").onChange, options.AudioPressed);
			EventDelegate.Add(Get<UIToggle>(options, "_musicToggle").onChange, options.MusicPressed);
			Screen<NewsScreen>(home.Screens);
			Screen<StoreBoxScreen>(home.Screens);
			InfoPopupScreen popup = Screen<InfoPopupScreen>(home.Screens);
			// The middle and right buttons both confirm through ButtonPressed, while the left one
			// cancels through CancelPressed; the info popup test counts the two callbacks
			// separately.
			Wire(Get<GameObject>(popup, "_buttonMiddle"), popup.ButtonPressed);
			Wire(Get<GameObject>(popup, "_buttonLeft"), popup.CancelPressed);
			Wire(Get<GameObject>(popup, "_buttonRight"), popup.ButtonPressed);
			Screen<CoinsPopUp>(home.Screens);
			home.HangarCameraObject = new GameObject("HangarCamera");
			home.Controller = new GameObject("Home").AddComponent<HomeUIController>();
			Set(home.Controller, "_hangarCamera", home.HangarCameraObject.AddComponent<HangarCamera>());
			// The start plane is the first airplane data in the user's inventory, and it is set
			// before Fill runs on the controller.
			Set(home.Controller, "_startPlane", App.User.Inventory.GetItemsData<AirplaneData>().First());
			Fill(home.Controller);
			// The News and Options buttons are made children of the hangar screen's _android
			// object, so they sit under the hangar screen.
			Transform android = Get<GameObject>(hangar, "_android").transform;
			home.NewsButton = Button(android, "News", home.Controller.News);
			home.OptionsButton = Button(android, "Options", home.Controller.Options);
			// The NewsAlert sits on the news button, and its _alert widget is kept as home.Alert
			// so the news test can watch whether it is shown.
			NewsAlert alert = Fill(home.NewsButton.AddComponent<NewsAlert>());
			home.Alert = Get<UIWidget>(alert, "_alert").gameObject;
			// Kept as the last step, because BootHome's wait treats a non-null _home as a finished
			// scene.
			_home = home;
		}

		// Boots the App through the player, which loads the home scene ("Map") built above, and runs until the home has started.
		static Home BootHome()
		{
			// The engine is reset before the scene is registered, so content and assets from an
			// earlier boot do not carry over.
			EngineHost.Reset();
			_home = null;
			EngineHost.AddSceneContent("Map", BuildHome);
			// Two hangar prefabs are registered, named "__Airplane1Hangar" and
			// "__Airplane2Hangar". Their _cameraDistanceMax is 10 + i, so 11 for the first and 12
			// for the second. The tests read the camera's DistanceMax to tell which prefab was
			// spawned.
			for (int i = 1; i <= 2; i++)
			{
				GameObject plane = EngineHost.CreatePrefab("__Airplane" + i + "Hangar");
				Set(plane.AddComponent<HangarAirplane>(), "_cameraDistanceMax", 10f + i);
				AssetBundle.RegisterAsset(plane.name, plane);
			}
			// A new GUID folder under the temp path gives every boot empty saved data, so no
			// profile or prefs from another test leak in.
			Boot.Start(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
			// The wait also requires ChangingScene to be false, so a test never starts acting
			// while the scene load is still running.
			Assert.True(RunFramesUntil(() => _home != null && _home.Screens.GetScreen<HangarScreen>().gameObject.activeSelf && !App.Instance.ChangingScene));
			return _home;
		}

		[Fact]
		public void TheHomeShowsTheSelectedAirplaneAndTheTopBarFollowsTheProfile()
		{
			Home home = BootHome();
			Assert.True(RunFramesUntil(() => UnityEngine.Object.FindObjectOfType<HangarAirplane>() != null));
			// An 11 means the first prefab was spawned (10 + 1), which fits the default selected
			// airplane.
			Assert.Equal(11f, home.HangarCameraObject.GetComponent<HangarCamera>().DistanceMax);
			// GameObject.Find only returns active objects, so this holds whether the package
			// button was hidden or removed during startup.
			Assert.False(GameObject.Find("2BtnPackages") != null);

			// The top bar is not refreshed by hand here; the checks below rely on it following the
			// profile once these values change.
			App.User.XP += 250;
			App.User.SoftCurrency = 1500;
			App.User.LotteryTickets = 12;
			Assert.Equal(string.Format("{0:N0}", 1500), Get<UILabel>(home.TopBar, "_coinsLabel").text);
			Assert.Equal("LevelUpPopUpLevelLabel " + App.User.Level, Get<UILabel>(home.TopBar, "_levelLabel").text);
			Assert.Equal(App.User.XpProgress(), Get<UIProgressBar>(home.TopBar, "_xpBar").value);
			Assert.Equal(App.User.SmallBadge, Get<UITexture>(home.TopBar, "_levelBadge").mainTexture);
			Assert.Equal("9", Get<UILabel>(home.TopBar, "_lotteryNotifierLabel").text);
			// Turning the controller off must log the banner hide call, and turning it back on
			// must log the show call.
			Assert.Contains("AMenu.hideBanner()", Log(() => home.Controller.gameObject.SetActive(false)));
			Assert.Contains("AMenu.showBanner(0, 1)", Log(() => home.Controller.gameObject.SetActive(true)));
			Boot.Quit();
		}

		static bool Shown<T>(Home home) where T : UIScreen
		{
			return home.Screens.GetScreen<T>().gameObject.activeSelf;
		}

		[Fact]
		public void OptionsOpensFromHomeTheTopBarBackReturnsAndTheBackKeyQuits()
		{
			Home home = BootHome();
			GameObject back = Get<GameObject>(home.TopBar, "_back");
			Assert.False(back.activeSelf);
			// UICamera.Click returns true here, and the button's click opens Options in place of
			// the hangar and brings up the top bar's back button.
			Assert.True(UICamera.Click(home.OptionsButton));
			Assert.True(Shown<OptionsScreen>(home) && !Shown<HangarScreen>(home) && back.activeSelf);

			Assert.True(UICamera.Click(back));
			Assert.True(Shown<HangarScreen>(home) && !Shown<OptionsScreen>(home) && !back.activeSelf);

			InfoPopupScreen popup = home.Screens.GetScreen<InfoPopupScreen>();
			// With App.ExitSwitch at its default, this click requests a quit right away and the
			// quit popup stays hidden.
			UICamera.Click(home.Controller.gameObject);
			Assert.False(popup.gameObject.activeSelf);
			Assert.True(EngineHost.QuitRequested);

			home = BootHome();
			popup = home.Screens.GetScreen<InfoPopupScreen>();
			// With ExitSwitch off, the same click opens the quit popup in place of quitting. The
			// finally block sets it back to true, because it is a static value that the other
			// tests expect to be true.
			App.ExitSwitch = false;
			try
			{
				UICamera.Click(home.Controller.gameObject);
				Assert.True(popup.gameObject.activeSelf);
				Assert.Equal("PopupQuit", Get<UILabel>(popup, "_description").text);
				// The left popup button is wired to CancelPressed in BuildHome; here it both
				// requests the quit and closes the popup.
				Assert.True(UICamera.Click(Get<GameObject>(popup, "_buttonLeft")));
				Assert.True(EngineHost.QuitRequested);
				Assert.False(popup.gameObject.activeSelf);
			}
			finally
			{
				App.ExitSwitch = true;
			}
			Boot.Quit();
		}

		[Fact]
		public async Task TheNewsScreenShowsTheServersNewsAndTheAlertFollowsWhatWasRead()
		{
			// The server and the host mapping stay alive for the whole test, and Boot.Quit runs
			// inside the block so the App stops before the server is disposed.
			await using (StandInServer server = await StandInServer.StartAsync(StandInServer.DefaultRoot, 0))
			using (MapHosts(server.HostMap))
			{
				Home home = BootHome();
				// The alert is only checked after the App reports an internet connection, so the
				// news has had a chance to arrive.
				Assert.True(RunFramesUntil(() => App.RemoteConfig.HasInternetConnection));
				Assert.True(home.Alert.activeSelf);

				Assert.True(UICamera.Click(home.NewsButton));
				Assert.True(Shown<NewsScreen>(home));
				NewsScreen news = home.Screens.GetScreen<NewsScreen>();
				Assert.Equal("New airplanes are in the hangar.", Get<UILabel>(news, "_newsLabel").text);
				// Opening the news stores the shown text under "NewsLastReadText"; going back to
				// the hangar then hides the alert, because that text has now been read.
				Assert.Equal("New airplanes are in the hangar.", PlayerPrefs.GetString("NewsLastReadText"));

				news.BackPressed();
				Assert.True(Shown<HangarScreen>(home));
				Assert.False(home.Alert.activeSelf);
				Boot.Quit();
			}
		}

		[Fact]
		public void TheInfoPopupShowsItsTextsAndItsButtonsCallTheCallersCallbackAndClose()
		{
			Home home = BootHome();
			InfoPopupScreen popup = home.Screens.GetScreen<InfoPopupScreen>();
			int yes = 0, no = 0;
			// The two counters show which callback each button ends up calling; the tuple checks
			// compare them as (confirm, cancel).
			popup.EventButtonPressed += () => yes++;
			popup.EventCancelPressed += () => no++;

			popup.Show();
			// With four texts the left and right buttons are used and the middle one is hidden.
			// The right button confirms, so the count becomes (1, 0) and the popup closes.
			popup.Setup("Title", "Text", "Left", "Right");
			Assert.Equal("Title", Get<UILabel>(popup, "_title").text);
			Assert.Equal("Right", Get<UILabel>(popup, "_rightButtonLabel").text);
			Assert.False(Get<GameObject>(popup, "_buttonMiddle").activeSelf);
			Assert.True(UICamera.Click(Get<GameObject>(popup, "_buttonRight")));
			Assert.Equal((1, 0), (yes, no));
			Assert.False(popup.gameObject.activeSelf);

			popup.Show();
			// With only a title and a text, the middle button is labelled "PopupButtonOK" and the
			// left button is hidden. Calling CancelPressed directly still counts a cancel, giving
			// (1, 1).
			popup.Setup("Title", "Text");
			Assert.Equal("PopupButtonOK", Get<UILabel>(popup, "_middleButtonLabel").text);
			Assert.False(Get<GameObject>(popup, "_buttonLeft").activeSelf);
			popup.CancelPressed();
			Assert.Equal((1, 1), (yes, no));
			Assert.False(popup.gameObject.activeSelf);
			Boot.Quit();
		}

		[Fact]
		public void OptionsTogglesPersistAndMuteTheMusicPlaysAndStopsTheControlTypeIsSavedAndSignInFails()
		{
			Home home = BootHome();
			Assert.False(Music.Stopped);
			Assert.True(UICamera.Click(home.OptionsButton));
			OptionsScreen options = home.Screens.GetScreen<OptionsScreen>();
			UIToggle audio = Get<UIToggle>(options, "_audioToggle"), music = Get<UIToggle>(options, "_musicToggle");
			Assert.True(audio.value && music.value);

			// Turning music off saves MusicEnabled as 0 and mutes the music without pausing the
			// AudioListener. The second click turns music back on before audio is tested.
			UICamera.Click(music.gameObject);
			Assert.Equal(0, PlayerPrefs.GetInt("MusicEnabled", 1));
			Assert.True(Music.Mute && !AudioListener.pause);
			UICamera.Click(music.gameObject);
			// Turning audio off pauses the AudioListener. It also disables and unchecks the music
			// toggle and shows its disabled sprite, yet leaves App.MusicEnabled true and the music
			// unmuted. Turning audio back on checks the music toggle again.
			UICamera.Click(audio.gameObject);
			Assert.Equal(0, PlayerPrefs.GetInt("AudioEnabled", 1));
			Assert.True(AudioListener.pause && !Music.Mute && App.MusicEnabled);
			Assert.False(music.enabled || music.value);
			Assert.True(Get<UISprite>(options, "_musicDisabledSprite").gameObject.activeSelf);
			UICamera.Click(audio.gameObject);
			Assert.True(App.AudioEnabled && !AudioListener.pause && music.value);

			MusicContainer.StopMusic();
			Assert.True(Music.Stopped);
			MusicContainer.PlayMusic();
			Assert.False(Music.Stopped);

			// Choosing simulation control clears ControlTypeArcade, and shows both the
			// simulation-on and arcade-off indicators.
			options.SetControlSimulation();
			Assert.False(App.User.ControlTypeArcade);
			Assert.True(Get<GameObject>(options, "_controlSimulationOn").activeSelf && Get<GameObject>(options, "_controlArcadeOff").activeSelf);

			// The sign-in does not succeed here: the button stays enabled, its label reads "LOG
			// IN", and the local user is not authenticated.
			options.SocialButtonPress();
			Assert.True(Get<GameObject>(options, "_googlePlayButton").GetComponent<UIButton>().isEnabled);
			Assert.Equal("LOG IN", Get<UILabel>(options, "_googlePlayLabel").text);
			Assert.False(UnityEngine.Social.localUser.authenticated);
			Boot.Quit();
		}

		[Fact]
		public async Task AnAirplaneNotDownloadedShowsTheDownloadErrorThenSpawnsOnceTheBundleHostAnswers()
		{
			BootHome();
			// The airplane is switched only after the bundle manifest is loaded, so the home built
			// by GotoHome has to download Airplane2.
			Assert.True(RunFramesUntil(() => App.Bundles.ManifestLoaded));
			App.User.SelectedAirplane = App.User.Inventory.GetItemsData<AirplaneData>().First(a => a.name == "Airplane2");
			// _home is cleared so that the wait below can only pass on the home that GotoHome
			// rebuilds.
			_home = null;
			App.GotoHome();
			// No server answers yet, so the download status shows its error root and no
			// HangarAirplane is spawned.
			Assert.True(RunFramesUntil(() => _home != null && Get<GameObject>(_home.Controller.GetComponentInChildren<AirplaneDownloadStatus>(), "_errorRoot").activeInHierarchy));
			Assert.Null(UnityEngine.Object.FindObjectOfType<HangarAirplane>());

			await using (StandInServer server = await StandInServer.StartAsync(StandInServer.DefaultRoot, 0))
			using (MapHosts(server.HostMap))
			{
				Assert.True(RunFramesUntil(() => UnityEngine.Object.FindObjectOfType<HangarAirplane>() != null));
				// A 12 means the second prefab, 10 + 2, which belongs to Airplane2.
				Assert.Equal(12f, _home.HangarCameraObject.GetComponent<HangarCamera>().DistanceMax);
				// One more frame is run before the status root is checked to be hidden.
				EngineHost.Frame();
				Assert.False(Get<GameObject>(_home.Controller.GetComponentInChildren<AirplaneDownloadStatus>(), "_root").activeSelf);
				Boot.Quit();
			}
		}

		/// <summary>
		/// Builds an animated screen with a 0.5-second TweenScale on its Background, an IconTarget
		/// holding an Icon, and a PanelButtons holding ButtonYes and ButtonNo. It is left inactive,
		/// so ScreenController starts with it hidden.
		/// </summary>
		static T AnimatedScreen<T>(Transform parent) where T : UIScreen
		{
			T screen = Fill(Child(parent, typeof(T).Name).AddComponent<T>());
			Set(screen, "animate", true);
			Transform background = Child(screen.transform, "Background").transform;
			background.gameObject.AddComponent<TweenScale>().duration = 0.5f;
			Child(Child(background, "IconTarget").transform, "Icon");
			Transform buttons = Child(background, "PanelButtons").transform;
			Child(buttons, "ButtonYes");
			Child(buttons, "ButtonNo");
			screen.gameObject.SetActive(false);
			return screen;
		}

		[Fact]
		public void ScreenControllerShowsAScreenAfterTheOthersHiddenTweensEndAndBackShowsThePreviousOne()
		{
			EngineHost.Reset();
			GameObject root = new GameObject("Screens");
			HangarScreen hangar = Fill(Child(root.transform, "Hangar").AddComponent<HangarScreen>());
			InfoPopupScreen popup = AnimatedScreen<InfoPopupScreen>(root.transform);
			CoinsPopUp coins = AnimatedScreen<CoinsPopUp>(root.transform);
			ScreenController screens = root.AddComponent<ScreenController>();

			// ShowScreen returns the screen it shows. The hangar has no tweens, so it is shown at
			// once while the two popups stay hidden.
			Assert.Same(hangar, screens.ShowScreen<HangarScreen>());
			Assert.True(hangar.gameObject.activeSelf && !popup.gameObject.activeSelf && !coins.gameObject.activeSelf);
			// Back with no earlier screen to return to only hides the hangar.
			screens.Back();
			Assert.False(hangar.gameObject.activeSelf);

			screens.ShowScreen<InfoPopupScreen>();
			Assert.True(popup.gameObject.activeSelf);
			// 0.6 seconds is longer than the 0.5-second tween, so the popup's show animation has
			// finished.
			EngineHost.RunSeconds(0.6f);
			screens.ShowScreen<HangarScreen>();
			// While the popup is still dismissing, neither the hangar nor the CoinsPopUp is shown.
			// After the hide tween ends the hangar is shown, and the CoinsPopUp asked for during
			// the dismissal is not.
			screens.ShowScreen<CoinsPopUp>();
			Assert.True(popup.Dismissing && popup.IsActive() && !hangar.gameObject.activeSelf);
			EngineHost.RunSeconds(0.6f);
			Assert.True(hangar.gameObject.activeSelf && !popup.gameObject.activeSelf && !coins.gameObject.activeSelf);

			// Back returns to the popup shown before the hangar.
			screens.Back();
			Assert.True(popup.gameObject.activeSelf && !hangar.gameObject.activeSelf);

			// An animated screen with no icon target or buttons plays its tweens; a button's tween, found as a child too, is awaited once.
			GameObject others = new GameObject("Others");
			CoinsPopUp bare = Fill(Child(others.transform, "Bare").AddComponent<CoinsPopUp>());
			Set(bare, "animate", true);
			Child(bare.transform, "Background").AddComponent<TweenScale>().duration = 0.5f;
			bare.gameObject.SetActive(false);
			bare.Show();
			EngineHost.RunSeconds(0.6f);
			bare.Hide();
			EngineHost.RunSeconds(0.6f);
			Assert.False(bare.gameObject.activeSelf || bare.Dismissing);

			InfoPopupScreen buttons = AnimatedScreen<InfoPopupScreen>(others.transform);
			buttons.transform.Find("Background/PanelButtons/ButtonYes").gameObject.AddComponent<TweenScale>().duration = 0.5f;
			// Each Show and each Hide raises EventAllAnimationsFinished exactly once, even with a
			// second tween under ButtonYes, so the count goes 1 then 2.
			int finished = 0;
			buttons.EventAllAnimationsFinished += s => finished++;
			buttons.Show();
			EngineHost.RunSeconds(0.6f);
			Assert.Equal(1, finished);
			buttons.Hide();
			EngineHost.RunSeconds(0.6f);
			Assert.Equal(2, finished);
			Assert.False(buttons.gameObject.activeSelf || buttons.Dismissing);
		}

		[Fact]
		public void NumberLabelsSplitDigitsOnesFirstAndAnimateToTheGoalValue()
		{
			EngineHost.Reset();
			SplitDigitUILabel split = new GameObject("Digits").AddComponent<SplitDigitUILabel>();
			// Four digit labels are used. The first label holds the ones, so 407 reads "7", "0",
			// "4", "0" and joins as "7040". Unused places are filled with "0", as the "0000" for
			// zero shows.
			UILabel[] digits = Enumerable.Range(0, 4).Select(i => Child(split.transform, "D" + i).AddComponent<UILabel>()).ToArray();
			Set(split, "_digits", digits.ToList());
			split.Value = 407;
			Assert.Equal("7040", string.Concat(digits.Select(d => d.text)));
			split.Value = 0;
			Assert.Equal("0000", string.Concat(digits.Select(d => d.text)));

			GameObject go = new GameObject("Count");
			UILabel label = go.AddComponent<UILabel>();
			AnimatedNumericalText text = go.AddComponent<AnimatedNumericalText>();
			Set(text, "_stringFormat", "+{0}");
			text.SetNonAnimatedValue(10);
			Assert.Equal("+10", label.text);
			// Going from 10 to 40 over 1 second, half-way the value should be near 25, so the
			// check allows 20 to 30. After 1.1 seconds in all, it must have settled on "+40".
			text.SetValue(40, 1f);
			EngineHost.RunSeconds(0.5f);
			Assert.InRange(int.Parse(label.text.Substring(1)), 20, 30);
			EngineHost.RunSeconds(0.6f);
			Assert.Equal("+40", label.text);
		}
	}
}
