/*
 * Flies a booted mission in the simulated engine and checks how flying behaves: throttle and tilt
 * moving the airplane and the HUD readouts, powerups switched from the HUD, control schemes and
 * tilt calibration, achievement reports, crashes and retries, and instrument needles. Fly boots
 * the first mission through MissionTests, lets the caller change the airplane prefab before play,
 * and fills in HUD fields the built scene lacks. Time moves only through EngineHost.Frame and
 * RunSeconds, so each assertion sees the state after exactly the simulated seconds given. xUnit
 * makes a new instance for each test and calls Dispose after it, which quits the game so the next
 * test boots fresh.
 */
using System;
using System.Collections.Generic;
using Framework;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

namespace Game.Tests
{
	// A signed-in game service that records the progress reported to it.
	class RecordingPlatform : ISocialPlatform, ILocalUser
	{
		/// <summary>
		/// Holds the latest progress for each achievement ID, overwriting earlier values; every
		/// callback reports success at once.
		/// </summary>
		public readonly Dictionary<string, double> Reports = new Dictionary<string, double>();
		public ILocalUser localUser { get { return this; } }
		public bool authenticated { get { return true; } }
		public void Authenticate(Action<bool> callback) { callback(true); }
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) { Reports[achievementID] = progress; callback(true); }
		public void ShowAchievementsUI() { }
	}

	public class FlightTests : IDisposable
	{
		public void Dispose()
		{
			Player.Boot.Quit();
		}

		/// <summary>
		/// airplane receives the object that RegisterAirplane returns for the selected airplane
		/// before the mission plays. objectives defaults to MissionTests.Gate. The last callback
		/// gives the HUD its on and off button textures, named "On" and "Off", and puts a UITexture
		/// on the power-up button.
		/// </summary>
		static LevelScene Fly(Action<GameObject> airplane = null, Action<LevelScene, Transform> objectives = null)
		{
			MissionTests.FirstMission();
			if (airplane != null)
			{
				airplane(LevelScene.RegisterAirplane(App.User.SelectedAirplane));
			}
			return MissionTests.Play(App.User.Regions[0][1], objectives ?? MissionTests.Gate, scene =>
			{
				LevelScene.Set(scene.Hud, "_activatedButton", new Texture2D(1, 1) { name = "On" });
				LevelScene.Set(scene.Hud, "_deactivatedButton", new Texture2D(1, 1) { name = "Off" });
				Hud<GameObject>(scene, "_powerUpButton").AddComponent<UITexture>();
			});
		}

		/// <summary>
		/// Reads a private HUD field by name and casts it, so a wrong name or type fails the test
		/// at once.
		/// </summary>
		static T Hud<T>(LevelScene scene, string field)
		{
			return (T)LevelScene.Get(scene.Hud, field);
		}

		[Fact]
		public void TheThrottleAndTheTiltFlyTheAirplaneAndTheHudFollowsIt()
		{
			LevelScene scene = Fly();
			Airplane airplane = scene.Airplane;
			Assert.False(Hud<GameObject>(scene, "_powerUpButton").activeSelf);
			// The tilt is held for a second and then calibrated, so this pose counts as neutral
			// and later tilts are measured from it.
			Input.acceleration = new Vector3(-1f, 0f, 0f);
			EngineHost.RunSeconds(1f);
			scene.PauseScreen.Calibrate();

			scene.Hud.ToggleBrakes();
			Assert.True(airplane.BrakesEnabled);
			// Setting the bar to full and then calling ThrottleChanged also releases the brakes,
			// as the next assertion checks.
			Hud<UIProgressBar>(scene, "_throttleBar").value = 1f;
			scene.Hud.ThrottleChanged();
			Assert.False(airplane.BrakesEnabled);
			EngineHost.RunSeconds(12f);
			float speed = airplane.Aircraft.GetAirspeedKnots();
			Assert.True(speed > 60f, "airspeed " + speed);
			// The label shows whole knots padded to four digits, for example 73.6 knots shows
			// "0073".
			Assert.Equal(string.Format("{0:0000}", Mathf.FloorToInt(speed)), Hud<UILabel>(scene, "_speed").text);

			Input.acceleration = new Vector3(-1f, 0f, -0.2f);
			EngineHost.RunSeconds(6f);
			float altitude = airplane.GetRelativeAltitude();
			Assert.True(altitude > 20f, "altitude " + altitude);
			Assert.Equal(Airplane.State.Flying, airplane.GetCurrentState());
			AltitudeUIController altimeter = Hud<AltitudeUIController>(scene, "_altitudeUIController");
			string shown = ((UILabel)LevelScene.Get(altimeter, "_altitudeLabel")).text;
			// Dividing the shown number by 2·MetersToFeet must land within [altitude−2,
			// altitude+1]. So the label reads about twice the altitude in feet: at 30 m the result
			// must fall between 28 and 31.
			Assert.InRange(int.Parse(shown.Replace("ft", "")) / (2 * Conversions.MetersToFeet), altitude - 2f, altitude + 1f);

			scene.Hud.ToggleLandingGear();
			EngineHost.Frame();
			Assert.False(airplane.LandingGearEnabled);
			Assert.False(airplane.GetComponent<LandingGear>().IsDown);

			float heading = airplane.Aircraft.GetHeadingDegrees();
			Input.acceleration = new Vector3(-1f, -0.2f, 0f);
			EngineHost.RunSeconds(4f);
			// DeltaAngle gives the signed shortest difference, so a heading that wraps past 360
			// does not distort the turn.
			float turned = Mathf.DeltaAngle(heading, airplane.Aircraft.GetHeadingDegrees());
			Assert.True(turned > 20f, "turned " + turned);
			Transform radar = (Transform)LevelScene.Get(Hud<RadarUIController>(scene, "_radarUIController"), "_radarAnchor");
			Assert.True(Mathf.DeltaAngle(heading, radar.eulerAngles.z) > 10f, "radar " + radar.eulerAngles.z);
		}
	
		/// <summary>
		/// Names the child after the type so tests can find it with transform.Find. Adds a child
		/// ParticleSystem and sets the airplane's private _powerUp field.
		/// </summary>
		static T AddPowerup<T>(GameObject airplane) where T : Powerup
		{
			GameObject go = new GameObject(typeof(T).Name);
			go.transform.parent = airplane.transform;
			new GameObject("Particles").AddComponent<ParticleSystem>().transform.parent = go.transform;
			T powerup = go.AddComponent<T>();
			LevelScene.Set(airplane.GetComponent<Airplane>(), "_powerUp", powerup);
			return powerup;
		}

		/// <summary>
		/// Kinematic, so physics does not pull the airplane down while 3.5 simulated seconds let
		/// its state become Flying.
		/// </summary>
		static void Climb(Airplane airplane, float height = 100f)
		{
			airplane.rigidbody.isKinematic = true;
			airplane.transform.position = new Vector3(0f, height, 0f);
			EngineHost.RunSeconds(3.5f);
		}

		[Fact]
		public void TheUnlockedPowerupIsToggledFromTheHudInFlight()
		{
			LevelScene scene = Fly(prefab =>
			{
				AddPowerup<SmokePowerup>(prefab);
				((LotteryRewardData)Resources.Load("LotterySmoke")).Award();
			});
			GameObject button = Hud<GameObject>(scene, "_powerUpButton");
			Assert.True(button.activeSelf);
			Assert.Equal("SmokeActive", button.GetComponent<UITexture>().mainTexture.name);
			GameObject smoke = scene.Airplane.transform.Find("SmokePowerup").gameObject;
			// Pressing while still on the ground leaves the smoke off.
			scene.Hud.PowerUpButtonPressed();
			Assert.False(smoke.activeSelf);

			Climb(scene.Airplane);
			Assert.Equal(Airplane.State.Flying, scene.Airplane.GetCurrentState());
			scene.Hud.PowerUpButtonPressed();
			Assert.True(smoke.activeSelf);
			Assert.True(smoke.GetComponentInChildren<ParticleSystem>().enableEmission);
			// A second press stops emission but leaves the object active for under a second; a
			// third press starts it again.
			scene.Hud.PowerUpButtonPressed();
			Assert.False(smoke.GetComponentInChildren<ParticleSystem>().enableEmission);
			EngineHost.RunSeconds(1f);
			Assert.False(smoke.activeSelf);
			scene.Hud.PowerUpButtonPressed();
			Assert.True(smoke.activeSelf);
		}
	
		[Fact]
		public void TheControlSchemeIsChosenOnThePauseAndOptionsScreensAndTheTiltIsCalibrated()
		{
			LevelScene scene = Fly(prefab => LevelScene.Set(prefab.GetComponent<Airplane>(), "_speedEffect", null));
			Airplane airplane = scene.Airplane;
			Assert.NotNull(airplane.GetComponent<ArcadeAirplaneController>());
			string save = System.IO.Path.Combine(Application.persistentDataPath, "savegame");
			// The save file is deleted so that its existence afterwards proves the scheme change
			// was saved.
			System.IO.File.Delete(save);
			scene.Hud.TogglePause();
			scene.PauseScreen.SetControlSimulation();
			EngineHost.Frame();
			Assert.Null(airplane.GetComponent<ArcadeAirplaneController>());
			Assert.NotNull(airplane.GetComponent<SimulationAirplaneController>());
			Assert.False(App.User.ControlTypeArcade);
			Assert.True(System.IO.File.Exists(save));
			Assert.True(((GameObject)LevelScene.Get(scene.PauseScreen, "_controlSimulationOn")).activeSelf);

			// Calibrating at this tilt makes the aileron read 0 here. Lowering y by 0.3 from the
			// calibrated value then gives 5/7 aileron under the simulation scheme.
			Input.acceleration = new Vector3(-0.7f, 0.3f, -0.5f);
			scene.PauseScreen.Calibrate();
			Assert.True(((GameObject)LevelScene.Get(scene.PauseScreen, "_calibrateFeedback")).activeSelf);
			scene.PauseScreen.TogglePause();
			EngineHost.Frame();
			InputController aileron = airplane.transform.Find("Aileron").GetComponent<ControlSurface>().Controller;
			Assert.Equal(0f, aileron.GetAxis());
			Input.acceleration = new Vector3(-0.7f, 0f, -0.5f);
			EngineHost.Frame();
			Assert.Equal(5f / 7f, aileron.GetAxis(), 3);

			// The options screen is built inactive and activated only once its fields and children
			// exist, so what runs on activation sees them. It then shows arcade as off, because
			// simulation was chosen above.
			GameObject screen = new GameObject("Options");
			screen.SetActive(false);
			OptionsScreen options = LevelScene.Fill(screen.AddComponent<OptionsScreen>());
			new GameObject("Button").transform.parent = screen.transform;
			new GameObject("TopBar").AddComponent<TopBarController>();
			screen.SetActive(true);
			Assert.True(((GameObject)LevelScene.Get(options, "_controlArcadeOff")).activeSelf);
			options.SetControlArcade();
			Assert.True(App.User.ControlTypeArcade);
			Assert.True(((GameObject)LevelScene.Get(options, "_controlArcadeOn")).activeSelf);
			Assert.False(((GameObject)LevelScene.Get(options, "_controlSimulationOn")).activeSelf);
		}

		[Fact]
		public void AchievementProgressIsKeptAndReportedToTheSignedInGameService()
		{
			LevelScene scene = Fly();
			App.Achievements.UpdateTransport(4);
			// No platform is set yet, so the transported count is only kept in PlayerPrefs.
			Assert.Equal(4, PlayerPrefs.GetInt("TotalTransported"));

			RecordingPlatform platform = new RecordingPlatform();
			UnityEngine.Social.Active = platform;
			App.Achievements.UpdateTransport(6);
			// Once a platform is set, the next update reports the stored 4 plus the new 6: 10 in
			// total.
			Assert.Equal(10.0, platform.Reports["achievement.transporter"], 3);
			App.User.TotalFlightTime += 150 * 60;
			Assert.Equal(50.0, platform.Reports["achievement.hawaiitovegas"], 3);
			App.User.TotalFlightTime += 200 * 60;
			// 150 minutes reports 50, which points to a 300-minute goal; 350 minutes reports 100
			// rather than about 117, so progress is capped.
			Assert.Equal(100.0, platform.Reports["achievement.hawaiitovegas"]);
			Assert.False(platform.Reports.ContainsKey("achievement.speedofsound"));
			scene.Airplane.rigidbody.isKinematic = true;
			// 1.943844 knots per m/s, so this speed is 700 knots, and one frame later the speed
			// achievement is reported complete.
			scene.Airplane.rigidbody.velocity = new Vector3(0f, 0f, 700f / 1.943844f);
			EngineHost.Frame();
			Assert.Equal(100.0, platform.Reports["achievement.speedofsound"]);
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void ACrashExplodesTheAirplaneAndStopsItsPowerupAndARetryPutsItTogether(bool water)
		{
			// The checkpoint sits at (0, 100, 0), the height Climb uses, so reaching it saves that
			// position and Retry puts the airplane back there.
			LevelScene scene = Fly(prefab =>
			{
				AddPowerup<SmokePowerup>(prefab);
				((LotteryRewardData)Resources.Load("LotterySmoke")).Award();
			}, (s, parent) =>
			{
				MissionTests.Gate(s, parent);
				new GameObject("Checkpoint").AddComponent<CheckpointTrigger>().transform.position = new Vector3(0f, 100f, 0f);
			});
			Airplane airplane = scene.Airplane;
			Climb(airplane);
			UnityEngine.Object.FindObjectOfType<CheckpointTrigger>().SendMessage("OnTriggerEnter", scene.Body);
			scene.Hud.PowerUpButtonPressed();
			GameObject smoke = airplane.transform.Find("SmokePowerup").gameObject;
			Assert.True(smoke.activeSelf);
			GameObject visual = (GameObject)LevelScene.Get(airplane, "_visual");
			GameObject ground = ((Exploder)LevelScene.Get(airplane, "_groundExploder")).gameObject;
			GameObject sea = ((Exploder)LevelScene.Get(airplane, "_waterExploder")).gameObject;
			Assert.True(visual.activeSelf && !ground.activeSelf && !sea.activeSelf);

			GameObject hit = new GameObject("Hit");
			hit.layer = water ? Airplane.WaterLayer : 0;
			// Which explosion shows depends on the layer of the object hit: the water layer shows
			// the water exploder, any other layer the ground one.
			airplane.SendMessage("OnCollisionEnter", new Collision(hit.AddComponent<BoxCollider>(), new[] { new ContactPoint(Vector3.zero, Vector3.up, scene.Body, hit.collider) }));
			Assert.Equal(Airplane.State.Crashed, airplane.GetCurrentState());
			Assert.False(visual.activeSelf);
			Assert.Equal(!water, ground.activeSelf);
			Assert.Equal(water, sea.activeSelf);
			Assert.False(airplane.EnginesEnabled);
			Assert.False(smoke.activeSelf);
			// After 2.5 simulated seconds the fail screen is showing.
			EngineHost.RunSeconds(2.5f);
			Assert.True(scene.FailScreen.gameObject.activeSelf);

			scene.FailScreen.RetryMission();
			Assert.True(visual.activeSelf && !ground.activeSelf && !sea.activeSelf);
			Assert.True(airplane.EnginesEnabled);
			Assert.Equal(new Vector3(0f, 100f, 0f), airplane.transform.position);
		}
	
		/// <summary>
		/// Makes a powerup without an airplane and calls Reset on it, so its timing can be checked
		/// alone through Toggle and state changes.
		/// </summary>
		static T Powerup<T>() where T : Powerup
		{
			GameObject go = new GameObject(typeof(T).Name);
			new GameObject("Particles").AddComponent<ParticleSystem>().transform.parent = go.transform;
			T powerup = go.AddComponent<T>();
			powerup.Reset();
			return powerup;
		}

		/// <summary>
		/// Reads the first ParticleSystem, including inactive ones, so this works after the powerup
		/// has hidden itself.
		/// </summary>
		static bool Emitting(Powerup powerup)
		{
			return powerup.GetComponentsInChildren<ParticleSystem>(true)[0].enableEmission;
		}

		[Fact]
		public void EachPowerupRunsItsCourseOnlyInFlightAndFollowsTheAirplanesState()
		{
			EngineHost.Reset();
			WaterPowerup water = Powerup<WaterPowerup>();
			water.Toggle(Airplane.State.Landed);
			Assert.False(water.gameObject.activeSelf);
			water.Toggle(Airplane.State.Flying);
			// Water emits until between 3.9 and 4.1 s, then stays active without emitting and is
			// gone by 5.6 s.
			EngineHost.RunSeconds(3.9f);
			Assert.True(water.gameObject.activeSelf && Emitting(water));
			EngineHost.RunSeconds(0.2f);
			Assert.True(water.gameObject.activeSelf && !Emitting(water));
			EngineHost.RunSeconds(1.5f);
			Assert.False(water.gameObject.activeSelf);

			FlarePowerup flare = Powerup<FlarePowerup>();
			flare.Toggle(Airplane.State.Flying);
			EngineHost.RunSeconds(4.1f);
			Assert.True(flare.gameObject.activeSelf && !Emitting(flare));
			EngineHost.RunSeconds(0.5f);
			Assert.False(flare.gameObject.activeSelf);

			DropPowerup drop = Powerup<DropPowerup>();
			LevelScene.Set(drop, "_dropAnchor", new GameObject("Anchor").transform);
			LevelScene.Set(drop, "_dropObjects", new List<DropObject> { EngineHost.CreatePrefab("Cargo").AddComponent<DropObject>() });
			// Two toggles in flight still drop one cargo object, and the powerup is hidden by 3.6
			// s.
			drop.Toggle(Airplane.State.Flying);
			drop.Toggle(Airplane.State.Flying);
			EngineHost.RunSeconds(1f);
			Assert.Single(UnityEngine.Object.FindObjectsOfType<DropObject>());
			EngineHost.RunSeconds(2.6f);
			Assert.False(drop.gameObject.activeSelf);

			SmokePowerup smoke = Powerup<SmokePowerup>();
			// Three quick toggles leave the smoke hidden 0.6 s later. A change to Landing, a
			// pause, or a crash each turns it off, and a resume brings it back emitting.
			smoke.Toggle(Airplane.State.Flying);
			smoke.Toggle(Airplane.State.Flying);
			smoke.Toggle(Airplane.State.Flying);
			EngineHost.RunSeconds(0.6f);
			Assert.False(smoke.gameObject.activeSelf);
			smoke.Toggle(Airplane.State.Flying);
			smoke.OnAirplaneStateChange(Airplane.State.Flying, Airplane.State.Landing);
			EngineHost.RunSeconds(0.6f);
			Assert.False(smoke.gameObject.activeSelf);
			smoke.Toggle(Airplane.State.Flying);
			smoke.OnPause();
			EngineHost.RunSeconds(0.6f);
			Assert.False(smoke.gameObject.activeSelf);
			smoke.OnResume();
			Assert.True(smoke.gameObject.activeSelf && Emitting(smoke));
			smoke.OnAirplaneStateChange(Airplane.State.Flying, Airplane.State.Crashed);
			Assert.False(smoke.gameObject.activeSelf);
			smoke.Toggle(Airplane.State.Flying);
			Assert.True(smoke.gameObject.activeSelf);
			smoke.OnPause();
			EngineHost.RunSeconds(0.2f);
			smoke.OnResume();
			EngineHost.RunSeconds(0.6f);
			Assert.True(smoke.gameObject.activeSelf && Emitting(smoke));
			// A toggle made while paused leaves the smoke hidden; the next toggle shows it
			// emitting.
			smoke.OnPause();
			EngineHost.RunSeconds(0.6f);
			smoke.Toggle(Airplane.State.Flying);
			Assert.False(smoke.gameObject.activeSelf);
			smoke.Toggle(Airplane.State.Flying);
			Assert.True(smoke.gameObject.activeSelf && Emitting(smoke));
		}

		[Fact]
		public void TheControllersMapTiltKeysAndTheHudRudderOntoTheControlSurfacesAndTheNoseWheel()
		{
			LevelScene scene = Fly();
			Airplane airplane = scene.Airplane;
			Func<string, float> axis = name => airplane.transform.Find(name).GetComponent<ControlSurface>().Controller.GetAxis();
			InputController wheel = airplane.transform.Find("NoseWheel").GetComponent<SteerableNosewheel>().Controller;
			Action<float, float, float, float> expect = (aileron, elevator, rudder, steer) =>
			{
				EngineHost.Frame();
				Assert.Equal(aileron, axis("Aileron"), 3);
				Assert.Equal(elevator, axis("Elevator"), 3);
				Assert.Equal(rudder, axis("Rudder"), 3);
				Assert.Equal(steer, wheel.GetAxis(), 3);
			};
			// Calibrated at hold, so only the offsets added below count.
			Vector3 hold = new Vector3(-1f, 0f, 0f);
			Input.acceleration = hold;
			airplane.GetComponent<AirplaneController>().Calibrate();
			Input.acceleration = hold + new Vector3(0f, -0.04f, 0.04f);
			// Arcade scheme: a ±0.04 offset is ignored. At 0.225 the aileron is 0.25, the elevator
			// has the opposite sign, the rudder is half the aileron and the nose wheel follows the
			// aileron. At 0.6 every axis reaches its limit and the rudder reaches −0.5.
			expect(0f, 0f, 0f, 0f);
			Input.acceleration = hold + new Vector3(0f, -0.225f, 0.225f);
			expect(0.25f, -0.25f, 0.125f, 0.25f);
			Input.acceleration = hold + new Vector3(0f, 0.6f, -0.6f);
			expect(-1f, 1f, -0.5f, -1f);
			airplane.GetComponent<AirplaneController>().Pause();
			Input.acceleration = hold;
			// While paused the axes keep their last values even though the tilt went back to
			// neutral; resuming reads the current tilt again.
			expect(-1f, 1f, -0.5f, -1f);
			airplane.GetComponent<AirplaneController>().Resume();
			expect(0f, 0f, 0f, 0f);

			scene.PauseScreen.SetControlSimulation();
			EngineHost.Frame();
			Input.acceleration = hold + new Vector3(0f, -0.225f, 0.225f);
			// Under simulation the same tilt gives twice the arcade deflection, and the rudder no
			// longer follows the tilt.
			expect(0.5f, -0.5f, 0f, 0.5f);
			((UIProgressBar)LevelScene.Get(scene.Hud, "_rudderBar")).value = 0.9f;
			scene.Hud.RudderChanged();
			// The rudder bar runs 0 to 1 and maps to −1 to 1: 2·0.9 − 1 = 0.8. The nose wheel now
			// follows the rudder.
			expect(0.5f, -0.5f, 0.8f, 0.8f);

			KeyboardAirplaneController keyboard = UnityEngine.Object.FindObjectOfType<AirplaneSpawner>().SetControlType<KeyboardAirplaneController>(airplane);
			EngineHost.Frame();
			Input.SetAxis("Horizontal", -1f);
			Input.SetAxis("Vertical", 0.5f);
			keyboard.SetRudder(0.2f);
			// With keyboard control, Horizontal drives the aileron and the nose wheel, Vertical
			// drives the elevator, and SetRudder sets the rudder.
			expect(-1f, 0.5f, 0.2f, -1f);
		}

		[Fact]
		public void TheInstrumentNeedlesTurnInProportionWithinTheirRangeAndAlertBelowCruiseSpeedAloft()
		{
			LevelScene scene = Fly();
			HudInstrumentNeedle needle = (HudInstrumentNeedle)LevelScene.Get(scene.Hud, "_airSpeedKnotsNeedle");
			LevelScene.Set(needle, "_maxValue", 200f);
			LevelScene.Set(needle, "_maxAngleDegrees", -270f);
			needle.transform.localRotation = Quaternion.Euler(0f, 0f, 10f);
			// Range 0–200 over −270°, starting at 10°. The angle is 10 − 270·value/200: 100 gives
			// −125, which reads back as 235.
			needle.Init();
			SpeedHelper cruise = (SpeedHelper)LevelScene.Get(needle, "_cruiseSpeed");
			Assert.Equal(54f, cruise.transform.localEulerAngles.z, 2);
			Assert.Equal(0.3f, ((UISprite)LevelScene.Get(cruise, "_sprite")).fillAmount, 3);

			TweenAlpha alert = (TweenAlpha)LevelScene.Get(needle, "_alertTween");
			needle.SetNeedleValue(100f, 50f);
			Assert.Equal(235f, needle.transform.localEulerAngles.z, 2);
			Assert.False(alert.enabled);
			needle.SetNeedleValue(500f, 50f);
			// 500 is clamped to 200, giving 10 − 270 = −260, which reads as 100; −5 is clamped to
			// 0 and reads 10.
			Assert.Equal(100f, needle.transform.localEulerAngles.z, 2);
			needle.SetNeedleValue(-5f, 5f);
			Assert.Equal(10f, needle.transform.localEulerAngles.z, 2);
			// With 5 as the second argument even a speed below cruise raises no alert. At 50, a
			// speed of 30 alerts and 60 clears the alert.
			Assert.False(alert.enabled);
			needle.SetNeedleValue(30f, 50f);
			Assert.True(alert.enabled);
			needle.SetNeedleValue(60f, 50f);
			Assert.False(alert.enabled);
		}
	}
}
