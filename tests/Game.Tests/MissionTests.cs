/*
 * Builds the objects of a mission scene and the airplane prefab in code, then plays the game
 * through whole missions: start, objectives, rewards, failure, retry, pause, tutorial tips, each
 * objective kind and moving world objects. LevelScene.Build registers a callback through
 * EngineHost.AddSceneContent under the level's scene name, so the objects appear only when
 * App.PlayLevel loads that scene, and again on every reload. RegisterAirplane puts the prefab
 * under the key the spawner asks for. Set, Get and Fill read and write the private serialized
 * fields the editor would set. Each test calls FirstMission before Play, so the user data and the
 * prefab exist before the scene loads; it then steps frames with EngineHost and checks the
 * resulting state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Framework;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The objects a mission scene and the airplane prefab hold, as the editor would build them.
	class LevelScene
	{
		/// <summary>
		/// DeclaredOnly makes each GetField see only fields declared on that exact type, so Set,
		/// Get and Fill walk BaseType themselves. That walk also finds private fields of base
		/// classes, which a single lookup on the derived type would miss.
		/// </summary>
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>
		/// These are assigned by Build's callback when the scene loads, not by Build itself, so
		/// they are null until then. They are reassigned on each reload. Mission stays null when
		/// freeFlight is set, and FreeFlight stays null otherwise.
		/// </summary>
		public LevelController Level;
		public MissionController Mission;
		public FreeFlightController FreeFlight;
		public HudScreen Hud;
		public PauseScreen PauseScreen;
		public MissionCompleteScreen CompleteScreen;
		public MissionFailScreen FailScreen;
		public CheckpointController Checkpoints;
		public MapBounds Bounds;
		/// <summary>
		/// Holds the objectives in the order AddObjective was called. Tests index into it, so index
		/// 0 is the first objective. It is cleared on every scene load.
		/// </summary>
		public List<MissionObjective> Objectives = new List<MissionObjective>();
		/// <summary>
		/// Looked up on each access rather than cached, so it returns whichever airplane the
		/// current scene load spawned.
		/// </summary>
		public Airplane Airplane { get { return UnityEngine.Object.FindObjectOfType<Airplane>(); } }
		/// <summary>
		/// This is the "Body" box collider that RegisterAirplane adds. Tests pass it to
		/// OnTriggerEnter as the airplane's collider.
		/// </summary>
		public Collider Body { get { return Airplane.transform.Find("Body").collider; } }

		/// <summary>
		/// Starts at the runtime type and moves to base types, so the most derived declaration wins
		/// when a name is shadowed. A name that no type declares throws ArgumentException with that
		/// name, so a misspelt field fails the test instead of doing nothing.
		/// </summary>
		public static void Set(object target, string field, object value)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, Fields);
				if (f != null)
				{
					f.SetValue(target, value);
					return;
				}
			}
			throw new ArgumentException(field);
		}

		/// <summary>
		/// The cast throws InvalidCastException when the field holds another type. A null field
		/// gives null for a reference-type T.
		/// </summary>
		public static T Get<T>(object target, string field)
		{
			return (T)Get(target, field);
		}

		/// <summary>
		/// Uses the same base-type walk and ArgumentException as Set.
		/// </summary>
		public static object Get(object target, string field)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, Fields);
				if (f != null)
				{
					return f.GetValue(target);
				}
			}
			throw new ArgumentException(field);
		}

		// Gives each unset serialized object field of the component a child holding what it names (and fills that child's own, one level down).
		public static T Fill<T>(T component, int depth = 1, params string[] keep) where T : Component
		{
			// Stops at the first type from the engine's own assembly, so only fields of game
			// classes are filled, not those of MonoBehaviour or Component.
			for (Type t = component.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					// Skips names in keep, fields that already hold a value (so anything Set wrote
					// before Fill survives), and fields that are neither public nor marked
					// SerializeField.
					if (keep.Contains(f.Name) || f.GetValue(component) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField))))
					{
						continue;
					}
					Type type = f.FieldType;
					if (type == typeof(string))
					{
						// A field whose name contains "Format" gets "{0}", so formatting it with
						// one argument works. Every other string gets "".
						f.SetValue(component, f.Name.Contains("Format") ? "{0}" : "");
						continue;
					}
					if (type.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(type.GetElementType()))
					{
						// Arrays of engine objects get a zero-length array of the element type, so
						// code looping over them sees no elements. Arrays of other types are left
						// null by the check below.
						f.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
						continue;
					}
					// Only GameObject and Component fields go on to get a child object. Every
					// other field type keeps its default.
					if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
					{
						continue;
					}
					// The child is named after the field and parented under the component, so it
					// moves and is destroyed with it.
					GameObject child = new GameObject(f.Name);
					child.transform.parent = component.transform;
					if (type == typeof(GameObject))
					{
						f.SetValue(component, child);
						continue;
					}
					if (type.IsAbstract)
					{
						// An abstract field type is replaced by the first concrete type in its own
						// assembly that derives from it, in GetTypes order. First throws
						// InvalidOperationException when no such type exists.
						type = type.Assembly.GetTypes().First(c => type.IsAssignableFrom(c) && !c.IsAbstract);
					}
					// AddComponent cannot add a Transform, because every GameObject already has
					// one, so the child's own transform is used.
					Component part = type == typeof(Transform) ? child.transform : child.AddComponent(type);
					f.SetValue(component, part);
					// Each level down lowers depth by one. Fill(screen, 3) fills the screen, its
					// children, their children and one more level, which is four levels of fields
					// in all. Depth 0 fills only the component's own fields. Transforms are never
					// filled, and the recursive call passes no keep list.
					if (depth > 0 && !(part is Transform))
					{
						Fill(part, depth - 1);
					}
				}
			}
			return component;
		}

		/// <summary>
		/// With a null parent the new object stays at the scene root.
		/// </summary>
		public static T Add<T>(string name, Transform parent = null) where T : Component
		{
			GameObject go = new GameObject(name);
			if (parent != null)
			{
				go.transform.parent = parent;
			}
			return go.AddComponent<T>();
		}

		// The airplane prefab registered under the airplane's bundle asset name.
		public static GameObject RegisterAirplane(AirplaneData data)
		{
			// The "__" prefix plus the resource name is the same key passed to
			// AssetBundle.RegisterAsset below. The first test expects the spawned clone to carry
			// that name followed by "(Clone)".
			GameObject prefab = EngineHost.CreatePrefab("__" + data.AirplaneResourceName);
			prefab.AddComponent<Rigidbody>().mass = 1000f;
			prefab.AddComponent<AudioSource>();
			prefab.AddComponent<Aircraft>();
			prefab.AddComponent<LandingGear>();
			Add<Engine>("Engine", prefab.transform);
			Add<SteerableNosewheel>("NoseWheel", prefab.transform);
			Add<WheelBrake>("Brake", prefab.transform);
			// The body collider gets its tag and layer here, because Fill never sets tags or
			// layers.
			BoxCollider body = Add<BoxCollider>("Body", prefab.transform);
			body.tag = "AirplaneBody";
			body.gameObject.layer = 8;
			AircraftCamera chase = Add<AircraftCamera>("ChaseCamera", prefab.transform);
			chase.gameObject.AddComponent<Camera>();
			Airplane airplane = prefab.AddComponent<Airplane>();
			// These are set as one-element arrays before Fill runs, because Fill skips fields that
			// already hold a value and would otherwise leave empty arrays.
			Set(airplane, "_aileronsControlSurface", new[] { Add<ControlSurface>("Aileron", prefab.transform) });
			Set(airplane, "_elevatorsControlSurface", new[] { Add<ControlSurface>("Elevator", prefab.transform) });
			Set(airplane, "_ruddersControlSurface", new[] { Add<ControlSurface>("Rudder", prefab.transform) });
			Set(prefab.transform.Find("Aileron").GetComponent<ControlSurface>(), "_axis", ControlSurface.Axis.Roll);
			Set(prefab.transform.Find("Rudder").GetComponent<ControlSurface>(), "_axis", ControlSurface.Axis.Yaw);
			// Sets a g-force value of 8 for a crash.
			Set(airplane, "_maxGForceCrash", 8f);
			// Depth 0 gives each remaining field a bare child without filling that child's fields.
			// The four kept names stay null.
			Fill(airplane, 0, "_powerUp", "_rotateBasedOnSpeed", "_dropGateToggle", "_config");
			AssetBundle.RegisterAsset("__" + data.AirplaneResourceName, prefab);
			return prefab;
		}

		// Adds the scene's content: the level controller with its screens, the mission with the objectives `objectives` adds, the spawner, bounds and the camera.
		public static LevelScene Build(string sceneName, Action<LevelScene, Transform> objectives, Action<LevelScene> tips = null, bool freeFlight = false)
		{
			LevelScene scene = new LevelScene();
			// The lambda runs when the scene loads, and again on every reload, such as
			// RestartMission. It writes into the same LevelScene each time, so a test holding the
			// returned object always sees the current load's components.
			EngineHost.AddSceneContent(sceneName, () =>
			{
				// Without this the list would keep destroyed objectives from the previous load,
				// and indexes would point at them after a restart.
				scene.Objectives.Clear();
				Camera camera = Add<Camera>("Main Camera");
				camera.tag = "MainCamera";
				Add<AirplaneSpawner>("AirplaneSpawner");
				BoxCollider ground = Add<BoxCollider>("Ground");
				// The box is 1 unit tall and centred at -0.5, so its top face lies at y = 0.
				ground.size = new Vector3(50000f, 1f, 50000f);
				ground.center = new Vector3(0f, -0.5f, 0f);
				scene.Bounds = Add<MapBounds>("MapBounds");
				// Bounds of 20000 by 6000 by 20000 around the origin reach ±10000 on x. The
				// out-of-bounds test moves the airplane to x = 15000, which lies outside them.
				Set(scene.Bounds, "_mapBounds", new Bounds(Vector3.zero, new Vector3(20000f, 6000f, 20000f)));
				if (freeFlight)
				{
					scene.FreeFlight = Add<FreeFlightController>("FreeFlightController");
					Set(scene.FreeFlight, "_mapsLightSceneName", new[] { sceneName + "Light" });
					Set(scene.FreeFlight, "_mapSceneName", sceneName + "Map");
					Set(scene.FreeFlight, "_baseSceneName", sceneName + "Base");
					Set(scene.FreeFlight, "_overviewCameraPosition", new GameObject("Overview").transform);
					Set(scene.FreeFlight, "_missionSpots", new List<MissionSpot>());
					// The objectives callback receives the controller's transform, so the
					// objectives it adds become children of the controller.
					objectives(scene, scene.FreeFlight.transform);
				}
				else
				{
					scene.Mission = Add<MissionController>("MissionController");
					Set(scene.Mission, "_mapLightSceneName", sceneName + "Light");
					Set(scene.Mission, "_mapSceneName", sceneName + "Map");
					Set(scene.Mission, "_baseSceneName", sceneName + "Base");
					Transform spawn = new GameObject("SpawnPoint").transform;
					spawn.position = new Vector3(0f, 0f, 0f);
					Set(scene.Mission, "_airplaneSpawnPoint", spawn);
					Set(scene.Mission, "_overviewCameraPosition", new GameObject("Overview").transform);
					// The callback fills scene.Objectives through AddObjective, and the next line
					// copies that list to the mission in the same order.
					objectives(scene, scene.Mission.transform);
					scene.Mission.Objectives.AddRange(scene.Objectives);
				}
				UIRoot root = Add<UIRoot>("UI Root");
				scene.Level = Add<LevelController>("LevelController");
				scene.Level.gameObject.AddComponent<AudioSource>();
				scene.Checkpoints = Add<CheckpointController>("Checkpoints");
				Set(scene.Level, "_checkpointController", scene.Checkpoints);
				// Each LevelController field whose type is a UIScreen, the radio controller or one
				// of the two warnings gets its own child under UI Root, filled three levels down.
				// Only the radio controller stays active, so every screen and warning starts
				// hidden.
				foreach (FieldInfo f in typeof(LevelController).GetFields(Fields).Where(f => typeof(UIScreen).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(RadioMsgController) || f.FieldType == typeof(WarningOutOfBounds) || f.FieldType == typeof(WarningMaxAltitude)))
				{
					Component screen = Add<Transform>(f.Name, root.transform).gameObject.AddComponent(f.FieldType);
					f.SetValue(scene.Level, Fill(screen, 3));
					screen.gameObject.AddComponent<AudioSource>();
					screen.gameObject.SetActive(f.FieldType == typeof(RadioMsgController));
				}
				// Runs after the screens are assigned, so Fill skips them as already set and fills
				// only the remaining fields.
				Fill(scene.Level, 0);
				scene.Hud = (HudScreen)Get(scene.Level, "_hudScreen");
				scene.PauseScreen = (PauseScreen)Get(scene.Level, "_pauseScreen");
				scene.CompleteScreen = (MissionCompleteScreen)Get(scene.Level, "_missionCompleteScreen");
				scene.FailScreen = (MissionFailScreen)Get(scene.Level, "_missionFailScreen");
				// Searches inactive children too, because the screens were deactivated above.
				// Indexing [0] throws when no radar controller was created.
				RadarUIController radar = root.GetComponentsInChildren<RadarUIController>(true)[0];
				((GameObject)Get(radar, "_radarIcon")).AddComponent<UISprite>();
				((GameObject)Get(scene.CompleteScreen, "_xpBackgroundBar")).AddComponent<UISprite>();
				// Also includes inactive objects, so every animated text under the hidden screens
				// gets a UILabel.
				foreach (AnimatedNumericalText text in root.GetComponentsInChildren<AnimatedNumericalText>(true))
				{
					text.gameObject.AddComponent<UILabel>();
				}
				foreach (string star in new[] { "_star1", "_star2", "_star3" })
				{
					((Component)Get(scene.CompleteScreen, star)).gameObject.AddComponent<AudioSource>();
				}
				// The tips callback runs last, after every other object of the scene exists.
				Add<TipSystemManager>("Tips");
				if (tips != null)
				{
					tips(scene);
				}
			});
			// Returns before the scene loads, so every field except Objectives is still null at
			// this point.
			return scene;
		}

		/// <summary>
		/// The objective gets an empty radio message list and is appended to Objectives in call
		/// order. The first test expects the second objective added to report Number 1.
		/// </summary>
		public T AddObjective<T>(Transform parent, string name, Vector3 position) where T : MissionObjective
		{
			T objective = Add<T>(name, parent);
			objective.transform.position = position;
			Set(objective, "_radioMessages", new List<RadioMsg>());
			Objectives.Add(objective);
			return objective;
		}
	}

	public class MissionTests : IDisposable
	{
		/// <summary>
		/// xUnit creates a new instance for each test and calls Dispose after it, so the player
		/// quits between tests.
		/// </summary>
		public void Dispose()
		{
			Player.Boot.Quit();
		}

		/// <summary>
		/// Boots in a new folder, then steps frames until the selected airplane is ready and no
		/// scene change is running. Registering the prefab only after that uses the loaded
		/// airplane's resource name. Returns the first level of the first region.
		/// </summary>
		internal static LevelData FirstMission()
		{
			ServerTestSupport.BootInNewFolder();
			Assert.True(ServerTestSupport.RunFramesUntil(() => App.User.SelectedAirplane.IsReady && !AutoLoadSingleton<App>.Instance.ChangingScene));
			LevelScene.RegisterAirplane(App.User.SelectedAirplane);
			return App.User.Regions[0][0];
		}

		/// <summary>
		/// Build runs before PlayLevel, so the content callback is already registered when the
		/// scene loads. Play then waits up to 20 frames for the first objective to become active.
		/// </summary>
		internal static LevelScene Play(LevelData level, Action<LevelScene, Transform> objectives, Action<LevelScene> tips = null)
		{
			LevelScene scene = LevelScene.Build(level.SceneName, objectives, tips);
			App.User.Regions.SelectedLevel = level;
			App.PlayLevel(level);
			Assert.True(ServerTestSupport.RunFramesUntil(() => scene.Objectives.Count > 0 && scene.Objectives[0].Active, 20));
			return scene;
		}

		[Fact]
		public void StartAMissionSpawnsTheSelectedAirplaneAndStartsTheFirstObjective()
		{
			LevelData level = FirstMission();
			// With arcade control off, the test expects a SimulationAirplaneController on the
			// airplane and no ArcadeAirplaneController.
			App.User.ControlTypeArcade = false;
			LevelScene scene = Play(level, (s, parent) =>
			{
				s.AddObjective<AltitudeMissionObjective>(parent, "Climb", new Vector3(0f, 0f, 500f));
				s.AddObjective<SpeedMissionObjective>(parent, "Speed", Vector3.zero);
			});

			Assert.Equal(level.SceneName, Application.loadedLevelName);
			Assert.Same(level, App.LastPlayedLevel.Level);
			Airplane airplane = scene.Airplane;
			Assert.NotNull(airplane);
			Assert.Equal("__Airplane1(Clone)", airplane.name);
			Assert.True(airplane.EnginesEnabled);
			Assert.NotNull(airplane.GetComponent<SimulationAirplaneController>());
			Assert.Null(airplane.GetComponent<ArcadeAirplaneController>());
			// Only the first objective is active at the start.
			Assert.False(scene.Objectives[1].Active);
			Assert.Equal(1, scene.Objectives[1].Number);
			Assert.True(scene.Hud.gameObject.activeSelf);
		}

		/// <summary>
		/// The gate sits at z = 300 and accepts the Landed and Flying states, so tests can pass it
		/// by sending OnTriggerEnter while the airplane is still parked.
		/// </summary>
		internal static void Gate(LevelScene s, Transform parent)
		{
			TriggerMissionObjective gate = s.AddObjective<TriggerMissionObjective>(parent, "Gate", new Vector3(0f, 0f, 300f));
			LevelScene.Set(gate, "_airplaneStates", new[] { Airplane.State.Landed, Airplane.State.Flying });
		}

		/// <summary>
		/// Sends the airplane a Collision with the ground whose contact point names the body
		/// collider. It then runs 2.5 seconds so the fail flow has time to show its screen.
		/// </summary>
		internal static void Crash(LevelScene scene)
		{
			Collider ground = GameObject.Find("Ground").collider;
			scene.Airplane.SendMessage("OnCollisionEnter", new Collision(ground, new[] { new ContactPoint(Vector3.zero, Vector3.up, scene.Body, ground) }));
			EngineHost.RunSeconds(2.5f);
		}

		[Fact]
		public void ObjectivesCompleteInTurnAndTheLastCompletesTheMission()
		{
			LevelScene scene = Play(FirstMission(), (s, parent) =>
			{
				Gate(s, parent);
				LevelScene.Set(s.AddObjective<AltitudeMissionObjective>(parent, "Climb", Vector3.zero), "_targetAltitude", 100f);
				DropMissionObjective drop = s.AddObjective<DropMissionObjective>(parent, "Drop", Vector3.zero);
				drop.gameObject.AddComponent<CapsuleCollider>().radius = 100f;
				LevelScene.Set(drop, "_dropObject", EngineHost.CreatePrefab("Cargo").AddComponent<DropObject>());
				LevelScene.Set(drop, "_numberOfObjects", 1);
			});
			// One second lets the airplane settle into the Landed state that the next line checks.
			EngineHost.RunSeconds(1f);
			Assert.Equal(Airplane.State.Landed, scene.Airplane.GetCurrentState());

			scene.Objectives[0].SendMessage("OnTriggerEnter", scene.Body);
			Assert.True(scene.Objectives[0].Completed);
			Assert.True(scene.Objectives[1].Active);
			EngineHost.Frame();
			Assert.False(scene.Objectives[1].Completed);
			// Moves the airplane to 150, above the climb objective's target of 100, so the next
			// frame completes that objective.
			scene.Airplane.transform.position = new Vector3(0f, 150f, 0f);
			EngineHost.Frame();
			Assert.True(scene.Objectives[1].Completed);
			Assert.True(scene.Objectives[2].Active);
			// Entering the drop zone shows the HUD drop button. Dropping spawns a clone of the
			// Cargo prefab, hides the button and, because this is the last objective, opens the
			// complete screen.
			scene.Objectives[2].SendMessage("OnTriggerEnter", scene.Body);
			GameObject dropButton = ((UIButton)LevelScene.Get(scene.Hud, "_dropButton")).gameObject;
			Assert.True(dropButton.activeSelf);
			Assert.False(scene.CompleteScreen.gameObject.activeSelf);
			scene.Hud.Drop();
			EngineHost.Frame();
			Assert.NotNull(GameObject.Find("Cargo(Clone)"));
			Assert.False(dropButton.activeSelf);
			Assert.True(scene.CompleteScreen.gameObject.activeSelf);
		}

		[Fact]
		public void WinningTheLastMissionOfARegionGivesStarsRewardsUnlocksTheNextRegionAndSaves()
		{
			FirstMission();
			// The fifth mission of the first region, which the test name treats as the region's
			// last.
			MissionData mission = (MissionData)App.User.Regions[0][4];
			int coins = App.User.SoftCurrency;
			int xp = App.User.XP;
			LevelScene scene = Play(mission, (s, parent) =>
			{
				Gate(s, parent);
				new GameObject("Star").AddComponent<CollectableStar>();
			});
			EngineHost.RunSeconds(1f);
			// Adds the gold reward of any level-up during the win to the expected coin total
			// before the compare below.
			App.User.EventLevelUP += level => coins += App.User.GoldReward;
			CollectableStar star = UnityEngine.Object.FindObjectOfType<CollectableStar>();
			// The same star is entered twice. The check below expects three stars for the mission.
			star.SendMessage("OnTriggerEnter", scene.Body);
			star.SendMessage("OnTriggerEnter", scene.Body);
			scene.Objectives[0].SendMessage("OnTriggerEnter", scene.Body);

			Assert.True(scene.CompleteScreen.gameObject.activeSelf);
			Assert.Equal(3, mission.NumberOfStars);
			Assert.True(mission.IsCompleted);
			Assert.Equal(coins + 50 + 50 + 100 + 100, App.User.SoftCurrency);
			Assert.Equal(xp + 100, App.User.XP);
			Assert.True(App.User.Regions[1].IsUnlocked);
			// The win is expected to count one one-time offer in PlayerPrefs and to write a
			// savegame file.
			Assert.Equal(1, PlayerPrefs.GetInt("OneTimeOfferCount"));
			Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "savegame")));

			scene.CompleteScreen.Continue();
			Assert.True(ServerTestSupport.RunFramesUntil(() => Application.loadedLevelName == "RegionSelect"));
			Assert.Same(App.User.Regions.Top, App.InitialRegion);
		}

		[Fact]
		public void ACrashShowsTheFailScreenWithItsCauseAndContinueLeavesTheMission()
		{
			LevelScene scene = Play(FirstMission(), Gate);
			Crash(scene);

			Assert.Equal(Airplane.State.Crashed, scene.Airplane.GetCurrentState());
			Assert.True(scene.FailScreen.gameObject.activeSelf);
			Assert.Equal(Localization.Get("MissionFailCauseCrash"), ((UILabel)LevelScene.Get(scene.FailScreen, "_causeLabel")).text);
			// The retry group stays hidden here because no checkpoint was passed in this mission.
			Assert.False(((GameObject)LevelScene.Get(scene.FailScreen, "_retryGroup")).activeSelf);
			Assert.False(scene.Hud.gameObject.activeSelf);

			scene.FailScreen.Continue();
			Assert.True(ServerTestSupport.RunFramesUntil(() => Application.loadedLevelName == "RegionSelect"));
		}

		[Theory]
		[InlineData("MissionFailCauseOutOfTime")]
		[InlineData("MissionFailOutOfBounds")]
		[InlineData("MissionFailMaxAltitude")]
		public void TheMissionLimitsWarnThenFail(string cause)
		{
			LevelScene scene = Play(FirstMission(), (s, parent) =>
			{
				Gate(s, parent);
				// The time case sets a 30-second limit. The other two cases set a 500 altitude
				// limit.
				LevelScene.Set(s.Mission, cause == "MissionFailCauseOutOfTime" ? "_timeSeconds" : "_maxAllowedAltitude", cause == "MissionFailCauseOutOfTime" ? 30f : 500f);
			});
			UIScreen warning = cause == "MissionFailOutOfBounds" ? (UIScreen)LevelScene.Get(scene.Level, "_warningOutOfBounds") : (UIScreen)LevelScene.Get(scene.Level, "_warningMaxAltitude");
			// x = 15000 lies outside the ±10000 bounds, and y = 1000 is above the 500 altitude
			// limit.
			Vector3 away = cause == "MissionFailOutOfBounds" ? new Vector3(15000f, 0f, 0f) : new Vector3(0f, 1000f, 0f);
			// limit is the time after which the fail screen is expected. The test runs limit - 4
			// seconds without a failure, then 6 more with one. For out of bounds that is no
			// failure at 16 seconds and a failure by 22.
			float limit = cause == "MissionFailCauseOutOfTime" ? 30f : (cause == "MissionFailOutOfBounds" ? 20f : 10f);
			Rigidbody body = scene.Airplane.rigidbody;
			if (cause != "MissionFailCauseOutOfTime")
			{
				// Kinematic keeps physics from moving the airplane away from the positions the
				// test sets.
				body.isKinematic = true;
				scene.Airplane.transform.position = away;
				// The warning must appear within 3 seconds outside the limit and clear within 3
				// seconds of coming back.
				EngineHost.RunSeconds(3f);
				Assert.True(warning.gameObject.activeSelf);
				scene.Airplane.transform.position = Vector3.zero;
				EngineHost.RunSeconds(3f);
				Assert.False(warning.gameObject.activeSelf);
				scene.Airplane.transform.position = away;
			}
			EngineHost.RunSeconds(limit - 4f);
			Assert.False(scene.FailScreen.gameObject.activeSelf);
			EngineHost.RunSeconds(6f);
			Assert.True(scene.FailScreen.gameObject.activeSelf);
			Assert.Equal(Localization.Get(cause), ((UILabel)LevelScene.Get(scene.FailScreen, "_causeLabel")).text);
		}

		[Fact]
		public void RetryPutsTheAirplaneBackAtTheLastCheckpointAndCostsTheThirdStar()
		{
			LevelData level = FirstMission();
			LevelScene scene = Play(level, (s, parent) =>
			{
				Gate(s, parent);
				new GameObject("Checkpoint").AddComponent<CheckpointTrigger>().transform.position = new Vector3(0f, 0f, 100f);
			});
			CheckpointTrigger checkpoint = UnityEngine.Object.FindObjectOfType<CheckpointTrigger>();
			// Places the airplane at the checkpoint, so the checkpoint saves this position when
			// entered.
			scene.Airplane.transform.position = new Vector3(0f, 1.5f, 100f);
			checkpoint.SendMessage("OnTriggerEnter", scene.Body);
			// A checkpoint that has been passed deactivates itself.
			Assert.False(checkpoint.gameObject.activeSelf);
			Assert.True(scene.Checkpoints.HasCheckpoint());
			// Crashes away from the checkpoint, so the later position check shows that retry moved
			// the airplane back.
			scene.Airplane.transform.position = new Vector3(500f, 1.5f, 900f);
			Crash(scene);
			Assert.True(((GameObject)LevelScene.Get(scene.FailScreen, "_retryGroup")).activeSelf);

			scene.FailScreen.RetryMission();
			Assert.False(scene.FailScreen.gameObject.activeSelf);
			Assert.Equal(new Vector3(0f, 1.5f, 100f), scene.Airplane.transform.position);
			Assert.True(scene.Hud.gameObject.activeSelf);
			EngineHost.RunSeconds(1f);
			Assert.NotEqual(Airplane.State.Crashed, scene.Airplane.GetCurrentState());
			scene.Objectives[0].SendMessage("OnTriggerEnter", scene.Body);
			// After a retry, completing the only objective is expected to give one star.
			Assert.Equal(1, level.NumberOfStars);
		}

		[Fact]
		public void PauseFreezesTheFlightAndThePauseScreenResumesRestartsOrExits()
		{
			LevelData level = FirstMission();
			LevelScene scene = Play(level, Gate);
			scene.Hud.TogglePause();
			Assert.True(scene.PauseScreen.gameObject.activeSelf);
			Assert.False(scene.Hud.gameObject.activeSelf);
			// Pausing is expected to mute the AudioListener and make the airplane kinematic.
			// Resuming undoes both.
			Assert.Equal(0f, AudioListener.volume);
			Assert.True(scene.Airplane.rigidbody.isKinematic);

			scene.PauseScreen.TogglePause();
			Assert.False(scene.PauseScreen.gameObject.activeSelf);
			Assert.False(scene.Airplane.rigidbody.isKinematic);
			Assert.Equal(1f, AudioListener.volume);

			// Keeps a reference to the current controller. After the restart, the engine's == null
			// turns true once the old scene's objects are destroyed.
			LevelController first = scene.Level;
			scene.Hud.TogglePause();
			scene.PauseScreen.RestartMission();
			Assert.True(ServerTestSupport.RunFramesUntil(() => first == null && scene.Objectives[0].Active, 20));
			Assert.Equal(level.SceneName, Application.loadedLevelName);

			// scene.Hud and scene.PauseScreen now point at the reloaded scene's objects, because
			// the content callback reassigned them.
			scene.Hud.TogglePause();
			scene.PauseScreen.ExitMission();
			Assert.True(ServerTestSupport.RunFramesUntil(() => Application.loadedLevelName == "RegionSelect"));
			Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "savegame")));
		}

		[Fact]
		public void TheFirstMissionShowsTheTutorialTipsOnceAndUnlocksTheControlsStepByStep()
		{
			LevelScene scene = Play(FirstMission(), Gate, s =>
			{
				foreach (string tip in new[] { "HoldDevice", "Accelerate", "TiltToPull", "TiltSideways" })
				{
					// Each tip is created with its once flag set and its own panel object, named
					// by adding "Panel" to the tip name.
					ObjectEnablerTip enabler = new GameObject(tip).AddComponent<ObjectEnablerTip>();
					LevelScene.Set(enabler, "_nameId", tip);
					LevelScene.Set(enabler, "_once", true);
					LevelScene.Set(enabler, "_tipObject", new GameObject(tip + "Panel"));
				}
			});
			// GameObject.Find returns only active objects, so this is true while the tip's panel
			// is active.
			Func<string, bool> shown = tip => GameObject.Find(tip + "Panel") != null;
			Assert.True(shown("HoldDevice"));
			Assert.False(scene.Airplane.SteerEnabled);
			// After 4.5 seconds the first tip is expected to hide and record 1 under its name in
			// PlayerPrefs.
			EngineHost.RunSeconds(4.5f);
			Assert.False(shown("HoldDevice"));
			Assert.Equal(1, PlayerPrefs.GetInt("HoldDevice"));
			Assert.True(shown("Accelerate"));

			((UIProgressBar)LevelScene.Get(scene.Hud, "_throttleBar")).value = 1f;
			scene.Hud.ThrottleChanged();
			Assert.False(shown("Accelerate"));
			Assert.Equal(1, PlayerPrefs.GetInt("Accelerate"));
			scene.Airplane.rigidbody.isKinematic = true;
			// At z = 1100 the test expects steering to be enabled and the TiltSideways tip to
			// show.
			scene.Airplane.transform.position = new Vector3(0f, 0f, 1100f);
			EngineHost.RunSeconds(1.5f);
			Assert.True(scene.Airplane.SteerEnabled);
			Assert.True(shown("TiltSideways"));
		}

		/// <summary>
		/// The object stays inactive while its fields are filled and set, so the engine does not
		/// wake the component before setup. Activate and one frame then make it evaluate its
		/// condition.
		/// </summary>
		static T Objective<T>(string name, Action<T> setup = null) where T : MissionObjective
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			T objective = go.AddComponent<T>();
			LevelScene.Fill(objective, 0);
			if (setup != null)
			{
				setup(objective);
			}
			go.SetActive(true);
			objective.Activate();
			EngineHost.Frame();
			return objective;
		}

		[Fact]
		public void EachObjectiveKindCompletesOnItsConditionOnly()
		{
			LevelScene scene = Play(FirstMission(), Gate);
			EngineHost.RunSeconds(1f);
			Airplane airplane = scene.Airplane;
			Rigidbody body = airplane.rigidbody;

			SpeedMissionObjective speed = Objective<SpeedMissionObjective>("Speed", o => LevelScene.Set(o, "_targetSpeed", 100f));
			AirplaneStateMissionObjective stopped = Objective<AirplaneStateMissionObjective>("Stop", o =>
			{
				LevelScene.Set(o, "_airplaneStates", new[] { Airplane.State.Flying });
				LevelScene.Set(o, "_checkBySpeed", true);
			});
			EngineFailMissionObjective engineFail = Objective<EngineFailMissionObjective>("EngineFail", o => LevelScene.Set(o, "_timed", true));
			Assert.False(speed.Completed || stopped.Completed || engineFail.Completed);
			// Sets a velocity of 60 along z against a target speed of 100. The next frame is
			// expected to complete the speed objective.
			body.velocity = new Vector3(0f, 0f, 60f);
			EngineHost.Frame();
			Assert.True(speed.Completed);
			// Five seconds is expected to finish the timed engine failure and switch the engines
			// off.
			EngineHost.RunSeconds(5f);
			Assert.True(engineFail.Completed);
			Assert.False(airplane.EnginesEnabled);
			Assert.False(stopped.Completed);

			GameObject leader = new GameObject("Leader");
			// The follow objective is expected to complete when the leader's collider enters it,
			// not when the airplane body enters.
			leader.tag = "Finish";
			FollowTargetMissionObjective follow = Objective<FollowTargetMissionObjective>("Follow", o => LevelScene.Set(o, "_target", leader.transform));
			follow.SendMessage("OnTriggerEnter", scene.Body);
			Assert.False(follow.Completed);
			follow.SendMessage("OnTriggerEnter", leader.AddComponent<SphereCollider>());
			Assert.True(follow.Completed);

			body.isKinematic = true;
			airplane.transform.position = new Vector3(0f, 200f, 0f);
			// A 50-unit cube at the origin does not reach the airplane at y = 200, so the first 3
			// seconds must not complete the refuel objective or attach the cable.
			BoxCollider volume = new GameObject("Volume").AddComponent<BoxCollider>();
			volume.size = new Vector3(50f, 50f, 50f);
			IntersectingMissionObjective refuel = Objective<IntersectingMissionObjective>("Refuel", o =>
			{
				LevelScene.Set(o, "_object1", volume);
				LevelScene.Set(o, "_object2", airplane.transform);
				LevelScene.Set(o, "_timeNeeded", 2f);
				// Setup runs after Fill, so this nulls a field that Fill had just given a child.
				LevelScene.Set(o, "_peoplePassing", null);
			});
			EngineHost.RunSeconds(3f);
			Assert.False(refuel.Completed);
			Assert.False(((FuelCable)LevelScene.Get(refuel, "_cable")).Attach);
			// Once the volume covers the airplane, 1 second of the 2 needed gives progress near
			// 0.5. 1.5 more seconds makes 2.5, which is enough to complete the objective.
			volume.transform.position = airplane.transform.position;
			EngineHost.RunSeconds(1f);
			Assert.True(refuel.Intersecting);
			Assert.True(((FuelCable)LevelScene.Get(refuel, "_cable")).Attach);
			Assert.InRange(refuel.GetProgress(), 0.4f, 0.6f);
			EngineHost.RunSeconds(1.5f);
			Assert.True(refuel.Completed);
		}

		[Theory]
		[InlineData(5f, true)]
		[InlineData(25f, false)]
		public void AnAngleGatePassesWithinTenDegreesOfRollAndFailsTheMissionOtherwise(float roll, bool passes)
		{
			LevelScene scene = Play(FirstMission(), Gate);
			EngineHost.RunSeconds(1f);
			TriggerAngleMissionObjective gate = Objective<TriggerAngleMissionObjective>("AngleGate", o =>
			{
				LevelScene.Set(o, "_airplaneStates", new[] { Airplane.State.Landed });
				((GameObject)LevelScene.Get(o, "_arc")).AddComponent<MeshRenderer>();
			});
			// Rotates only the body collider's own transform, which is the collider the gate
			// receives.
			scene.Body.transform.rotation = Quaternion.Euler(0f, 0f, roll);
			gate.SendMessage("OnTriggerEnter", scene.Body);
			Assert.Equal(passes, gate.Completed);
			Assert.Equal(!passes, scene.FailScreen.gameObject.activeSelf);
		}

		[Fact]
		public void TheWorldMovesAIAirplanesAlongTheirTrackTurnsSwingsAndPlacesAndPausesWithTheFlight()
		{
			Track track = null;
			Transform ai = null, rotator = null, oscilator = null;
			LevelScene scene = Play(FirstMission(), (s, parent) =>
			{
				Gate(s, parent);
				track = new GameObject("Track").AddComponent<Track>();
				// Three control points with 4 points between each pair give 3 + 2 × 4 = 11 path
				// points. The control points land at indexes 0, 5 and 10. Index 2 lies on the
				// first leg from z = 0 to z = 500, hence the 150 to 250 range.
				LevelScene.Set(track, "_betweenNodeCount", 4);
				foreach (Vector3 point in new[] { new Vector3(0f, 100f, 0f), new Vector3(0f, 100f, 500f), new Vector3(500f, 100f, 1000f) })
				{
					GameObject controlPoint = new GameObject("Point");
					controlPoint.transform.parent = track.transform;
					controlPoint.transform.position = point;
					controlPoint.AddComponent<TrackControlPoint>();
				}
				GameObject plane = new GameObject("AIPlane");
				plane.AddComponent<Rigidbody>().useGravity = false;
				FollowTrackAI follow = plane.AddComponent<FollowTrackAI>();
				LevelScene.Set(follow, "_track", track);
				LevelScene.Set(follow, "_moveSpeed", 50f);
				ai = plane.transform;
				rotator = new GameObject("Windmill").transform;
				LevelScene.Set(rotator.gameObject.AddComponent<Rotator>(), "_rotationSpeed", 10f);
				LevelScene.Set(rotator.GetComponent<Rotator>(), "_rotationAxis", Vector3.up);
				oscilator = new GameObject("Buoy").transform;
				Oscilator swing = oscilator.gameObject.AddComponent<Oscilator>();
				LevelScene.Set(swing, "positionVector", Vector3.up);
				LevelScene.Set(swing, "amplitude", 2f);
				LevelScene.Set(swing, "frequency", 1f);
			});
			Vector3[] path = track.GetPath();
			Assert.Equal(11, path.Length);
			Assert.Equal(new Vector3(0f, 100f, 500f), path[5]);
			Assert.Equal(new Vector3(500f, 100f, 1000f), path[10]);
			Assert.InRange(path[2].z, 150f, 250f);
			FollowTrackAI second = new GameObject("AIPlane2").AddComponent<FollowTrackAI>();
			// This call, with 1 as the last argument, is expected to place the second AI airplane
			// on path[5], the second control point.
			second.Init(track, false, false, 100f, 1);
			Assert.Equal(path[5], second.transform.position);

			Vector3 start = ai.position;
			EngineHost.RunSeconds(2f);
			// At a move speed of 50, 2 seconds is expected to carry the AI more than 20 along z
			// while it stays near the track height of 100.
			Assert.True(ai.position.z > start.z + 20f);
			Assert.InRange(ai.position.y, 99f, 101f);
			// With an amplitude of 2, the buoy must stay within ±2 of its start.
			Assert.InRange(oscilator.position.y, -2.01f, 2.01f);
			Assert.NotEqual(0f, rotator.eulerAngles.y);

			// While paused, the AI airplane and the windmill must not move. After resuming, the AI
			// must gain more than 10 along z in one second.
			scene.Hud.TogglePause();
			Vector3 paused = ai.position;
			float angle = rotator.eulerAngles.y;
			EngineHost.RunSeconds(1f);
			Assert.Equal(paused, ai.position);
			Assert.Equal(angle, rotator.eulerAngles.y);
			scene.PauseScreen.TogglePause();
			EngineHost.RunSeconds(1f);
			Assert.True(ai.position.z > paused.z + 10f);

			GroundPlacer placer = new GameObject("Sign").AddComponent<GroundPlacer>();
			placer.transform.position = new Vector3(40f, 60f, 40f);
			// Placing the sign from a height of 60 over the ground is expected to set its y to 1.
			placer.Place();
			Assert.Equal(new Vector3(40f, 1f, 40f), placer.transform.position);
		}
	}
}
