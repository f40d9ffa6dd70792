/*
 * Covers the lottery, the roulette discount store, the mission list's ads and daily ticket, the
 * server-checked clock, and the free-coin, cross-reward, video and survey widgets. Each test boots
 * the App in a new folder through ServerTestSupport. After the "Map" scene loads, HomeScene and
 * the builders add the screens by hand, most of them as children of one ScreenController. Build
 * makes each object inactive and fills its fields, so the components only start once the test
 * turns them on. xUnit makes a new instance for each test and disposes it afterwards, so Dispose
 * quits the App after every test.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Player;
using Servers;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static Game.Tests.LevelScene;

namespace Game.Tests
{
	public class LotteryRewardsTests : IDisposable
	{
		public void Dispose()
		{
			Boot.Quit();
		}

		// Builds an inactive object holding T, its empty serialized object fields filled with child objects (as a scene would hold them).
		static T Build<T>(Component parent = null, string name = null) where T : Component
		{
			GameObject go = new GameObject(name ?? typeof(T).Name);
			// The object is deactivated before the component is added, so Unity holds back the
			// component's Awake and OnEnable until the test activates it, after its fields are
			// filled and set.
			go.SetActive(false);
			if (parent != null)
			{
				go.transform.parent = parent.transform;
			}
			T component = go.AddComponent<T>();
			Fill(component, 2);
			return component;
		}

		static GameObject Child(Component parent, string name)
		{
			GameObject child = new GameObject(name);
			child.transform.parent = parent.transform;
			return child;
		}

		static GameObject Button(GameObject go, EventDelegate.Callback onClick)
		{
			// Reuses the UIButton already on the object, so a button that is already wired gets
			// the extra callback added rather than a second component.
			UIButton button = go.GetComponent<UIButton>() ?? go.AddComponent<UIButton>();
			button.onClick.Add(new EventDelegate(onClick));
			return go;
		}

		// Boots the game and, once the map scene is loaded, builds the screens and top bar it holds.
		static ScreenController HomeScene(bool validatedClock = false)
		{
			// BootInNewFolder returns the folder, so Restart can boot again on the same saved
			// data.
			string folder = ServerTestSupport.BootInNewFolder();
			if (validatedClock)
			{
				// With validatedClock set, the App is restarted with a zero server offset saved.
				// The daily ticket test needs the clock to count as validated from the start.
				Restart(folder, "AppDateTimeServerOffset", TimeSpan.Zero.ToString());
			}
			Assert.True(ServerTestSupport.RunFramesUntil(() => Application.loadedLevelName == "Map"));
			new GameObject("BgBtnAdd");
			Build<TopBarController>().gameObject.SetActive(true);
			// The ScreenController and its InfoPopupScreen child stay inactive until a builder or
			// the test turns the controller on.
			ScreenController screens = Build<ScreenController>();
			Build<InfoPopupScreen>(screens);
			return screens;
		}

		static GameObject Cell(string name)
		{
			GameObject cell = Build<LotteryCell>(null, name).gameObject;
			// Every lottery cell, template or result, is given a 200 by 100 UIWidget.
			cell.AddComponent<UIWidget>().SetDimensions(200, 100);
			return cell;
		}

		static LotteryScreen Lottery(ScreenController screens)
		{
			LotteryScreen lottery = Build<LotteryScreen>(screens);
			lottery.gameObject.AddComponent<AudioSource>();
			Set(lottery, "_baseCell", Cell("BaseCell"));
			Set(lottery, "_baseResultCell", Cell("ResultCell"));
			Set(lottery, "_lotteryStoreItem", App.Store.GetItems<LotteryTicketsStoreItem>().First());
			// The spin speed, the two cell templates and the first LotteryTicketsStoreItem are set
			// before the screen is activated. The spin and buy buttons are wired before it is
			// activated too.
			Set(lottery, "_spinSpeed", 0.5f);
			Get<GameObject>(lottery, "_rewardLabel").AddComponent<UILabel>();
			Button(Get<GameObject>(lottery, "_spinButton"), lottery.Spin);
			Button(Get<GameObject>(lottery, "_getMoreSpinsButton"), lottery.PurchaseSpins);
			screens.gameObject.SetActive(true);
			return lottery;
		}

		// Spin, then stop; gives the reward label's text.
		static string SpinAndStop(LotteryScreen lottery)
		{
			GameObject spin = Get<GameObject>(lottery, "_spinButton");
			Assert.True(UICamera.Click(spin));
			EngineHost.RunFrames(5);
			Assert.True(UICamera.Click(spin));
			// The first click starts the spin and the second, five frames later, stops it. 2.1
			// seconds lets the roulette settle before the label is read. The
			// "LotteryRewardLabel\n" prefix is removed, which leaves only the prize text, for
			// example "500 PackagesScreenCoins".
			EngineHost.RunSeconds(2.1f);
			return Get<GameObject>(lottery, "_rewardLabel").GetComponent<UILabel>().text.Replace("LotteryRewardLabel\n", "");
		}

		[Fact]
		public void LotterySpinsAreBoughtWithCoinsAndASpinGrantsTheScriptedPrize()
		{
			ScreenController screens = HomeScene();
			// The mission list is built before the lottery and turned on, and the lottery is then
			// opened from the top bar's lottery button.
			GameObject select = MissionSelect(screens).gameObject;
			LotteryScreen lottery = Lottery(screens);
			select.SetActive(true);
			EngineHost.Frame();
			TopBarController topBar = Object.FindObjectOfType<TopBarController>();
			App.User.SoftCurrency = 800;
			Assert.True(UICamera.Click(Button(Get<GameObject>(topBar, "_lotteryButton"), topBar.LotteryButtonPressed)));
			Assert.True(lottery.IsActive());
			// The profile has no tickets yet, so the spin button is hidden.
			Assert.False(Get<GameObject>(lottery, "_spinButton").activeSelf);

			Assert.True(UICamera.Click(Get<GameObject>(lottery, "_getMoreSpinsButton")));
			InfoPopupScreen popup = screens.GetScreen<InfoPopupScreen>();
			Assert.True(popup.IsActive());
			// Confirming the purchase popup buys the tickets: 800 coins become 300, with 5
			// tickets.
			popup.ButtonPressed();
			Assert.Equal(5, App.User.LotteryTickets);
			Assert.Equal(300, App.User.SoftCurrency);

			// The first prize is scripted as 500 coins, so 300 + 500 = 800. One ticket is used,
			// leaving 4, and the prize counter moves to 1.
			Assert.Equal("500 PackagesScreenCoins", SpinAndStop(lottery));
			Assert.Equal(4, App.User.LotteryTickets);
			Assert.Equal(800, App.User.SoftCurrency);
			Assert.Equal(1, App.User.CurrentLotteryPrize);
		}

		[Fact]
		public void LotteryPrizesFollowTheScriptedOrderThenComeFromTheRewardsAndEachKindIsGranted()
		{
			ScreenController screens = HomeScene();
			LotteryScreen lottery = Lottery(screens);
			App.User.LotteryTickets = 3;
			lottery.Show();
			string[] prizes = { SpinAndStop(lottery), SpinAndStop(lottery), SpinAndStop(lottery) };
			// The first two prizes come in a fixed order, coins then the smoke powerup. The third
			// comes from the rewards list, so it is only checked against the possible names.
			Assert.Equal(new[] { "500 PackagesScreenCoins", "SmokePowerupName" }, prizes.Take(2));
			Assert.True(App.User.HasUnlockedPowerup(User.Profile.PowerupType.SMOKE));
			Assert.Contains(prizes[2], new[] { "500 PackagesScreenCoins", "SmokePowerupName", "Airplane4" });
			Assert.Equal(3, App.User.CurrentLotteryPrize);
			// With no tickets left, the spin button is hidden and clicking it fails.
			Assert.False(Get<GameObject>(lottery, "_spinButton").activeSelf);
			Assert.False(UICamera.Click(Get<GameObject>(lottery, "_spinButton")));

			// Rewards listed more than once: the roulette has one cell each and stops on its middle one.
			App.User.LotteryRewardsData.AddRange(Enumerable.Repeat(App.User.LotteryRewardsData[0], 4));
			App.User.LotteryTickets = 1;
			// Hiding and showing the lottery again makes it use the rewards list that now holds
			// the extra copies.
			lottery.Hide();
			lottery.Show();
			Assert.Contains(SpinAndStop(lottery), new[] { "500 PackagesScreenCoins", "SmokePowerupName", "Airplane4" });
			Assert.Equal(4, App.User.CurrentLotteryPrize);

			// Each reward kind is also awarded directly: the airplane reward adds Airplane4 to the
			// inventory, and the water powerup reward unlocks the water powerup.
			Resources.Load<LotteryRewardData>("LotteryAirplane").Award();
			Assert.True(App.User.Inventory.Contains(Resources.Load<AirplaneData>("Airplane4")));
			ScriptableObject.CreateInstance<WaterPowerupLotteryRewardData>().Award();
			Assert.True(App.User.HasUnlockedPowerup(User.Profile.PowerupType.WATER));
		}

		static void Restart(string folder, string prefsKey, string prefsValue)
		{
			// The pref is written after EngineHost.Reset and before Boot.Start, so the new boot
			// reads it on the same folder.
			Boot.Quit();
			EngineHost.Reset();
			PlayerPrefs.SetString(prefsKey, prefsValue);
			Boot.Start(folder);
		}

		static bool Near(DateTime time, DateTime expected)
		{
			// Allows up to 30 seconds either way, to cover the time spent running frames.
			return Math.Abs((time - expected).TotalSeconds) < 30;
		}

		[Fact]
		public async Task TheClockIsValidatedByTheServersDateKeptOverRestartsAndDroppedWhenTheBootTimeChanges()
		{
			string folder;
			await using (StandInServer server = await StandInServer.StartAsync(StandInServer.DefaultRoot, 0))
			using (ServerTestSupport.MapHosts(server.HostMap))
			{
				folder = ServerTestSupport.BootInNewFolder();
				Assert.False(AppDateTime.Validated);
				// The clock only becomes validated once the server's date has been received.
				Assert.True(ServerTestSupport.RunFramesUntil(() => AppDateTime.Validated));
				Assert.True(Near(AppDateTime.UtcNow, DateTime.UtcNow));
			}

			// A one-hour offset saved in the prefs is applied right away on the next boot, with no
			// server running.
			Restart(folder, "AppDateTimeServerOffset", TimeSpan.FromHours(1).ToString());
			Assert.True(AppDateTime.Validated);
			Assert.True(Near(AppDateTime.UtcNow, DateTime.UtcNow.AddHours(1)));

			// Setting the stored boot time to now and running a frame drops the validation, and
			// the clock goes back to the device time.
			Set(Object.FindObjectOfType<AppDateTime>(), "_lastBootTime", DateTime.UtcNow);
			EngineHost.Frame();
			Assert.False(AppDateTime.Validated);
			Assert.True(Near(AppDateTime.UtcNow, DateTime.UtcNow));

			// A changed boot time saved in the prefs also leaves the clock unvalidated after a
			// restart.
			Restart(folder, "AppDateTimeBoot", DateTime.UtcNow.ToString());
			Assert.False(AppDateTime.Validated);
		}

		static MissionSelectController MissionSelect(ScreenController screens)
		{
			// The three tip objects are named after the mission ids the list looks up; each gets
			// its name as _nameId and is turned on.
			new GameObject("TipSystemManager").AddComponent<TipSystemManager>();
			foreach (string name in new[] { "StartMission", "FirstSpecialMission", "LandMission" })
			{
				ObjectEnablerTip tip = Build<ObjectEnablerTip>(null, name);
				Set(tip, "_nameId", name);
				tip.gameObject.SetActive(true);
			}
			MissionSelectController select = Build<MissionSelectController>(screens);
			GameObject regionItem = Build<MissionButtonsListItem>(null, "RegionItem").gameObject;
			regionItem.AddComponent<BoxCollider2D>();
			Set(select, "_listItem", regionItem);
			// _ComingSoonlistItem is cleared to null, and the list item template gets a
			// BoxCollider2D.
			Set(select, "_ComingSoonlistItem", null);
			UIScrollView list = Get<UIScrollView>(select, "_listAnchor");
			list.gameObject.AddComponent<UICenterOnChild>();
			// The scroll view gets a UICenterOnChild and a horizontal scroll bar.
			list.horizontalScrollBar = list.gameObject.AddComponent<UIProgressBar>();
			return select;
		}

		[Fact]
		public void AfterTheMissionListTheFirstVisitSetsShowAdsAndLaterVisitsShowAnInterstitial()
		{
			ScreenController screens = HomeScene();
			DiscountStoreScreen store = Build<DiscountStoreScreen>(screens);
			string[] offers = { "Airplane2Roulette40", "Airplane2Roulette50", "Airplane3Roulette40", "Airplane3Roulette50", "Airplane4Roulette40", "Airplane4Roulette50" };
			// The store holds the six offers listed twice, twelve items in all.
			Set(store, "_planes", offers.Concat(offers).Select(name => Resources.Load<AirplaneStoreItem>(name + "StoreItem")).ToArray());
			GameObject select = MissionSelect(screens).gameObject;
			Lottery(screens);
			select.SetActive(true);
			Assert.False(App.ShowAds);

			// Ads are switched on 1.5 seconds after the first visit to the mission list.
			EngineHost.RunSeconds(1.5f);
			Assert.True(App.ShowAds);
			UnityEngine.Object.Destroy(select);
			// A later visit, through a new mission list, asks for an interstitial. None is
			// available, which the log shows.
			Assert.Contains("no interstitial available (MissionSelect)", ServerTestSupport.Log(() =>
			{
				MissionSelect(screens).gameObject.SetActive(true);
				EngineHost.RunSeconds(1.5f);
			}));
		}

		[Fact]
		public void TheMissionListGivesOneFreeLotteryTicketADayWhileTheClockIsValidated()
		{
			ScreenController screens = HomeScene(true);
			GameObject select = MissionSelect(screens).gameObject;
			screens.gameObject.SetActive(true);
			select.SetActive(true);
			// The first visit with a validated clock grants one ticket and sets the next reward
			// date about a day ahead. Turning the list off and on again the same day grants
			// nothing more.
			Assert.Equal(1, App.User.LotteryTickets);
			Assert.True(Near(App.User.LotteryRewardDate, DateTime.UtcNow.AddDays(1)));

			select.SetActive(false);
			select.SetActive(true);
			Assert.Equal(1, App.User.LotteryTickets);

			// The reward date is moved into the past, but the stored boot time is changed too,
			// which drops the clock's validation, so no ticket is given.
			App.User.LotteryRewardDate = DateTime.UtcNow.AddDays(-1);
			Set(Object.FindObjectOfType<AppDateTime>(), "_lastBootTime", DateTime.UtcNow);
			EngineHost.Frame();
			select.SetActive(false);
			select.SetActive(true);
			Assert.Equal(1, App.User.LotteryTickets);
		}

		[Fact]
		public void TheRouletteStopsOnADiscountAndTheDiscountedAirplaneIsBought()
		{
			ScreenController screens = HomeScene();
			MissionSelect(screens);
			RouletteScreen roulette = Build<RouletteScreen>(screens);
			Set(roulette, "_roulettet", Enumerable.Range(0, 4).Select(i => Build<UITexture>(roulette)).ToArray());
			DiscountStoreScreen store = Build<DiscountStoreScreen>(screens);
			Set(roulette, "_rouletteDiscountStore", store);
			DiscountCard[] cards = Enumerable.Range(0, 3).Select(i => Build<DiscountCard>(store)).ToArray();
			Set(store, "Items", cards);
			string[] offers = { "Airplane2Roulette40", "Airplane2Roulette50", "Airplane3Roulette40", "Airplane3Roulette50", "Airplane4Roulette40", "Airplane4Roulette50" };
			Set(store, "_planes", offers.Concat(offers).Select(name => Resources.Load<AirplaneStoreItem>(name + "StoreItem")).ToArray());
			// The roulette gets four textures and the store gets three cards, twelve plane items
			// and six textures.
			Set(store, "_planeTextures", Enumerable.Range(0, 6).Select(i => (Texture)new Texture2D(64, 64)).ToArray());
			screens.gameObject.SetActive(true);
			App.User.SoftCurrency = 4000;

			screens.ShowScreen<RouletteScreen>();
			GameObject stop = Button(Get<UIButton>(roulette, "_button").gameObject, roulette.StopButton);
			// The first click starts the roulette and the click 1.3 seconds later stops it. The
			// store then opens and the roulette closes.
			Assert.True(UICamera.Click(stop));
			EngineHost.RunSeconds(1.3f);
			Assert.True(UICamera.Click(stop));
			Assert.True(ServerTestSupport.RunFramesUntil(() => store.gameObject.activeSelf));
			Assert.False(roulette.gameObject.activeSelf);

			string discount = Get<UILabel>(cards[0], "_discountLabel").text;
			Assert.Contains(discount, new[] { "40%", "50%" });
			// The discount is either 40% or 50%, and the three cards list Airplane2, Airplane3 and
			// Airplane4 in that order.
			Assert.Equal(new[] { "Airplane2", "Airplane3", "Airplane4" }, cards.Select(card => Get<UILabel>(card, "_aiplaneName").text));
			// Buying the second card leaves Airplane3 unowned. Buying the first card selects
			// Airplane2.
			cards[1].Buy();
			Assert.False(App.User.Inventory.Contains(Resources.Load<AirplaneData>("Airplane3")));
			cards[0].Buy();
			Assert.Equal("Airplane2", App.User.SelectedAirplane.name);
			// From 4000 coins, a balance of 1000 means 3000 was paid at 40%, and 1500 means 2500
			// was paid at 50%. The mission list is shown again after the purchase.
			Assert.Equal(discount == "40%" ? 1000 : 1500, App.User.SoftCurrency);
			Assert.True(screens.GetScreen<MissionSelectController>().gameObject.activeSelf);
		}

		[Fact]
		public void FreeCoinsForAVideoShowNotAvailableAndGrantNothing()
		{
			ScreenController screens = HomeScene();
			FreeCoinsPopUp popup = Build<FreeCoinsPopUp>(screens);
			GameObject watch = Button(Get<UIButton>(popup, "_videoAdBtn").gameObject, popup.PlayVideoAd);
			screens.gameObject.SetActive(true);
			int coins = App.User.SoftCurrency;

			popup.Show();
			// No reward video is available: the label says so and the darken sprite is at half
			// alpha. A click on the button fails, and calling PlayVideoAd directly grants no coins
			// and opens no popup.
			Assert.Equal("RewardNotAvailable", Get<UILabel>(popup, "_videoAdLabel").text);
			Assert.Equal(0.5f, Get<UISprite>(popup, "_videoAdDarken").alpha);
			Assert.False(UICamera.Click(watch));
			popup.PlayVideoAd();
			EngineHost.RunFrames(5);
			Assert.Equal(coins, App.User.SoftCurrency);
			Assert.False(screens.GetScreen<InfoPopupScreen>().IsActive());
		}

		[Fact]
		public void ThePartnerAppCrossRewardIsAdvertisedButNeverPendingAndWaitsForTheNextDay()
		{
			ScreenController screens = HomeScene();
			CrossRewards crossRewards = Build<CrossRewards>();
			Set(crossRewards, "advertised", Resources.Load<CrossRewardAppData>("WarMachines"));
			crossRewards.gameObject.SetActive(true);
			FreeCoinsPopUp popup = Build<FreeCoinsPopUp>(screens);
			WidgetFreeCoins widget = Build<WidgetFreeCoins>();
			Child(widget, "SpriteIcon");
			widget.gameObject.SetActive(true);
			screens.gameObject.SetActive(true);
			int coins = App.User.SoftCurrency;

			popup.Show();
			Assert.True(Get<UIButton>(popup, "_crossRewardBtn").isEnabled);
			// After the partner app is opened, unpausing the app adds no coins and opens no popup.
			popup.PlayWarMachines();
			EngineHost.RunSeconds(2f);
			EngineHost.ApplicationPause(false);
			EngineHost.RunSeconds(2f);
			Assert.False(screens.GetScreen<InfoPopupScreen>().IsActive());
			Assert.Equal(coins, App.User.SoftCurrency);

			// With the next cross-reward date five hours ahead, the button is disabled and the
			// label shows the later text.
			CrossRewards.NextDateCrossRewardIsAvailable = AppDateTime.UtcNow.AddHours(5);
			popup.Show();
			Assert.False(Get<UIButton>(popup, "_crossRewardBtn").isEnabled);
			Assert.Equal("RewardAvailableLaterPlural", Get<UILabel>(popup, "_crossRewardLabel").text);
		}

		[Fact]
		public void TheMissionVideoBonusIsNotAvailableAndPlayingItGrantsNoBonus()
		{
			ScreenController screens = HomeScene();
			VideoPlayer video = Build<VideoPlayer>(screens);
			GameObject play = Button(Get<GameObject>(video, "_playButton"), video.Play);
			play.AddComponent<UISprite>();
			Set(video, "_whiteBoxTween", Child(video, "WhiteBox").AddComponent<TweenAlpha>());
			screens.gameObject.SetActive(true);
			video.gameObject.SetActive(true);
			// With no video available the bonus shows "+0%" and canShow is false.
			Assert.Equal("+0%", Get<UILabel>(video, "_percentageLabel").text);
			Assert.False(video.canShow());

			// Clicking play grants no video reward, hides both the check mark and the play sprite,
			// and records no survey impression.
			Assert.True(UICamera.Click(play));
			Assert.False(App.User.VideoRewardAvailable);
			Assert.Equal(0f, Get<UISprite>(video, "_checkMark").alpha);
			Assert.Equal(0f, play.GetComponent<UISprite>().alpha);
			UISprite survey = Get<UISprite>(video, "_spriteIconSurvey");
			new ManagerIconVideoOrSurvey(survey, Get<UISprite>(video, "_spriteIconVideoAd")).UpdateIconAndCheckForSurvey();
			Assert.True(survey.gameObject.activeSelf);
			Assert.Equal(0, PlayerPrefs.GetInt("keyBRIBEVELPickFuImpressions"));
		}

		[Fact]
		public void TheSurveyWidgetTakesAChoiceAndATypedAnswerMirroredWithItsCapAndCursor()
		{
			ScreenController screens = HomeScene();
			UIRoot root = Build<UIRoot>(screens);
			WidgetBRIBEVELPickFu widget = Build<WidgetBRIBEVELPickFu>(root);
			widget.gameObject.AddComponent<UIWidget>();
			WidgetBRIBEVELPickFuKeyboard keyboard = widget.gameObject.AddComponent<WidgetBRIBEVELPickFuKeyboard>();
			UILabel answer = Get<UILabel>(widget, "labelAnswer");
			Set(keyboard, "labelText", answer);
			// The keyboard is capped at 10 characters, and it mirrors its text into the survey's
			// answer label.
			Set(keyboard, "maximumLength", 10);
			Get<UILabel>(widget, "labelTitleChoose").gameObject.AddComponent<TweenAlpha>();
			// Both textures are moved under their side widgets.
			Get<UITexture>(widget, "textureLeft").transform.parent = Get<UIWidget>(widget, "widgetSideLeft").transform;
			Get<UITexture>(widget, "textureRight").transform.parent = Get<UIWidget>(widget, "widgetSideRight").transform;
			screens.gameObject.SetActive(true);
			root.gameObject.SetActive(true);
			widget.gameObject.SetActive(true);
			bool? rewarded = null;

			widget.Show(new Ads.BRIBEVELPickFu.BRIBEVELPickFuConfigSurvey { id = 7, question = "Which?", local_a = "A", local_b = "B", ab_chance = 0.5f }, done => rewarded = done);
			widget.GoChooseImage();
			widget.ChooseLeft();
			widget.HandleTapToWriteAnswer();
			EngineHost.Frame();
			TouchScreenKeyboard typed = TouchScreenKeyboard.LastOpened;
			typed.text = "nice";
			// While typing, the label shows the text with a trailing "_" cursor. The wait runs
			// frames until that form shows up.
			Assert.True(ServerTestSupport.RunFramesUntil(() => answer.text == "nice_"));
			typed.text = "nice colours";
			EngineHost.Frame();
			// "nice colours" is 12 characters, so it is cut to the first 10, "nice colou", in the
			// label and in the keyboard's own text.
			Assert.Equal("nice colou", answer.text);
			Assert.Equal("nice colou", typed.text);
			typed.text = "nice";
			Assert.True(ServerTestSupport.RunFramesUntil(() => answer.text == "nice_"));
			// Once the keyboard reports done, the cursor is dropped and only "nice" is left.
			typed.done = true;
			EngineHost.Frame();
			Assert.Equal("nice", answer.text);

			widget.Submit();
			EngineHost.RunFrames(2);
			widget.ClosePopupMessage();
			// Submitting and closing the message calls the callback with true and counts one
			// submission in the prefs.
			Assert.True(rewarded);
			Assert.Equal(1, PlayerPrefs.GetInt("keyBRIBEVELPickFuSubmissions"));
		}

		[Fact]
		public void APowerupPrizeIsAvailableUntilThePowerupIsUnlocked()
		{
			ServerTestSupport.BootInNewFolder();
			LotteryRewardData[] prizes = { ScriptableObject.CreateInstance<DropPowerupLotteryRewardData>(), ScriptableObject.CreateInstance<WaterPowerupLotteryRewardData>(), ScriptableObject.CreateInstance<FlaresPowerupLotteryRewardData>(), ScriptableObject.CreateInstance<SmokePowerupLotteryRewardData>() };
			// All four powerup prizes are available before they are awarded and none of them are
			// after, since each award unlocks its powerup.
			Assert.All(prizes, prize => Assert.True(prize.IsAvailable()));
			Array.ForEach(prizes, prize => prize.Award());
			Assert.All(prizes, prize => Assert.False(prize.IsAvailable()));
		}
}
}
