/*
 * Builds the free-flight level with two airports 5000 units apart, each listing the other as its
 * destination, and a start state already flying at (0, 300, 1000). Enter then plays the level the
 * way the airplane-select screen does and waits for the airplane to spawn and settle. Land leaves
 * an airport and comes back, and that arrival is what triggers landing rewards, the job offer
 * screen and passenger trips. Tests then check job offers and their limits, carrying passengers
 * for coins, XP and the transport count, job timeouts, balloons, flight time, gliders in thermals,
 * and keeping offered jobs across an airplane change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Framework;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class FreeFlightTests : IDisposable
	{
		public void Dispose()
		{
			Player.Boot.Quit();
		}

		static MissionSpot Spot(Transform parent, string name, Vector3 position)
		{
			// The spawn point is a child at the spot's own position, and a wing span limit of 100
			// admits the test airplanes.
			MissionSpot spot = LevelScene.Add<MissionSpot>(name, parent);
			spot.transform.position = position;
			Transform spawn = LevelScene.Add<Transform>(name + "Spawn", spot.transform);
			spawn.position = position;
			LevelScene.Set(spot, "_spotName", name);
			LevelScene.Set(spot, "_maxWingSpan", 100f);
			LevelScene.Set(spot, "_airplaneSpawnPoint", spawn);
			return spot;
		}

		// The free-flight level with two airports that send passengers to each other, and what `extra` adds.
		static LevelScene Fly(Action<LevelScene, Transform> extra = null)
		{
			MissionData level = (MissionData)DataLoader.Load("Freeflight");
			LevelScene scene = LevelScene.Build(level.SceneName, (s, parent) =>
			{
				MissionSpot a = Spot(parent, "AirportA", Vector3.zero);
				MissionSpot b = Spot(parent, "AirportB", new Vector3(0f, 0f, 5000f));
				LevelScene.Set(a, "_destinations", new List<MissionSpot> { b });
				LevelScene.Set(b, "_destinations", new List<MissionSpot> { a });
				((List<MissionSpot>)LevelScene.Get(s.FreeFlight, "_missionSpots")).AddRange(new[] { a, b });
				AirplaneStartState state = ScriptableObject.CreateInstance<AirplaneStartState>();
				// Starts the airplane already flying at (0, 300, 1000); the glider test later
				// expects a relaunch to return exactly there.
				state.AirplaneSnapshot = new Airplane.AirplaneSnapshot(new Vector3(0f, 300f, 1000f), Vector3.forward, new Vector3(0f, 0f, 30f), Vector3.zero, Airplane.State.Flying, 300f);
				LevelScene.Set(s.FreeFlight, "_startStates", new[] { state });
				if (extra != null)
				{
					extra(s, parent);
				}
			}, s =>
			{
				FreeFlightMissionScreen screen = Screen(s);
				GameObject item = new GameObject("JobItem");
				item.AddComponent<UIButton>();
				LevelScene.Add<UILabel>("Label", item.transform);
				// The list item is a template kept inactive, and the job screen starts hidden
				// until a landing opens it.
				item.SetActive(false);
				LevelScene.Set(screen, "_listItem", item);
				LevelScene.Set(screen, "_listAnchor", screen.transform);
				screen.gameObject.SetActive(false);
				LevelScene.Set(s.Hud, "_activatedButton", new Texture2D(1, 1));
				LevelScene.Set(s.Hud, "_deactivatedButton", new Texture2D(1, 1));
				((GameObject)LevelScene.Get(s.Hud, "_gliderFlyAgain")).AddComponent<TweenAlpha>();
				((GameObject)LevelScene.Get(s.Hud, "_gliderFlyAgain")).AddComponent<TweenScale>();
			}, true);
			return Enter(scene);
		}

		// What the airplane-select screen does for the free-flight level.
		static LevelScene Enter(LevelScene scene)
		{
			MissionData level = (MissionData)DataLoader.Load("Freeflight");
			App.User.Regions.Selected = level.Region;
			App.User.Regions.SelectedLevel = level;
			App.PlayLevel(level);
			// Waits up to 20 frames for both the scene's airplane and the free-flight controller's
			// airplane, then runs 4 s so the start settles.
			Assert.True(ServerTestSupport.RunFramesUntil(() => scene.Airplane != null && LevelScene.Get(scene.FreeFlight, "_airplane") != null, 20));
			EngineHost.RunSeconds(4f);
			return scene;
		}

		static FreeFlightMissionScreen Screen(LevelScene scene)
		{
			return (FreeFlightMissionScreen)LevelScene.Get(scene.Level, "_freeFlightMissionScreen");
		}

		static MissionSpot SpotAt(LevelScene scene)
		{
			// First throws if the airplane is inside no spot, which makes a bad start position
			// fail clearly.
			return UnityEngine.Object.FindObjectsOfType<MissionSpot>().First(s => s.IsInside(scene.Airplane.Position));
		}

		static MissionSpot Other(MissionSpot spot)
		{
			// With exactly two spots this gives the other one.
			return UnityEngine.Object.FindObjectsOfType<MissionSpot>().First(s => s != spot);
		}

		static void Land(LevelScene scene, MissionSpot spot)
		{
			// A second spent 2000 units away registers as leaving; then the airplane is set at the
			// spawn point with no velocity, so each call counts as a fresh landing.
			scene.Airplane.transform.position = spot.transform.position + new Vector3(2000f, 0f, 0f);
			EngineHost.RunSeconds(1f);
			scene.Airplane.transform.position = spot.AirplaneSpawnPoint.position;
			scene.Airplane.rigidbody.velocity = Vector3.zero;
			EngineHost.RunSeconds(1f);
		}

		/// <summary>
		/// One UIButton per offered job; inactive objects are skipped.
		/// </summary>
		static List<GameObject> Offers(LevelScene scene)
		{
			return Screen(scene).GetComponentsInChildren<UIButton>().Select(b => b.gameObject).ToList();
		}

		[Fact]
		public void FreeFlightStartsAtAnAirportAndChangingAirplaneResumesTheOfferedJobsThere()
		{
			MissionTests.FirstMission();
			LevelScene scene = Fly();
			MissionSpot start = SpotAt(scene);
			Assert.True(scene.Hud.gameObject.activeSelf);
			Assert.False(Screen(scene).gameObject.activeSelf);

			Land(scene, start);
			Assert.Single(Offers(scene));
			// ChangeAirplane keeps the offered job as a saved route from this airport to the
			// other, then loads the airplane-select scene.
			Screen(scene).ChangeAirplane();
			Assert.Equal(start.SpotName, App.SavedObjectives.Single()._from);
			Assert.Equal(Other(start).SpotName, App.SavedObjectives.Single()._to);
			Assert.True(ServerTestSupport.RunFramesUntil(() => Application.loadedLevelName == "AirplaneSelect" && !AutoLoadSingleton<App>.Instance.ChangingScene));

			// Entering again restores the same airport, reopens the screen with the same single
			// offer and clears the saved jobs.
			Enter(scene);
			Assert.Equal(start.SpotName, SpotAt(scene).SpotName);
			Assert.True(Screen(scene).gameObject.activeSelf);
			Assert.Single(Offers(scene));
			Assert.Null(App.SavedObjectives);
		}

		[Fact]
		public void AnAirportJobCarriesItsPassengersForCoinsAndXpAndEndsWhenItsTimeRunsOut()
		{
			MissionTests.FirstMission();
			LevelScene scene = Fly();
			MissionSpot from = SpotAt(scene), to = Other(from);
			int coins = App.User.SoftCurrency;
			Land(scene, from);
			Assert.True(App.User.SoftCurrency > coins);
			Assert.True(Screen(scene).gameObject.activeSelf);
			scene.Airplane.transform.position = from.transform.position + new Vector3(2000f, 0f, 0f);
			EngineHost.Frame();
			// Flying 2000 units away closes the job screen.
			Assert.False(Screen(scene).gameObject.activeSelf);

			// Lands again until the first offer needs more than 6 passengers, so the job takes at
			// least two trips; totals are 6, 12 or 18.
			do
			{
				Land(scene, from);
			}
			while (((List<FreeFlightObjective>)LevelScene.Get(Screen(scene), "_objectives"))[0].ProgressTotal == 6);
			coins = App.User.SoftCurrency;
			int xp = App.User.XP;
			int transported = PlayerPrefs.GetInt("TotalTransported", 0);
			UICamera.Click(Offers(scene)[0]);
			FreeFlightObjective job = scene.FreeFlight.GetObjective();
			Assert.False(Screen(scene).gameObject.activeSelf);
			Assert.Same(to, job.MissionSpot);
			UILabel counter = (UILabel)LevelScene.Get(scene.Hud, "_passengerCounterLabel");
			Assert.True(counter.gameObject.activeSelf);
			Assert.Equal(job.ProgressTotal.ToString(), counter.text);
			for (int trip = 1; scene.FreeFlight.IsObjectiveActive(); trip++)
			{
				Land(scene, to);
				// Each landing at the destination delivers up to 6 passengers, for example 6, 12
				// and then 18 for a job of 18, and the counter shows how many remain. While the
				// job is open its target switches back to the starting airport.
				Assert.Equal(Math.Min(trip * 6, job.ProgressTotal), job.ProgressPartial);
				Assert.Equal((job.ProgressTotal - job.ProgressPartial).ToString(), counter.text);
				if (scene.FreeFlight.IsObjectiveActive())
				{
					Assert.Same(from, job.MissionSpot);
					Land(scene, from);
				}
			}
			// Finishing pays the job's reward, 50 XP and the full passenger count to the
			// transported total, and writes the save.
			Assert.Equal(coins + job.GetReward(), App.User.SoftCurrency);
			Assert.Equal(xp + 50, App.User.XP);
			Assert.Equal(transported + job.ProgressTotal, PlayerPrefs.GetInt("TotalTransported"));
			Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "savegame")));

			Land(scene, to);
			UICamera.Click(Offers(scene)[0]);
			job = scene.FreeFlight.GetObjective();
			// A second job is still active one second before its time limit and over one second
			// after it.
			EngineHost.RunSeconds(job.TimeLimit - 1f);
			Assert.True(scene.FreeFlight.IsObjectiveActive());
			EngineHost.RunSeconds(2f);
			Assert.False(scene.FreeFlight.IsObjectiveActive());
			Assert.False(counter.gameObject.activeSelf);

			// A standalone radar shows the job as one item until ClearAll.
			MissionRadar radar = new MissionRadar(new List<MissionObjective>(), new List<VisibleOnRadar>());
			radar.AddFreeFlightObjective(job);
			Assert.Single(radar.GetRadarItems(Vector2.zero, 1000f, 1f));
			radar.ClearAll();
			Assert.Empty(radar.GetRadarItems(Vector2.zero, 1000f, 1f));
		}

		[Fact]
		public void ABalloonGivesCoinsAndXpAndIsPlacedAgain()
		{
			MissionTests.FirstMission();
			LevelScene scene = Fly((s, parent) =>
			{
				BalloonManager balloons = LevelScene.Add<BalloonManager>("Balloons");
				LevelScene.Add<Transform>("Balloon1", balloons.transform);
				LevelScene.Add<Transform>("Balloon2", balloons.transform);
			});
			Transform balloon = GameObject.Find("Balloon1").transform;
			// Balloons are placed between 50 and 400 in height.
			Assert.InRange(balloon.position.y, 50f, 400f);
			int coins = App.User.SoftCurrency;
			int xp = App.User.XP;
			scene.Airplane.rigidbody.isKinematic = true;
			scene.Airplane.transform.position = balloon.position;
			// Moving onto the balloon for one frame gives 100 coins and 5 XP, and moves the
			// balloon more than 30 units away, so the next frame does not count it a second time.
			EngineHost.Frame();

			Assert.Equal(coins + 100, App.User.SoftCurrency);
			Assert.Equal(xp + 5, App.User.XP);
			Assert.Equal(1, App.User.TotalLoons);
			Assert.True(Vector3.Distance(balloon.position, scene.Airplane.Position) > 30f);
			EngineHost.Frame();
			Assert.Equal(1, App.User.TotalLoons);
		}

		[Fact]
		public void FlightTimeAddsUpInTheProfileAndFeedsTheAchievement()
		{
			MissionTests.FirstMission();
			LevelScene scene = Fly();
			App.User.TotalFlightTime = 50f;
			EngineHost.RunSeconds(21f);
			// 50 s plus 21 simulated seconds is about 71 s, which is one whole minute for the
			// achievement.
			Assert.InRange(App.User.TotalFlightTime, 70f, 72f);
			Assert.Equal(1, LevelScene.Get(App.Achievements, "_flightTimeMinutes"));
		}

		[Fact]
		public void ThermalsLiftAGliderAndTheHudRelaunchesItAfterLanding()
		{
			// Serves the game hosts so the glider's bundle can download; disposed in finally even
			// if an assertion fails.
			IDisposable served = ServerTestSupport.ServeGameHosts();
			try
			{
				MissionTests.FirstMission();
				AirplaneData glider = App.User.Inventory.GetItemsData<AirplaneData>().Single(a => a.IsGlider);
				// Exactly the glider's price, so the purchase goes through and selects it.
				App.User.SoftCurrency = glider.StoreItem.SoftCurrencyCost;
				App.Store.Buy(glider.StoreItem, result => { });
				Assert.Same(glider, App.User.SelectedAirplane);
				glider.Request();
				Assert.True(ServerTestSupport.RunFramesUntil(() => glider.IsReady));
				LevelScene.RegisterAirplane(glider);
				LevelScene scene = Fly((s, parent) =>
				{
					PushUpAirCurrents currents = LevelScene.Add<PushUpAirCurrents>("AirCurrents");
					PushUpAirTrigger thermal = LevelScene.Add<PushUpAirTrigger>("Thermal", currents.transform);
					thermal.gameObject.AddComponent<BoxCollider>().isTrigger = true;
					LevelScene.Set(thermal, "_force", 20f);
					GameObject.Find("Ground").layer = LayerMask.NameToLayer("Terrain");
				});
				PushUpAirTrigger trigger = UnityEngine.Object.FindObjectOfType<PushUpAirTrigger>();
				Assert.InRange(trigger.transform.position.y, 50f, 400f);
				Assert.InRange(scene.Airplane.Position.y, 100f, 300f);
				Collider wing = LevelScene.Add<BoxCollider>("Wing", LevelScene.Add<Transform>("Model", scene.Airplane.transform));
				wing.tag = "AirplaneBody";
				trigger.SendMessage("OnTriggerEnter", wing);
				EngineHost.RunSeconds(0.6f);
				Assert.True(((GameObject)LevelScene.Get(scene.Hud, "_gliderWind")).activeSelf);
				scene.Airplane.rigidbody.isKinematic = true;
				float height = scene.Airplane.Position.y;
				trigger.SendMessage("OnTriggerStay", wing);
				// Kinematic, so only the thermal moves it. Each OnTriggerStay for a collider
				// tagged AirplaneBody lifts it by force·deltaTime, 20·dt here.
				Assert.Equal(height + 20f * Time.deltaTime, scene.Airplane.Position.y, 3);
				LevelScene.Set(trigger, "_parent", null);
				trigger.SendMessage("OnTriggerStay", scene.Body);
				// With _parent cleared, the airplane's own body also gets lifted, so a second
				// 20·dt brings the total to 40·dt.
				Assert.Equal(height + 40f * Time.deltaTime, scene.Airplane.Position.y, 3);
				scene.Airplane.rigidbody.isKinematic = false;
				((UIProgressBar)LevelScene.Get(scene.Hud, "_throttleBar")).value = 0f;
				scene.Hud.ThrottleChanged();

				Land(scene, UnityEngine.Object.FindObjectOfType<MissionSpot>());
				GameObject flyAgain = (GameObject)LevelScene.Get(scene.Hud, "_gliderFlyAgain");
				Assert.True(flyAgain.activeSelf);
				scene.Hud.GliderFlyAgainPressed();
				// The relaunch returns the glider to the start-state position, and the fly-again
				// button hides.
				Assert.Equal(new Vector3(0f, 300f, 1000f), scene.Airplane.Position);
				Assert.False(flyAgain.activeSelf);
			}
			finally
			{
				served.Dispose();
			}
		}

		[Fact]
		public void AnAirportOffersJobsOnlyToAirportsTheAirplaneFitsAndOnlyOnceLanded()
		{
			MissionTests.FirstMission();
			LevelScene scene = Fly();
			MissionSpot from = SpotAt(scene), to = Other(from);
			FreeFlightObjective job = from.GetObjectives().Single();
			// Jobs need 6, 12 or 18 passengers, allow at least 60 s and pay a positive reward.
			Assert.Contains(job.ProgressTotal, new[] { 6, 12, 18 });
			Assert.True(job.TimeLimit >= 60f && job.GetReward() > 0);
			// A destination whose wing span limit is below the airplane's, or whose spot type is
			// water, is left out of the offers.
			LevelScene.Set(to, "_maxWingSpan", 0.5f);
			Assert.Empty(from.GetObjectives());
			LevelScene.Set(to, "_maxWingSpan", 100f);
			LevelScene.Set(to, "_spotType", MissionSpot.SpotPlaceType.Water);
			Assert.Empty(from.GetObjectives());
			PassengersObjectiveSave unknown = new PassengersObjectiveSave();
			unknown._to = "Nowhere";
			// A saved job whose destination matches no spot name is dropped, so only the real one
			// is restored.
			Assert.Single(from.RestoreObjectives(new List<PassengersObjectiveSave> { job.Save(), unknown }, scene.FreeFlight));

			bool landed = false;
			from.LandedSpotEvent += spot => landed = true;
			scene.Airplane.rigidbody.isKinematic = true;
			// Passing 200 units above the airport raises no landing event and does not count as
			// landed.
			scene.Airplane.transform.position = from.transform.position + new Vector3(2000f, 200f, 0f);
			EngineHost.RunSeconds(1f);
			scene.Airplane.transform.position = from.transform.position + new Vector3(0f, 200f, 0f);
			EngineHost.RunSeconds(1f);
			Assert.NotEqual(Airplane.State.Landed, scene.Airplane.GetCurrentState());
			Assert.False(landed);
		}
	}
}
