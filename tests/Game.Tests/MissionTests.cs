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
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public LevelController Level;
		public MissionController Mission;
		public HudScreen Hud;
		public PauseScreen PauseScreen;
		public MissionCompleteScreen CompleteScreen;
		public MissionFailScreen FailScreen;
		public CheckpointController Checkpoints;
		public MapBounds Bounds;
		public List<MissionObjective> Objectives = new List<MissionObjective>();
		public Airplane Airplane { get { return UnityEngine.Object.FindObjectOfType<Airplane>(); } }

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
			for (Type t = component.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (keep.Contains(f.Name) || f.GetValue(component) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField))))
					{
						continue;
					}
					Type type = f.FieldType;
					if (type.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(type.GetElementType()))
					{
						f.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
						continue;
					}
					if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
					{
						continue;
					}
					GameObject child = new GameObject(f.Name);
					child.transform.parent = component.transform;
					if (type == typeof(GameObject))
					{
						f.SetValue(component, child);
						continue;
					}
					if (type.IsAbstract)
					{
						type = type.Assembly.GetTypes().First(c => type.IsAssignableFrom(c) && !c.IsAbstract);
					}
					Component part = type == typeof(Transform) ? child.transform : child.AddComponent(type);
					f.SetValue(component, part);
					if (depth > 0 && !(part is Transform))
					{
						Fill(part, depth - 1);
					}
				}
			}
			return component;
		}

		static T Add<T>(string name, Transform parent = null) where T : Component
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
			GameObject prefab = EngineHost.CreatePrefab("__" + data.AirplaneResourceName);
			prefab.AddComponent<Rigidbody>().mass = 1000f;
			prefab.AddComponent<AudioSource>();
			prefab.AddComponent<Aircraft>();
			prefab.AddComponent<LandingGear>();
			Add<Engine>("Engine", prefab.transform);
			Add<SteerableNosewheel>("NoseWheel", prefab.transform);
			Add<WheelBrake>("Brake", prefab.transform);
			Add<BoxCollider>("Body", prefab.transform).tag = "AirplaneBody";
			AircraftCamera chase = Add<AircraftCamera>("ChaseCamera", prefab.transform);
			chase.gameObject.AddComponent<Camera>();
			Airplane airplane = prefab.AddComponent<Airplane>();
			Set(airplane, "_aileronsControlSurface", new[] { Add<ControlSurface>("Aileron", prefab.transform) });
			Set(airplane, "_elevatorsControlSurface", new[] { Add<ControlSurface>("Elevator", prefab.transform) });
			Set(airplane, "_ruddersControlSurface", new[] { Add<ControlSurface>("Rudder", prefab.transform) });
			Set(airplane, "_maxGForceCrash", 8f);
			Fill(airplane, 0, "_powerUp", "_rotateBasedOnSpeed", "_dropGateToggle", "_config");
			AssetBundle.RegisterAsset("__" + data.AirplaneResourceName, prefab);
			return prefab;
		}

		// Adds the scene's content: the level controller with its screens, the mission with the objectives `objectives` adds, the spawner, bounds and the camera.
		public static LevelScene Build(string sceneName, Action<LevelScene, Transform> objectives)
		{
			LevelScene scene = new LevelScene();
			EngineHost.AddSceneContent(sceneName, () =>
			{
				Camera camera = Add<Camera>("Main Camera");
				camera.tag = "MainCamera";
				Add<AirplaneSpawner>("AirplaneSpawner");
				scene.Bounds = Add<MapBounds>("MapBounds");
				Set(scene.Bounds, "_mapBounds", new Bounds(Vector3.zero, new Vector3(20000f, 6000f, 20000f)));
				scene.Mission = Add<MissionController>("MissionController");
				Set(scene.Mission, "_mapLightSceneName", sceneName + "Light");
				Set(scene.Mission, "_mapSceneName", sceneName + "Map");
				Set(scene.Mission, "_baseSceneName", sceneName + "Base");
				Transform spawn = new GameObject("SpawnPoint").transform;
				spawn.position = new Vector3(0f, 0f, 0f);
				Set(scene.Mission, "_airplaneSpawnPoint", spawn);
				Set(scene.Mission, "_overviewCameraPosition", new GameObject("Overview").transform);
				objectives(scene, scene.Mission.transform);
				scene.Mission.Objectives.AddRange(scene.Objectives);
				UIRoot root = Add<UIRoot>("UI Root");
				scene.Level = Add<LevelController>("LevelController");
				scene.Level.gameObject.AddComponent<AudioSource>();
				scene.Checkpoints = Add<CheckpointController>("Checkpoints");
				Set(scene.Level, "_checkpointController", scene.Checkpoints);
				foreach (FieldInfo f in typeof(LevelController).GetFields(Fields).Where(f => typeof(UIScreen).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(RadioMsgController) || f.FieldType == typeof(WarningOutOfBounds) || f.FieldType == typeof(WarningMaxAltitude)))
				{
					Component screen = Add<Transform>(f.Name, root.transform).gameObject.AddComponent(f.FieldType);
					f.SetValue(scene.Level, Fill(screen, 3));
					screen.gameObject.SetActive(f.FieldType == typeof(RadioMsgController));
				}
				Fill(scene.Level, 0);
				RadarUIController radar = root.GetComponentsInChildren<RadarUIController>(true)[0];
				((GameObject)Get(radar, "_radarIcon")).AddComponent<UISprite>();
				Add<TipSystemManager>("Tips");
				scene.Hud = (HudScreen)Get(scene.Level, "_hudScreen");
				scene.PauseScreen = (PauseScreen)Get(scene.Level, "_pauseScreen");
				scene.CompleteScreen = (MissionCompleteScreen)Get(scene.Level, "_missionCompleteScreen");
				scene.FailScreen = (MissionFailScreen)Get(scene.Level, "_missionFailScreen");
			});
			return scene;
		}

		public T AddObjective<T>(Transform parent, string name, Vector3 position) where T : MissionObjective
		{
			T objective = Add<T>(name, parent);
			objective.transform.position = position;
			Set(objective, "_radioMessages", new List<RadioMsg>());
			Objectives.Add(objective);
			return objective;
		}
	}

	public class MissionTests
	{
		static LevelData FirstMission()
		{
			ServerTestSupport.BootInNewFolder();
			Assert.True(ServerTestSupport.RunFramesUntil(() => App.User.SelectedAirplane.IsReady && !AutoLoadSingleton<App>.Instance.ChangingScene));
			LevelScene.RegisterAirplane(App.User.SelectedAirplane);
			return App.User.Regions[0][0];
		}

		static LevelScene Play(LevelData level, Action<LevelScene, Transform> objectives)
		{
			LevelScene scene = LevelScene.Build(level.SceneName, objectives);
			App.User.Regions.SelectedLevel = level;
			App.PlayLevel(level);
			Assert.True(ServerTestSupport.RunFramesUntil(() => scene.Objectives.Count > 0 && scene.Objectives[0].Active, 20));
			return scene;
		}

		[Fact]
		public void StartAMissionSpawnsTheSelectedAirplaneAndStartsTheFirstObjective()
		{
			LevelData level = FirstMission();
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
			Assert.False(scene.Objectives[1].Active);
			Assert.Equal(1, scene.Objectives[1].Number);
			Assert.True(scene.Hud.gameObject.activeSelf);
		}
	}
}
