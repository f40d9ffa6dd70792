using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Framework;
using Player;
using Servers;
using UnityEngine;
using Xunit;
using static Game.Tests.ServerTestSupport;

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

		static Home _home;

		static FieldInfo Field(Type type, string name)
		{
			for (; type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (field != null)
				{
					return field;
				}
			}
			return null;
		}

		static void Set(object target, string name, object value)
		{
			Field(target.GetType(), name).SetValue(target, value);
		}

		static T Get<T>(object target, string name)
		{
			return (T)Field(target.GetType(), name).GetValue(target);
		}

		static GameObject Child(Transform parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent;
			return go;
		}

		// Gives each unset serialized object field of the component an object of its own, a child named after the field.
		static T Fill<T>(T component) where T : Component
		{
			for (Type type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) || field.GetValue(component) is UnityEngine.Object)
					{
						continue;
					}
					Type ft = field.FieldType;
					if (ft.IsArray && typeof(Component).IsAssignableFrom(ft.GetElementType()))
					{
						field.SetValue(component, Array.CreateInstance(ft.GetElementType(), 0));
					}
					else if (ft == typeof(GameObject) || ft == typeof(Transform))
					{
						GameObject go = Child(component.transform, field.Name);
						field.SetValue(component, ft == typeof(GameObject) ? (object)go : go.transform);
					}
					else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)
					{
						Component added = Child(component.transform, field.Name).AddComponent(ft);
						field.SetValue(component, ft.Assembly == component.GetType().Assembly ? Fill(added) : added);
					}
				}
			}
			return component;
		}

		static T Screen<T>(ScreenController screens) where T : UIScreen
		{
			GameObject go = Child(screens.transform, typeof(T).Name);
			go.SetActive(false);
			return Fill(go.AddComponent<T>());
		}

		static GameObject Button(Transform parent, string name, EventDelegate.Callback call)
		{
			GameObject go = Child(parent, name);
			EventDelegate.Add(go.AddComponent<UIButton>().onClick, call);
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
			home.Screens = Child(root.transform, "Screens").AddComponent<ScreenController>();
			HangarScreen hangar = Screen<HangarScreen>(home.Screens);
			OptionsScreen options = Screen<OptionsScreen>(home.Screens);
			Child(options.transform, "Button");
			Get<GameObject>(options, "_googlePlayButton").AddComponent<UIButton>();
			Screen<NewsScreen>(home.Screens);
			Screen<StoreBoxScreen>(home.Screens);
			Screen<InfoPopupScreen>(home.Screens);
			Screen<CoinsPopUp>(home.Screens);
			home.HangarCameraObject = new GameObject("HangarCamera");
			home.Controller = Child(root.transform, "Home").AddComponent<HomeUIController>();
			Set(home.Controller, "_hangarCamera", home.HangarCameraObject.AddComponent<HangarCamera>());
			Set(home.Controller, "_startPlane", App.User.SelectedAirplane);
			Fill(home.Controller);
			Transform android = Get<GameObject>(hangar, "_android").transform;
			home.NewsButton = Button(android, "News", home.Controller.News);
			home.OptionsButton = Button(android, "Options", home.Controller.Options);
			NewsAlert alert = Fill(home.NewsButton.AddComponent<NewsAlert>());
			home.Alert = Get<UIWidget>(alert, "_alert").gameObject;
			_home = home;
		}

		// Boots the App through the player, which loads the home scene ("Map") built above, and runs until the home has started.
		static Home BootHome()
		{
			EngineHost.Reset();
			_home = null;
			EngineHost.AddSceneContent("Map", BuildHome);
			GameObject plane = EngineHost.CreatePrefab("__Airplane1Hangar");
			HangarAirplane hangarAirplane = plane.AddComponent<HangarAirplane>();
			Set(hangarAirplane, "_cameraDistanceMin", 4f);
			Set(hangarAirplane, "_cameraDistanceMax", 12f);
			AssetBundle.RegisterAsset("__Airplane1Hangar", plane);
			Boot.Start(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
			Assert.True(RunFramesUntil(() => _home != null && _home.Screens.GetScreen<HangarScreen>().gameObject.activeSelf && !App.Instance.ChangingScene));
			return _home;
		}

		[Fact]
		public void TheHomeShowsTheSelectedAirplaneAndTheTopBarFollowsTheProfile()
		{
			BootHome();
			Assert.True(RunFramesUntil(() => App.User.SelectedAirplane.IsReady));
			_home = null;
			App.GotoHome();
			Assert.True(RunFramesUntil(() => _home != null && _home.Screens.GetScreen<HangarScreen>().gameObject.activeSelf));
			Home home = _home;
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<HangarAirplane>());
			Assert.Equal(12f, home.HangarCameraObject.GetComponent<HangarCamera>().DistanceMax);
			Assert.False(GameObject.Find("2BtnPackages") != null);

			App.User.XP += 250;
			App.User.SoftCurrency = 1500;
			App.User.LotteryTickets = 12;
			Assert.Equal(string.Format("{0:N0}", 1500), Get<UILabel>(home.TopBar, "_coinsLabel").text);
			Assert.Equal("LevelUpPopUpLevelLabel " + App.User.Level, Get<UILabel>(home.TopBar, "_levelLabel").text);
			Assert.Equal(App.User.XpProgress(), Get<UIProgressBar>(home.TopBar, "_xpBar").value);
			Assert.Equal(App.User.SmallBadge, Get<UITexture>(home.TopBar, "_levelBadge").mainTexture);
			Assert.Equal("9", Get<UILabel>(home.TopBar, "_lotteryNotifierLabel").text);
			Boot.Quit();
		}
	}
}
