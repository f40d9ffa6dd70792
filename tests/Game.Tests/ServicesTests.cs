/*
 * Exercises the game's service singletons against a StandInServer whose hosts MapHosts routes in:
 * cross-promo, churn, Facebook, ranking, notifications, the rating prompt, analytics with AB
 * groups, quality settings, game-service sign-in and the HUD banner. Each test boots into a fresh
 * data folder with BootInNewFolder, advances EngineHost frames until an asynchronous answer
 * arrives, and ends with Boot.Quit. Screens are assembled by hand: their GameObject stays inactive
 * while private fields are filled through Set, so the components wake with their references in
 * place. Calls such as Application.OpenURL or banner requests are checked as text in the output
 * that Log captures while it runs an action.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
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
	public class ServicesTests
	{
		/// <summary>
		/// Analytics logger that appends one string per call, in call order, so a whole sequence
		/// can be compared with a single Assert.Equal.
		/// </summary>
		sealed class Recorder : IAnalyticsLogger
		{
			public readonly List<string> Calls = new List<string>();
			public void StartSession(string apiKey, bool isFirstSession) { Calls.Add("Start"); }
			public void PauseSession() { Calls.Add("Pause"); }
			public void ResumeSession() { Calls.Add("Resume"); }
			public void EndSession() { Calls.Add("End"); }
			public void LogEvent(string eventId, bool timed = false) { Calls.Add(eventId); }
			/// <summary>
			/// Parameters are flattened after the id: LogEvent("FacebookLoginFailed", { Reason =
			/// Error }) records "FacebookLoginFailed Reason=Error".
			/// </summary>
			public void LogEvent(string eventId, Dictionary<string, object> parameters, bool timed = false) { Calls.Add(eventId + string.Concat(parameters.Select(p => " " + p.Key + "=" + p.Value))); }
			/// <summary>
			/// Purchases are not recorded, so they never appear in Calls.
			/// </summary>
			public void PurchaseItemWithValue(string itemId, string value, string currencyCode) { }
		}

		/// <summary>
		/// Creates a named child under parent and returns the T component added to it.
		/// </summary>
		static T Child<T>(GameObject parent, string name) where T : Component
		{
			GameObject child = new GameObject(name);
			child.transform.parent = parent.transform;
			return child.AddComponent<T>();
		}

		[Fact]
		public async Task CrossPromoDownloadsTheCampaignAndItsImageAndTheScreenOpensTheAppOnce()
		{
			// Declared outside the server block so the second boot, made after the server is gone,
			// can reuse the same folder.
			string folder;
			await using (StandInServer server = await StandInServer.StartAsync(StandInServer.DefaultRoot, 0))
			using (MapHosts(server.HostMap))
			{
				folder = BootInNewFolder();
				Assert.True(RunFramesUntil(() => App.CrossPromo.GetCampaign() != null));
				// The downloaded campaign is also cached in PlayerPrefs under
				// CrossPromo.CacheData.
				Assert.Contains("partner-app", PlayerPrefs.GetString("CrossPromo.CacheData"));
				Boot.Quit();
			}

			// The server and host mapping are disposed by now, so this boot must get the campaign
			// back from what the first boot stored in the folder.
			EngineHost.Reset();
			Boot.Start(folder);
			EngineHost.RunFrames(2);
			CrossPromo.Campaign campaign = App.CrossPromo.GetCampaign();
			Assert.Equal("partner-app", campaign.id);

			GameObject screenObject = new GameObject("CrossPromoScreen");
			// Kept inactive while the four texture and view fields are set, so the screen wakes
			// with them.
			screenObject.SetActive(false);
			CrossPromoScreen screen = screenObject.AddComponent<CrossPromoScreen>();
			UITexture phone = Child<UITexture>(screenObject, "Phone"), tablet = Child<UITexture>(screenObject, "Tablet");
			Set(screen, "_iphoneTexture", phone);
			Set(screen, "_ipadTexture", tablet);
			Set(screen, "_iphoneView", phone.gameObject);
			Set(screen, "_ipadView", tablet.gameObject);
			// Setup succeeds while the campaign has not been shown yet.
			Assert.True(screen.Setup());
			screen.Show();
			Assert.True(screenObject.activeSelf);
			// Only the texture matching IsTablet is asserted to have received the campaign image.
			Assert.NotNull((App.CrossPromo.IsTablet ? tablet : phone).mainTexture);

			// ShowApp opens the store URL, marks the campaign as shown, and from then on Setup
			// refuses it.
			Assert.Contains("Application.OpenURL: market://details?id=com.example.partnerapp", Log(screen.ShowApp));
			Assert.True(campaign.HasShown);
			Assert.False(screen.Setup());

			// Deleting the ShownCampaign key for this campaign id makes Setup accept it again, so
			// the shown flag is kept in that key.
			PlayerPrefs.DeleteKey("ShownCampaignpartner-app");
			Assert.True(screen.Setup());
			// Close also marks the campaign as shown, and afterwards GetCampaign returns null.
			screen.Close();
			Assert.True(campaign.HasShown);
			Assert.Null(App.CrossPromo.GetCampaign());
			Boot.Quit();
		}

		[Fact]
		public async Task ChurnReadsTheSegmentAndFacebookGoesThroughTheNeverLoggedInSdk()
		{
			await using (StandInServer server = await StandInServer.StartAsync(StandInServer.DefaultRoot, 0))
			using (MapHosts(server.HostMap))
			{
				BootInNewFolder();
				Assert.True(RunFramesUntil(() => App.Churn.GetUserInfo() != null));
				Assert.Equal("active", App.Churn.GetUserInfo().segment);
				// Like the campaign, the churn answer is cached in PlayerPrefs, under
				// Churn.CacheData.
				Assert.Contains("active", PlayerPrefs.GetString("Churn.CacheData"));

				// Added after boot so only calls from the Facebook steps below are recorded.
				Recorder recorder = new Recorder();
				Analytics.AddLogger(recorder);
				bool? loggedIn = null;
				int invited = -1;
				// Login reports false, the invite reports 0 friends, and only the two login events
				// are logged, so ShowInviteFriends and Logout log nothing.
				App.Facebook.Login(r => loggedIn = r);
				App.Facebook.ShowInviteFriends("Fly with me", "Invite", n => invited = n);
				App.Facebook.Logout();
				Assert.False(loggedIn);
				Assert.Equal(0, invited);
				Assert.False(App.Facebook.IsLoggedIn);
				Assert.Null(App.Facebook.LocalUser);
				Assert.Equal(new[] { "FacebookLoginStart", "FacebookLoginFailed Reason=Error" }, recorder.Calls);
				Boot.Quit();
			}
		}

		[Fact]
		public async Task GameRankingSendsScoresQueriesUsersAndDropsAnswersAfterReset()
		{
			// A unique server root whose ranking.example/scores file holds the scores JSON the
			// queries read.
			string root = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(root, "ranking.example"));
			File.WriteAllText(Path.Combine(root, "ranking.example", "scores"), "[{\"FacebookId\":\"fb1\",\"Score\":7},{\"FacebookId\":\"fb3\",\"Score\":2}]");
			await using (StandInServer server = await StandInServer.StartAsync(root, 0))
			using (MapHosts(server.HostMap))
			{
				BootInNewFolder();
				GameRanking ranking = new GameRanking(App.Facebook, "http://ranking.example");
				bool? sent = null, found = null, missing = null, offline = null;
				GameRanking.RankUser user = null, nobody = new GameRanking.RankUser();
				IEnumerable<GameRanking.RankUser> friends = null;
				ranking.SendFacebookUserScore("fb1", 7, r => sent = r);
				// fb1 is in the file with score 7; fb2 is not.
				ranking.QueryFacebookUser("fb1", (u, r) => { user = u; found = r; });
				ranking.QueryFacebookUser("fb2", (u, r) => { nobody = u; missing = r; });
				ranking.QueryFacebookUserList(new[] { "fb1", "fb3" }, (list, r) => friends = list);
				// A ranking whose base address is the literal REPLACEME reports false for the same
				// send.
				new GameRanking(App.Facebook, "REPLACEME").SendFacebookUserScore("fb1", 7, r => offline = r);
				Assert.True(RunFramesUntil(() => sent.HasValue && found.HasValue && missing.HasValue && friends != null && offline.HasValue));
				Assert.True(sent);
				Assert.Contains("ranking.example/scores", StandInServer.Posts);
				Assert.Equal(7, user.Score);
				// An unknown id still reports success, but with a null user.
				Assert.True(missing);
				Assert.Null(nobody);
				// The list answer keeps the order of the ids in the file.
				Assert.Equal(new[] { "fb1", "fb3" }, friends.Select(f => f.FacebookId));
				Assert.False(offline);

				bool answered = false;
				// Reset right after the query drops the pending request, so its callback never
				// runs.
				ranking.QueryFacebookUser("fb1", (u, r) => answered = true);
				ranking.Reset();
				// Allowed to give up without its result being asserted, since the callback is
				// expected not to fire.
				RunFramesUntil(() => answered, 1);
				Assert.False(answered);
				Boot.Quit();
			}
		}

		[Fact]
		public async Task NotificationsAreScheduledOnPauseClearedOnResumeAndTheDeviceTokenIsPosted()
		{
			await using (StandInServer server = await StandInServer.StartAsync(StandInServer.DefaultRoot, 0))
			using (MapHosts(server.HostMap))
			{
				BootInNewFolder();
				// Stores the current time under the first-display key before the pause that
				// schedules notifications.
				PlayerPrefs.SetString(Notifications.FirstDisplayDateTimeSaveKey, DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());

				// Pausing schedules six kind-2 notifications more than 23 hours ahead and exactly
				// one of kind 3.
				EngineHost.ApplicationPause(true);
				Assert.Equal(6, GameNotificationServices.Scheduled.Count(n => n.kindId == 2 && n.fireUTCDate > DateTime.UtcNow.AddHours(23)));
				// TrimEnd drops trailing 1 and 2 characters, so bodies such as
				// ComeBackNotificationMessage1 or ComeBackNotificationMessage2 both match.
				Assert.Equal("ComeBackNotificationMessage", GameNotificationServices.Scheduled[0].alertBody.TrimEnd('1', '2'));
				Assert.Single(GameNotificationServices.Scheduled, n => n.kindId == 3);
				// Resuming clears every scheduled notification.
				EngineHost.ApplicationPause(false);
				Assert.Empty(GameNotificationServices.Scheduled);

				AutoLoadSingleton<App>.Instance.GetComponent<Notifications>().OnRegistrationSucceeded("device-token");
				// The token is posted to a path ending in the device's unique identifier.
				string push = "push.example/apps/flightpilot/notifiers/gcm/device/" + SystemInfo.deviceUniqueIdentifier;
				Assert.True(RunFramesUntil(() => StandInServer.Posts.Contains(push)));
				Boot.Quit();
				// Quitting schedules the six kind-2 notifications again.
				Assert.Equal(6, GameNotificationServices.Scheduled.Count(n => n.kindId == 2));
			}
		}

		[Fact]
		public async Task TheRatingPromptNeedsTheLevelStarsAndNetworkIsAskedOnceAndOpensTheStore()
		{
			await using (StandInServer server = await StandInServer.StartAsync(StandInServer.DefaultRoot, 0))
			using (MapHosts(server.HostMap))
			{
				BootInNewFolder();
				// Waits until remote config reports a connection, since the prompt also checks the
				// network.
				Assert.True(RunFramesUntil(() => App.RemoteConfig.HasInternetConnection));
				GameObject screens = new GameObject("Screens");
				// The whole screen hierarchy stays inactive until every popup label and button is
				// wired.
				screens.SetActive(false);
				screens.AddComponent<ScreenController>();
				InfoPopupScreen popup = Child<InfoPopupScreen>(screens, "InfoPopup");
				popup.gameObject.SetActive(false);
				foreach (string label in new[] { "_title", "_description", "_middleButtonLabel", "_leftButtonLabel", "_rightButtonLabel" })
				{
					Set(popup, label, Child<UILabel>(popup.gameObject, label));
				}
				foreach (string button in new[] { "_buttonMiddle", "_buttonLeft", "_buttonRight" })
				{
					Set(popup, button, new GameObject(button));
				}
				screens.SetActive(true);

				// (2, 10) and (3, 5) are refused; (3, 6) is refused while the network is
				// unreachable and accepted once it is reachable again.
				Assert.False(AppRater.AskForRating(2, 10));
				Assert.False(AppRater.AskForRating(3, 5));
				Application.internetReachability = NetworkReachability.NotReachable;
				Assert.False(AppRater.AskForRating(3, 6));
				Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
				Assert.False(popup.IsActive());

				Assert.True(AppRater.AskForRating(3, 6));
				Assert.True(popup.IsActive());
				Assert.Equal("Enjoying the game?", ((UILabel)Get(popup, "_title")).text);
				// The popup's button opens the game's store page, after which AskedForRating stays
				// set and the same request is refused.
				Assert.Contains("Application.OpenURL: market://details?id=com.zalnoro.flightpilot", Log(popup.ButtonPressed));
				Assert.True(AppRater.AskedForRating);
				Assert.False(AppRater.AskForRating(3, 6));
				Boot.Quit();
			}
		}

		[Fact]
		public void AnalyticsReachesEveryLoggerAndABGroupsAreKept()
		{
			string folder = BootInNewFolder();
			EngineHost.RunFrames(2);
			Analytics analytics = Singleton<Analytics>.Instance;
			// Boot registers the platform analytics logger in the private _loggers list.
			Assert.Contains((IEnumerable<IAnalyticsLogger>)Get(analytics, "_loggers"), logger => logger is TopazAndroidAnalyticsLogger);
			Recorder recorder = new Recorder();
			Analytics.AddLogger(recorder);
			LevelData level = App.User.Regions.First().Levels.First();
			Analytics.WinLevel(level, 3, 1);
			Analytics.ExitFreeFlight();
			EngineHost.ApplicationPause(true);
			EngineHost.ApplicationPause(false);
			Analytics.StartSession("key", false);
			// StartSession during a running session records End before Start, and the app pause
			// and resume reach the logger as Pause and Resume.
			Assert.Equal(new[] { "WinLevel Level=" + level.name + " Stars=3 Retries=1", "ExitFreeFlight", "Pause", "Resume", "End", "Start" }, recorder.Calls);

			int iapGroup = App.ABTestManager.GetGroup(ABTestManager.TestGroup.iapPlanesGoFirst);
			int rouletteGroup = App.ABTestManager.GetGroup(ABTestManager.TestGroup.rouletteDiscount);
			// Groups are numbers from 0 to 3 and repeat for the same test on later calls.
			Assert.InRange(iapGroup, 0, 3);
			Assert.Equal(iapGroup, App.ABTestManager.GetGroup(ABTestManager.TestGroup.iapPlanesGoFirst));
			Boot.Quit();
			EngineHost.Reset();
			Boot.Start(folder);
			// After a reboot on the same folder, both groups are loaded back rather than drawn
			// again.
			Assert.Equal(2, ((System.Collections.IDictionary)Get(App.ABTestManager, "_groups")).Count);
			Assert.Equal(iapGroup, App.ABTestManager.GetGroup(ABTestManager.TestGroup.iapPlanesGoFirst));
			Assert.Equal(rouletteGroup, App.ABTestManager.GetGroup(ABTestManager.TestGroup.rouletteDiscount));
			Boot.Quit();
		}

		[Fact]
		public void QualityPicksTheLevelOfTheGpuAndTheEnablersFollowItsChanges()
		{
			// Reset comes first so the GPU name set next is what the boot sees.
			EngineHost.Reset();
			SystemInfo.graphicsDeviceName = "Mali-400 MP";
			try
			{
				BootInNewFolder();
			}
			finally
			{
				// The name is set back before any assertion, so a failing boot doesn't leave this
				// GPU name for later tests.
				SystemInfo.graphicsDeviceName = "Stand-in GPU";
			}
			// With this GPU the boot picks quality level 1, a shader LOD of 300 and 30 frames per
			// second.
			Assert.Equal(1, QualitySettings.GetQualityLevel());
			Assert.Equal(300, Shader.globalMaximumLOD);
			Assert.Equal(30, Application.targetFrameRate);
			GameObject shadow = new GameObject("Shadow");
			shadow.AddComponent<QualityShadowEnabler>();
			GameObject scenery = new GameObject("Scenery");
			scenery.AddComponent<QualityLevelFogEnabler>();
			Terrain terrain = scenery.AddComponent<Terrain>();
			scenery.AddComponent<QualityTerrainChange>();
			AudioSource ambient = scenery.AddComponent<AudioSource>();
			scenery.AddComponent<QualityAudioAmbientEnabler>();
			AudioReverbZone reverb = scenery.AddComponent<AudioReverbZone>();
			scenery.AddComponent<QualityAudioDspEnabler>();
			// At level 1 shadows and fog are off, terrain pixel error is 30, ambient audio is on
			// and the reverb zone is off.
			Assert.False(shadow.activeSelf);
			Assert.False(RenderSettings.fog);
			Assert.Equal(30f, terrain.heightmapPixelError);
			Assert.True(ambient.enabled);
			Assert.False(reverb.enabled);

			int changes = 0;
			App.Quality.LevelChanged += () => changes++;
			// One frame after switching to level 3, LevelChanged has fired once and every enabler
			// follows the new level.
			QualitySettings.SetQualityLevel(3);
			EngineHost.Frame();
			Assert.Equal(1, changes);
			Assert.True(shadow.activeSelf);
			Assert.True(RenderSettings.fog);
			Assert.Equal(5f, terrain.heightmapPixelError);
			Assert.Equal(1000f, terrain.basemapDistance);
			Assert.True(reverb.enabled);
			Assert.True(App.Quality.TerrainDetail);
			Boot.Quit();
		}

		[Fact]
		public void SigningInToTheGameServiceFailsAndTheOptionsOfferToLogIn()
		{
			BootInNewFolder();
			GameObject screen = new GameObject("Options");
			screen.SetActive(false);
			OptionsScreen options = screen.AddComponent<OptionsScreen>();
			UIButton button = Child<UIButton>(screen, "GooglePlay");
			UILabel label = Child<UILabel>(screen, "GooglePlayLabel");
			GameObject logged = new GameObject("GooglePlayLogged");
			Set(options, "_googlePlayButton", button.gameObject);
			Set(options, "_googlePlayLabel", label);
			Set(options, "_googlePlayLogged", logged);

			// Sign-in fails, so the options offer LOG IN with the button enabled and the logged-in
			// marker hidden.
			options.SocialButtonPress();
			Assert.Equal("LOG IN", label.text);
			Assert.True(button.isEnabled);
			Assert.False(logged.activeSelf);
			bool? connected = null;
			// SocialConnect answers false synchronously, before any frame runs.
			App.SocialConnect(r => connected = r);
			Assert.False(connected);
			Boot.Quit();
		}

		[Fact]
		public void TheHudShowsABannerWhileEnabled()
		{
			BootInNewFolder();
			GameObject hud = new GameObject("Hud");
			hud.SetActive(false);
			HudScreen screen = hud.AddComponent<HudScreen>();
			// The rudder bar is set while the HUD is inactive, so enabling it finds the field
			// filled.
			Set(screen, "_rudderBar", Child<UIProgressBar>(hud, "Rudder"));
			// Enabling the HUD requests the banner and disabling it hides the banner.
			Assert.Contains("AMenu.showBanner(REDBAR, REDBAR)", Log(() => hud.SetActive(true)));
			Assert.Contains("AMenu.hideBanner()", Log(() => hud.SetActive(false)));
			Boot.Quit();
		}
	}
}
