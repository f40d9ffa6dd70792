/*
 * Runs the game's progression flow end to end. Each test boots a fresh profile and builds the
 * RegionSelect UI in code. It then clicks through the mode, mission and briefing screens and
 * checks XP levels, tips, region unlocks and saved data. RegionSelectScene registers a builder
 * with EngineHost, and Scene.Wire uses reflection to fill the serialized fields that the
 * controllers read. Every test calls Boot, and Restart quits and boots again on the same data
 * folder to show that state was persisted. Field reads private fields by name so that assertions
 * can inspect UI labels and flags.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Framework;
using Player;
using UnityEngine;
using User;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	// The RegionSelect scene as the tests build it: top bar, tips, and the screens under a ScreenController.
	class RegionSelectScene
	{
		/// <summary>
		/// These fields are assigned by Build, so they stay null until the registered builder has
		/// run for the RegionSelect scene.
		/// </summary>
		public TopBarController TopBar;
		public ModeSelectController ModeSelect;
		public MissionSelectController MissionSelect;
		public MissionBriefingController Briefing;
		/// <summary>
		/// Tests pass the button objects to UICamera.Click. ListItem is the card template handed to
		/// MissionSelect as _listItem.
		/// </summary>
		public GameObject FreeflightButton, MissionsButton, NextButton, PreviousButton, AcceptButton, ListItem;
		public UIScrollView List;

		/// <summary>
		/// The children are queried on every read, so after the scene is entered again this returns
		/// the current cards rather than an earlier array.
		/// </summary>
		public MissionButtonsListItem[] Cards { get { return List.GetComponentsInChildren<MissionButtonsListItem>(); } }

		/// <summary>
		/// This is the child that UICenterOnChild has centred. Tests compare it with a card's
		/// gameObject after Next or Previous.
		/// </summary>
		public GameObject Centered { get { return List.GetComponent<UICenterOnChild>().centeredObject; } }

		/// <summary>
		/// Only the builder is registered here, so no objects exist yet. Call Register before Enter
		/// so that Build runs when RegionSelect loads.
		/// </summary>
		public static RegionSelectScene Register()
		{
			RegionSelectScene scene = new RegionSelectScene();
			EngineHost.AddSceneContent("RegionSelect", scene.Build);
			return scene;
		}

		/// <summary>
		/// The ModeSelect, MissionSelect and Briefing screens share one ScreenController parent.
		/// MissionSelect and Briefing are deactivated at the end so that ModeSelect is the only
		/// visible screen on arrival.
		/// </summary>
		void Build()
		{
			// All four tips are created with once set, so each one counts as done after it is
			// hidden a single time.
			Transform tips = new GameObject("Tips").AddComponent<TipSystemManager>().transform;
			foreach (string tip in new[] { "StartRegion", "StartMission", "FirstSpecialMission", "LandMission" })
			{
				Tip(tips, tip, true);
			}
			new GameObject("BgBtnAdd");
			TopBar = Scene.Wire(new GameObject("TopBar").AddComponent<TopBarController>());

			Transform screens = new GameObject("Screens").AddComponent<ScreenController>().transform;
			ModeSelect = Scene.Wire(Scene.Child<ModeSelectController>(screens, "ModeSelect"));
			// This is the level that the Freeflight test later expects as SelectedLevel once
			// Freeflight leads to AirplaneSelect.
			LevelScene.Set(ModeSelect, "_freeflightMission", DataLoader.Load("Freeflight"));
			FreeflightButton = Scene.Button(ModeSelect.transform, "Freeflight", ModeSelect.OnFreeflightSelected);
			MissionsButton = Scene.Button(ModeSelect.transform, "Missions", ModeSelect.OnMissionsSelected);

			MissionSelect = Scene.Child<MissionSelectController>(screens, "MissionSelect");
			List = Scene.Child<UIScrollView>(MissionSelect.transform, "List");
			// UICenterOnChild is what Next and Previous move between cards, and the Centered
			// property reads it.
			List.gameObject.AddComponent<UICenterOnChild>();
			List.horizontalScrollBar = Scene.Child<UIScrollBar>(MissionSelect.transform, "ScrollBar");
			LevelScene.Set(MissionSelect, "_listAnchor", List);
			LevelScene.Set(MissionSelect, "_listItem", ListItem = BuildListItem());
			NextButton = Scene.Button(MissionSelect.transform, "Next", MissionSelect.Next);
			PreviousButton = Scene.Button(MissionSelect.transform, "Previous", MissionSelect.Previous);
			MissionSelect.gameObject.SetActive(false);

			Briefing = Scene.Child<MissionBriefingController>(screens, "Briefing");
			// The child is named after the briefing's field and is created inactive before Wire
			// runs. Wire finds it with transform.Find and reuses it instead of adding a new active
			// object. _playButton is handled the same way.
			Scene.Child<VideoPlayer>(Briefing.transform, "_videoRewardsTab").gameObject.SetActive(false);
			AcceptButton = Scene.Button(Briefing.transform, "_playButton", Briefing.Accpet);
			// Wire runs last, after the named children exist, so only the fields still unset get
			// new objects.
			Scene.Wire(Briefing);
			Briefing.gameObject.SetActive(false);
		}

		/// <summary>
		/// Creates a wired ObjectEnablerTip child with its name id and once flag. Its tip object is
		/// a UISprite child named name + "Object", which starts hidden. The tips test shows the
		/// effect of the flag: with once true a plain Hide marks the tip done, and with once false
		/// it does not.
		/// </summary>
		public static void Tip(Transform parent, string name, bool once)
		{
			ObjectEnablerTip tip = Scene.Wire(Scene.Child<ObjectEnablerTip>(parent, name));
			LevelScene.Set(tip, "_nameId", name);
			LevelScene.Set(tip, "_once", once);
			LevelScene.Set(tip, "_tipObject", Scene.Child<UISprite>(parent, name + "Object").gameObject);
			tip.TipObject.SetActive(false);
		}

		/// <summary>
		/// Builds the card template as a RegionCard prefab with a 1000 by 600 collider and five
		/// wired MissionButton children named Mission0 to Mission4. Tests index these buttons 0 to
		/// 4.
		/// </summary>
		static GameObject BuildListItem()
		{
			GameObject item = EngineHost.CreatePrefab("RegionCard");
			item.AddComponent<BoxCollider2D>().size = new Vector2(1000f, 600f);
			MissionButtonsListItem list = item.AddComponent<MissionButtonsListItem>();
			MissionButton[] buttons = new MissionButton[5];
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i] = Scene.Wire(Scene.Child<MissionButton>(item.transform, "Mission" + i));
			}
			// The array is assigned before the list is wired. Wire only fills GameObject and
			// Component fields, so it would never fill this array.
			LevelScene.Set(list, "_buttons", buttons);
			Scene.Wire(list);
			return item;
		}
	}

	static class Scene
	{
		/// <summary>
		/// Creates a new object called name under parent, adds a T component and returns that
		/// component.
		/// </summary>
		public static T Child<T>(Transform parent, string name) where T : Component
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent;
			return go.AddComponent<T>();
		}

		// Gives each unset serialized object or widget field a child object of that name, as the scene's prefab holds.
		public static T Wire<T>(T behaviour) where T : MonoBehaviour
		{
			// Walks from the concrete type up to, but not including, MonoBehaviour. DeclaredOnly
			// makes each level report only its own fields, so private base fields are seen exactly
			// once.
			for (Type t = behaviour.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					object value = f.GetValue(behaviour);
					// Unity's overloaded == makes a destroyed or missing UnityEngine.Object
					// compare equal to null. The cast therefore treats such a field as unset even
					// though its reference is not null.
					bool unset = value == null || (value is Object && (Object)value == null);
					// A field is skipped if it is already set, if its type is abstract
					// (AddComponent cannot create it), if it points to a UIScreen (such fields are
					// not filled with new child screens), or if it lacks [SerializeField]. Public
					// fields without that attribute are skipped too.
					if (!unset || f.FieldType.IsAbstract || typeof(UIScreen).IsAssignableFrom(f.FieldType) || !f.IsDefined(typeof(SerializeField)))
					{
						continue;
					}
					// An existing direct child with the field's exact name is reused, which is how
					// Build's pre-made children end up in the fields.
					Transform child = behaviour.transform.Find(f.Name);
					GameObject go = child != null ? child.gameObject : new GameObject(f.Name);
					go.transform.parent = behaviour.transform;
					if (f.FieldType == typeof(GameObject))
					{
						f.SetValue(behaviour, go);
					}
					else if (typeof(Component).IsAssignableFrom(f.FieldType))
					{
						// A component already on the object is reused. Only if there is none is
						// one added.
						Component c = go.GetComponent(f.FieldType) ?? go.AddComponent(f.FieldType);
						f.SetValue(behaviour, c);
						// Recursion only enters components whose type is in App's assembly.
						// Components from other assemblies are assigned to the field, but their
						// own fields are left as they are.
						if (c is MonoBehaviour && f.FieldType.Assembly == typeof(App).Assembly)
						{
							Wire((MonoBehaviour)c);
						}
					}
				}
			}
			return behaviour;
		}

		/// <summary>
		/// Creates a UIButton child whose onClick runs the callback. The object is returned so
		/// tests can click it.
		/// </summary>
		public static GameObject Button(Transform parent, string name, EventDelegate.Callback onClick)
		{
			UIButton button = Child<UIButton>(parent, name);
			EventDelegate.Add(button.onClick, onClick);
			return button.gameObject;
		}
	}

	public class ProgressionTests
	{
		/// <summary>
		/// Waits until the Map scene is loaded and no scene change is in progress. If that has not
		/// happened within RunFramesUntil's default of 10 seconds, the test fails.
		/// </summary>
		static void Boot()
		{
			ServerTestSupport.BootInNewFolder();
			Arrive("Map");
		}

		/// <summary>
		/// The folder is read before quitting and reused at start, so the same saved data is loaded
		/// again. Tests use this to show that values survive a restart.
		/// </summary>
		static void Restart()
		{
			string folder = EngineHost.DataFolder;
			Player.Boot.Quit();
			EngineHost.Reset();
			Player.Boot.Start(folder);
		}

		static void Arrive(string scene)
		{
			// Both conditions are needed. The level name may already match while App is still
			// changing scene.
			Assert.True(ServerTestSupport.RunFramesUntil(() => Application.loadedLevelName == scene && !AutoLoadSingleton<App>.Instance.ChangingScene));
		}

		/// <summary>
		/// initialRegion goes to App.GotoModeSelect. After arrival, ten more frames run before the
		/// test reads the UI. The same scene is returned so that the call can wrap
		/// RegionSelectScene.Register().
		/// </summary>
		static RegionSelectScene Enter(RegionSelectScene scene, RegionData initialRegion = null)
		{
			App.GotoModeSelect(initialRegion);
			Arrive("RegionSelect");
			EngineHost.RunFrames(10);
			return scene;
		}

		/// <summary>
		/// Wins levels 0 to count - 1 with all three star flags set. For example, count 2 gives 6
		/// stars.
		/// </summary>
		static void WinAll(RegionData region, int count)
		{
			for (int i = 0; i < count; i++)
			{
				region[i].Win(true, true, true);
			}
		}

		[Fact]
		public void PlayFromHomeSendsANewPlayerIntoTheTutorialAndOthersToRegionSelect()
		{
			Boot();
			AirplaneData startPlane = (AirplaneData)DataLoader.Load("Airplane1");
			Action play = () =>
			{
				// A new Home object is built on each call and kept inactive, so Unity does not run
				// the controller's Awake. Only MissionSelect is called.
				GameObject home = new GameObject("Home");
				home.SetActive(false);
				LevelScene.Set(home.AddComponent<HomeUIController>(), "_startPlane", startPlane);
				home.GetComponent<HomeUIController>().MissionSelect();
			};

			// A new player goes straight into Region1Mission1 with the start plane and the first
			// level selected. After that level has been won once, the same call leads to
			// RegionSelect with no initial region.
			play();
			Arrive("Region1Mission1");
			Assert.Same(startPlane, App.User.SelectedAirplane);
			Assert.Same(App.User.Regions[0][0], App.User.Regions.SelectedLevel);

			App.User.Regions[0][0].Win(true, false, false);
			play();
			Arrive("RegionSelect");
			Assert.Null(App.InitialRegion);
		}

		[Fact]
		public void ModeSelectOpensFreeFlightOnlyOnceTheStarsReachItsRegion()
		{
			Boot();
			// With two levels won at three stars each, the free-flight lock group is shown with
			// the label "6", and clicking Freeflight leaves the game in RegionSelect.
			WinAll(App.User.Regions[0], 2);
			RegionSelectScene scene = Enter(RegionSelectScene.Register());
			Assert.True(scene.ModeSelect.gameObject.activeSelf);
			Assert.False(scene.MissionSelect.gameObject.activeSelf);
			Assert.True(((GameObject)Field(scene.ModeSelect, "_lockedGroup")).activeSelf);
			Assert.Equal("6", ((UILabel)Field(scene.ModeSelect, "_starsNeededlabel")).text);

			UICamera.Click(scene.FreeflightButton);
			EngineHost.RunFrames(30);
			Assert.Equal("RegionSelect", Application.loadedLevelName);

			// Opening Missions switches screens, sets the ModeFirstTime preference and leaves the
			// region at index 2 unlocked. After the scene is entered again, the lock is hidden and
			// Freeflight leads to AirplaneSelect with the Freeflight level selected.
			UICamera.Click(scene.MissionsButton);
			EngineHost.RunFrames(5);
			Assert.True(scene.MissionSelect.gameObject.activeSelf);
			Assert.False(scene.ModeSelect.gameObject.activeSelf);
			Assert.Equal(1, PlayerPrefs.GetInt(ModeSelectController.ModeFirstTime));
			Assert.True(App.User.Regions[2].IsUnlocked);

			Enter(scene);
			Assert.False(((GameObject)Field(scene.ModeSelect, "_lockedGroup")).activeSelf);
			UICamera.Click(scene.FreeflightButton);
			Arrive("AirplaneSelect");
			Assert.Same(DataLoader.Load("Freeflight"), App.User.Regions.SelectedLevel);
		}

[Fact]
		public void MissionSelectShowsTheRegionsMovesBetweenThemAndUnlocksThemForGood()
		{
			Boot();
			// With four levels won, there are two cards, and the second region is still locked and
			// shows its lock group. On card 0, button 3 has star3 white, while button 4 is unwon,
			// so star1 is black and it shows a "+300" reward.
			WinAll(App.User.Regions[0], 4);
			RegionSelectScene scene = Enter(RegionSelectScene.Register());
			UICamera.Click(scene.MissionsButton);
			EngineHost.RunSeconds(2f);
			MissionButtonsListItem[] cards = scene.Cards;
			Assert.Equal(2, cards.Length);
			Assert.False(App.User.Regions[1].IsUnlocked);
			Assert.True(((GameObject)Field(cards[1], "_lockedGroup")).activeSelf);
			Assert.Equal("REGION_2_TITLE", ((UILabel)Field(cards[1], "_title")).text);
			MissionButton[] buttons = (MissionButton[])Field(cards[0], "_buttons");
			Assert.Equal(Color.white, ((UISprite)Field(buttons[3], "_star3")).color);
			Assert.Equal(Color.black, ((UISprite)Field(buttons[4], "_star1")).color);
			Assert.Equal("+300", ((UILabel)Field(buttons[4], "_reward")).text);
			Assert.Same(cards[0].gameObject, scene.Centered);
			Assert.True(((ObjectEnablerTip)TipSystemManager.GetTip("StartMission")).TipObject.activeSelf);

			// Each RunSeconds gives the centring animation time to finish before the centred card
			// is compared.
			UICamera.Click(scene.NextButton);
			EngineHost.RunSeconds(2f);
			Assert.Same(cards[1].gameObject, scene.Centered);
			UICamera.Click(scene.PreviousButton);
			EngineHost.RunSeconds(2f);
			Assert.Same(cards[0].gameObject, scene.Centered);

			// Winning level 4 and entering with the second region as the initial region unlocks
			// that region. After 4 seconds its card is centred with the unlock feedback shown and
			// the regionUnlocked1 preference set to 1. After Restart the region is still unlocked
			// and is the Top region.
			App.User.Regions[0][4].Win(true, false, false);
			Enter(scene, App.User.Regions[1]);
			EngineHost.RunSeconds(4f);
			Assert.True(App.User.Regions[1].IsUnlocked);
			Assert.Same(scene.Cards[1].gameObject, scene.Centered);
			Assert.True(((GameObject)Field(scene.Cards[1], "_unlockFeedback")).activeSelf);
			Assert.Equal(1, PlayerPrefs.GetInt("regionUnlocked1"));
			Restart();
			Assert.True(App.User.Regions[1].IsUnlocked);
			Assert.Same(App.User.Regions[1], App.User.Regions.Top);
		}

		[Fact]
		public void AMissionButtonOpensTheBriefingAndAcceptingGoesToAirplaneSelect()
		{
			Boot();
			App.User.Regions[0][0].Win(true, false, false);
			RegionSelectScene scene = Enter(RegionSelectScene.Register());
			UICamera.Click(scene.MissionsButton);
			EngineHost.RunSeconds(1f);
			MissionButton button = ((MissionButton[])Field(scene.Cards[0], "_buttons"))[0];

			// Clicking the first button selects its level and opens the briefing. The labels hold
			// the mission's localization keys and rewards. Only star1 is checked because only the
			// first star flag was won. The StartMission tip is then marked done.
			UICamera.Click(button.gameObject);
			Assert.Same(App.User.Regions[0][0], App.User.Regions.SelectedLevel);
			Assert.True(scene.Briefing.gameObject.activeSelf);
			Func<string, string> label = name => ((UILabel)Field(scene.Briefing, name)).text;
			Assert.Equal("MISSION_1_1_NAME", label("_titleLabel"));
			Assert.Equal("MISSION_1_1_SUMMARY", label("_descriptionLabel"));
			Assert.Equal(new[] { "100", "50", "100", "+50 XP" }, new[] { label("_reward1Label"), label("_reward2Label"), label("_reward3Label"), label("_xpReward") });
			Assert.True(((UISprite)Field(scene.Briefing, "_star1Check")).gameObject.activeSelf);
			Assert.False(((UISprite)Field(scene.Briefing, "_star2Check")).gameObject.activeSelf);
			Assert.True(scene.AcceptButton.activeSelf);
			Assert.True(TipSystemManager.IsTipDone("StartMission"));

			UICamera.Click(scene.AcceptButton);
			Arrive("AirplaneSelect");
		}

		[Fact]
		public void XpRaisesTheLevelAtTheThresholdsGrantsItsRewardsAndTheLevelUpPopupShowsIt()
		{
			Boot();
			// The object is deactivated before the popup is added, so the test's Wire and tween
			// setup happen before the popup's lifecycle runs. The tween's onFinished is routed to
			// popup.AnimationEnded.
			GameObject go = new GameObject("LevelUpPopup");
			go.SetActive(false);
			go.AddComponent<AudioSource>();
			go.AddComponent<UIWidget>();
			LevelUpPopup popup = Scene.Wire(go.AddComponent<LevelUpPopup>());
			UITexture badge = ((GameObject)Field(popup, "_badge")).AddComponent<UITexture>();
			EventDelegate.Add(go.AddComponent<TweenAlpha>().onFinished, popup.AnimationEnded);
			int raised = 0;
			App.User.EventLevelUP += level => { raised = level; popup.Show(); };

			// At 199 XP no event is raised. The extra 1 XP reaches 200, which raises the event
			// with level 2. That level-up grants 200 soft currency and 1 lottery ticket, and Show
			// activates the popup.
			App.User.XP += 199;
			Assert.Equal(0, raised);
			App.User.XP += 1;
			Assert.Equal(2, raised);
			Assert.Equal(new[] { 2, 200, 1 }, new[] { App.User.Level, App.User.SoftCurrency, App.User.LotteryTickets });
			Assert.True(App.User.LeveledUp);
			Assert.True(go.activeSelf);
			Func<string, string> label = name => ((UILabel)Field(popup, name)).text;
			Assert.Equal("RANK_2", label("_rankLabel"));
			Assert.Equal("LevelUpPopUpLevelLabel [FFCC00]2[-]", label("_levelLabel"));
			Assert.Equal(new[] { "+ 1", "+ 200" }, new[] { label("_lotteryRewardLabel"), label("_goldRewardLabel") });
			// The badge appears only after 2.5 seconds and uses the user's BigBadge, named "Big2".
			EngineHost.RunSeconds(2.5f);
			Assert.True(badge.gameObject.activeSelf);
			Assert.Same(App.User.BigBadge, badge.mainTexture);
			Assert.Equal("Big2", badge.mainTexture.name);

			// After Close and 1.5 seconds, EventPopUpClosed has fired and the popup object is
			// inactive.
			bool closed = false;
			popup.EventPopUpClosed += () => closed = true;
			popup.Close();
			EngineHost.RunSeconds(1.5f);
			Assert.True(closed);
			Assert.False(go.activeSelf);
		}

		[Fact]
		public void TipsAreShownOnceAndRememberedAcrossRuns()
		{
			Boot();
			Func<GameObject> build = () =>
			{
				// The tips are built under an inactive root and then activated, so the tip
				// components start up with every field already set.
				GameObject tips = new GameObject("Tips");
				tips.SetActive(false);
				tips.AddComponent<TipSystemManager>();
				RegionSelectScene.Tip(tips.transform, "Accelerate", true);
				RegionSelectScene.Tip(tips.transform, "Objectives", false);
				tips.SetActive(true);
				return tips;
			};
			build();
			TipSystemManager.Enabled = true;
			GameObject accelerate = ((ObjectEnablerTip)TipSystemManager.GetTip("Accelerate")).TipObject;

			// "Accelerate" uses once true. Hiding it marks it done and stores 1 under its name in
			// PlayerPrefs, and any later ShowTip no longer shows it.
			TipSystemManager.ShowTip("Accelerate");
			Assert.True(accelerate.activeSelf);
			TipSystemManager.Hide("Accelerate");
			Assert.False(accelerate.activeSelf);
			Assert.True(TipSystemManager.IsTipDone("Accelerate"));
			Assert.Equal(1, PlayerPrefs.GetInt("Accelerate"));
			TipSystemManager.ShowTip("Accelerate");
			Assert.False(accelerate.activeSelf);

			// "Objectives" uses once false. A Hide before it was ever shown does not mark it done.
			// The 1-second delayed show becomes visible only after 1.2 seconds have run, and the
			// 0.5-second delayed hide then marks it done.
			TipSystemManager.Hide("Objectives");
			Assert.False(TipSystemManager.IsTipDone("Objectives"));
			TipSystemManager.ShowTip("Objectives", 1f);
			GameObject objectives = ((ObjectEnablerTip)TipSystemManager.GetTip("Objectives")).TipObject;
			Assert.False(objectives.activeSelf);
			EngineHost.RunSeconds(1.2f);
			Assert.True(objectives.activeSelf);
			TipSystemManager.Hide("Objectives", 0.5f);
			EngineHost.RunSeconds(0.7f);
			Assert.False(objectives.activeSelf);
			Assert.True(TipSystemManager.IsTipDone("Objectives"));

			// After a restart, only Accelerate is still done. An unknown tip name counts as done.
			// While Enabled is false, ShowTip shows nothing.
			Restart();
			build();
			Assert.True(TipSystemManager.IsTipDone("Accelerate"));
			Assert.False(TipSystemManager.IsTipDone("Objectives"));
			Assert.True(TipSystemManager.IsTipDone("NoSuchTip"));
			TipSystemManager.Enabled = false;
			TipSystemManager.ShowTip("Objectives");
			Assert.False(((ObjectEnablerTip)TipSystemManager.GetTip("Objectives")).TipObject.activeSelf);
		}

[Fact]
		public void TheBriefingOffersPlayOnceTheMissionsAirplaneIsDownloaded()
		{
			// The game hosts are mapped before Boot, so the game starts against the local server.
			// In the finally block, the game quits before the server is disposed.
			IDisposable served = ServerTestSupport.ServeGameHosts();
			try
			{
				Boot();
				App.User.Regions[0][4].Win(true, false, false);
				App.User.Regions[1][1].Win(true, false, false);
				RegionSelectScene scene = Enter(RegionSelectScene.Register());
				UICamera.Click(scene.MissionsButton);
				EngineHost.RunSeconds(3f);
				// This is card 1, button 2, which is the third level of the second region, with
				// the second level already won.
				MissionButton button = ((MissionButton[])Field(scene.Cards[1], "_buttons"))[2];

				UICamera.Click(button.gameObject);
				// While the mission's airplane downloads, the accept button is hidden and the
				// download status root is shown. Once the mission is ready, the button appears,
				// and one more frame hides the status.
				Assert.True(scene.Briefing.gameObject.activeSelf);
				Assert.False(scene.AcceptButton.activeSelf);
				MissionDownloadStatus status = (MissionDownloadStatus)Field(scene.Briefing, "_downloadStatus");
				Assert.True(((GameObject)Field(status, "_root")).activeSelf);
				Assert.True(ServerTestSupport.RunFramesUntil(() => scene.AcceptButton.activeSelf));
				Assert.True(((MissionData)App.User.Regions[1][2]).IsReady);
				EngineHost.Frame();
				Assert.False(((GameObject)Field(status, "_root")).activeSelf);
			}
			finally
			{
				Player.Boot.Quit();
				served.Dispose();
			}
		}

				[Fact]
		public void MissionSelectionIgnoresLockedRegionsAndFliesTheLandingMissionStraightAway()
		{
			Boot();
			RegionSelectScene scene = Enter(RegionSelectScene.Register());
			UICamera.Click(scene.MissionsButton);
			EngineHost.RunSeconds(1f);
			// Selecting a mission in the locked second region leaves the first region selected and
			// opens no briefing.
			scene.Cards[1].MissionSelected((MissionData)App.User.Regions[1][0]);
			Assert.Same(App.User.Regions[0], App.User.Regions.Selected);
			Assert.False(scene.Briefing.gameObject.activeSelf);

			// After the unlock, its first mission still opens no briefing. Its second mission
			// loads Region2Mission2 at once, with Airplane1 as the selected airplane.
			App.User.Regions[1].Unlock();
			scene.Cards[1].MissionSelected((MissionData)App.User.Regions[1][0]);
			Assert.False(scene.Briefing.gameObject.activeSelf);
			scene.Cards[1].MissionSelected((MissionData)App.User.Regions[1][1]);
			Arrive("Region2Mission2");
			Assert.Same(DataLoader.Load("Airplane1"), App.User.SelectedAirplane);
		}

		[Fact]
		public void LevelFollowsTheXpThresholdsAndLoadingGrantsNoReward()
		{
			Boot();
			Profile user = App.User;
			// XP maps to levels as follows: 0 and 199 give level 1, 200 gives 2, 600 gives 3, and
			// 2500 and 99999 both give 5. 400 XP gives progress 0.5, and 3000 XP gives a full 1.
			Assert.Equal(new[] { 1, 1, 2, 3, 5, 5 }, new[] { 0, 199, 200, 600, 2500, 99999 }.Select(user.LevelFromXP));
			Assert.Equal(0.5f, user.ProgressForXP(400));
			Assert.Equal(1f, user.ProgressForXP(3000));
			Assert.Equal("RANK_3", user.RankForXP(700));

			// Setting XP to 750 directly gives level 3 with 300 soft currency and 1 ticket. The
			// next 10 XP stay within level 3 and grant nothing.
			user.XP = 750;
			Assert.Equal(new[] { 3, 300, 1 }, new[] { user.Level, user.SoftCurrency, user.LotteryTickets });
			Assert.Equal(0.25f, user.XpProgress());
			Assert.Equal("Big2", user.PreviousBigBadge.name);
			user.XP += 10;
			Assert.Equal(300, user.SoftCurrency);

			// After a restart, the stored XP of 760 loads as level 3 with the same currency and
			// tickets, and LeveledUp is false. So loading a profile grants no level reward.
			Restart();
			Assert.Equal(new[] { 760, 3, 300, 1 }, new[] { App.User.XP, App.User.Level, App.User.SoftCurrency, App.User.LotteryTickets });
			Assert.False(App.User.LeveledUp);
		}

		[Fact]
		public void RegionsUnlockOnceTakeTheSelectionAndTheHiddenOneIsNeverTop()
		{
			Boot();
			RegionList regions = App.User.Regions;
			int unlocked = 0;
			// The handler counts RegionUnlocked events. The second Unlock on the same region must
			// not raise another.
			regions.RegionUnlocked += r => unlocked++;
			Assert.Same(regions[0], regions.Top);

			regions[1].Unlock();
			regions[1].Unlock();
			Assert.Equal(1, unlocked);
			Assert.Same(regions[1], regions.Selected);
			// The region at index 2 is unlocked, but Top stays at index 1.
			regions[2].Unlock();
			Assert.Same(regions[1], regions.Top);

			regions.SelectedLevel = regions[0][3];
			Assert.Same(regions[0], regions.Selected);
			// A level from another region cannot become this region's selected level. The setter
			// throws ArgumentException.
			Assert.Throws<ArgumentException>(() => regions[0].Levels.Selected = regions[1][0]);
			// Wins on levels 0 and 1 move both the region's Top and SelectedLevel to level 2.
			// Their stars total 1 + 2 = 3.
			regions[0][0].Win(true, false, false);
			regions[0][1].Win(false, true, true);
			Assert.Same(regions[0][2], regions[0].Levels.Top);
			Assert.Same(regions[0][2], regions.SelectedLevel);
			Assert.Equal(3, App.User.TotalStars());

			// On this copy, a later win with fewer stars keeps the best count. Win(3) then Win(1)
			// leaves 3, and that value is also what Save writes under "Stars".
			Levels.Level replayed = new Levels.Level(regions[0][2]);
			replayed.Win(3);
			replayed.Win(1);
			Assert.Equal(3, replayed.Stars);
			Assert.Equal(3, (int)((SaveObject)replayed.Save(null))["Stars"]);
		}

		[Fact]
		public void SaveRoundTripKeepsProfileInventoryAndRegions()
		{
			Boot();
			Profile user = App.User;
			AirplaneData plane = (AirplaneData)DataLoader.Load("Airplane2");
			DateTime rewardDate = new DateTime(2030, 1, 2, 3, 4, 5, DateTimeKind.Utc);
			user.Inventory.Add(plane);
			user.SelectedAirplane = plane;
			user.SoftCurrency = 1234;
			user.TotalLoons = 7;
			user.TotalFlightTime = 90.5f;
			user.ControlTypeArcade = false;
			user.Buyer = true;
			user.LotteryTickets = 3;
			user.CurrentLotteryPrize = 2;
			user.LotteryRewardDate = rewardDate;
			user.SetUnlockedPowerup(Profile.PowerupType.WATER, true);
			user.Regions[0][1].Win(true, false, true);
			user.Regions[1].Unlock();

			// The current TZ value is saved so the finally block can put it back. ClearCachedData
			// makes TimeZoneInfo read the changed zone on both sides of the restart.
			string zone = Environment.GetEnvironmentVariable("TZ");
			Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo"); // saved and loaded on a device east of UTC
			TimeZoneInfo.ClearCachedData();
			try
			{
				Restart();
			}
			finally
			{
				Environment.SetEnvironmentVariable("TZ", zone);
				TimeZoneInfo.ClearCachedData();
			}
			user = App.User;
			plane = (AirplaneData)DataLoader.Load("Airplane2");
			Assert.Same(plane, user.SelectedAirplane);
			Assert.Equal(1, user.Inventory[plane].Amount);
			// The stored values are compared element by element as boxed objects, so the float and
			// the reward date must come back exactly.
			Assert.Equal(new object[] { 1234, 7, 90.5f, false, true, 3, 2, rewardDate }, new object[] { user.SoftCurrency, user.TotalLoons, user.TotalFlightTime, user.ControlTypeArcade, user.Buyer, user.LotteryTickets, user.CurrentLotteryPrize, user.LotteryRewardDate });
			Assert.True(user.HasUnlockedPowerup(Profile.PowerupType.WATER));
			Assert.False(user.HasUnlockedPowerup(Profile.PowerupType.SMOKE));
			LevelData level = user.Regions[0][1];
			// The level won with star1 and star3 reads back as completed, with exactly those two
			// stars and its XP marked as awarded.
			Assert.Equal(new[] { true, true, false, true, true }, new[] { level.IsCompleted, level.Star1IsCompleted, level.Star2IsCompleted, level.Star3IsCompleted, level.xpAwarded });
			Assert.True(user.Regions[1].IsUnlocked);
			Assert.Same(user.Regions[1], user.Regions.Top);
			Assert.Same(user.Regions[1], user.Regions.Selected);
			Assert.False(user.Regions[1][1].IsCompleted);
		}

		[Fact]
		public void OldSavesAreMigratedWhenLoaded()
		{
			Boot();
			string folder = EngineHost.DataFolder;
			string path = Path.Combine(Application.persistentDataPath, "savegame");
			App.User.Regions[0][1].Win(true, false, true);
			SaveDocument document = new SaveDocument();
			SaveObject old = new SaveObject();
			// The profile's save is copied without its CompatibilityVersion entry, so the loader
			// receives it as an old-format profile.
			foreach (var pair in (SaveObject)App.User.Save(document))
			{
				if (pair.Key != "CompatibilityVersion")
				{
					old[pair.Key] = pair.Value;
				}
			}
			// The "Levels" array under "region-1" has its entry at index 2 given NumberOfStars 2,
			// which later reads back from Regions[0][2].
			SaveObject levels = (SaveObject)((SaveObject)((SaveObject)old["Regions"])["region-1"])["Levels"];
			((SaveObject)((SaveArray)levels["Levels"])[2])["NumberOfStars"] = 2;
			document.Root[App.SaveTag.PlayerProfile] = old;
			Assert.True(document.Save(path, new byte[16]));
			EngineHost.Reset();
			Player.Boot.Start(folder);

			// After migration, the level won as Regions[0][1] reads back as Regions[1][1], with
			// the same stars, and the profile has 250 soft currency. A second restart keeps 250.
			LevelData won = App.User.Regions[1][1];
			Assert.Equal(new[] { true, true, false, true }, new[] { won.IsCompleted, won.Star1IsCompleted, won.Star2IsCompleted, won.Star3IsCompleted });
			Assert.Equal(250, App.User.SoftCurrency);
			Assert.Equal(2, App.User.Regions[0][2].NumberOfStars);
			Restart();
			Assert.Equal(250, App.User.SoftCurrency);

			// An empty SaveDocument at the same path leads to a new profile, where 200 XP gives
			// level 2.
			Assert.True(new SaveDocument().Save(path, new byte[16]));
			EngineHost.Reset();
			Player.Boot.Start(folder);
			App.User.XP += 200;
			Assert.Equal(2, App.User.Level);
		}

				/// <summary>
				/// Walks up the hierarchy until the type is null, with DeclaredOnly at each level,
				/// so private fields of base classes are found too. If no type declares the name,
				/// it throws MissingFieldException with that name.
				/// </summary>
				static object Field(object target, string name)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (f != null)
				{
					return f.GetValue(target);
				}
			}
			throw new MissingFieldException(name);
		}
	}
}
