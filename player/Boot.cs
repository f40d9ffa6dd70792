// The boot scene: builds the App prefab the way the boot scene holds it (with the purchase-processing indicator under it), gives its components their settings from data/boot, registers it as the Resources asset "App" (and the MusicContainer prefab under its name), and starts the game through AutoLoadSingleton<App>.
using System;
using System.IO;
using System.Reflection;
using Framework;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Player
{
	/// <summary>
	/// Keep the variable name in step with DefaultDataFolder, which checks this environment
	/// variable before any folder under the user's home.
	/// </summary>
	public static class Boot
	{
		public const string DataFolderVariable = "GAME_DATA_FOLDER";
		public const string BootScene = "Main";

		/// <summary>
		/// Each type is added to the App prefab in this order and filled from boot/ plus its
		/// Type.Name, which has no namespace, so Social.Facebook reads boot/Facebook.json and
		/// Ads.Control reads boot/Control.json.
		/// </summary>
		static readonly Type[] AppComponents =
		{
			typeof(App),
			typeof(CrossPromo),
			typeof(Churn),
			typeof(Bundles),
			typeof(AnalyticsManager),
			typeof(ABTestManager),
			typeof(OneTimeOfferManager),
			typeof(RouletteManager),
			typeof(Store),
			typeof(Iap),
			typeof(ReceiptValidator),
			typeof(Social.AchievementManager),
			typeof(Social.Facebook),
			typeof(RemoteConfig),
			typeof(Offers),
			typeof(Quality),
			typeof(Ads.Control),
			typeof(Ads.BRIBEVELPickFu),
			typeof(AppDateTime),
			typeof(Notifications)
		};

		public static string DefaultDataFolder
		{
			get
			{
				string variable = Environment.GetEnvironmentVariable(DataFolderVariable);
				if (!string.IsNullOrEmpty(variable))
				{
					return variable;
				}
				string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
				// With no variable set, the folder is .local/share/airplane-game under the user's
				// home folder, or under the temp folder when no home folder is known.
				return Path.Combine(string.IsNullOrEmpty(home) ? Path.GetTempPath() : home, ".local", "share", "airplane-game");
			}
		}

		public static GameObject BuildAppPrefab()
		{
			GameObject prefab = EngineHost.CreatePrefab("App");
			foreach (Type type in AppComponents)
			{
				Fill(prefab.AddComponent(type), type.Name);
			}
			// Loading goes on a child object, so AppBase finds it with GetComponentsInChildren and
			// can switch it on and off without switching off App itself.
			GameObject loading = new GameObject("Loading");
			loading.transform.parent = prefab.transform;
			Fill(loading.AddComponent<Loading>(), "Loading");
			// Set runs only after the loop, once Store is on the prefab, and writes the private
			// field by reflection.
			Set(prefab.GetComponent<Store>(), "_processingIndicator", BuildProcessingIndicator(prefab.transform));
			return prefab;
		}

		public static GameObject Start(string dataFolder)
		{
			// DataFolder is set and the folder made before anything is read or installed;
			// CreateDirectory does nothing when the folder already exists.
			EngineHost.DataFolder = dataFolder;
			Directory.CreateDirectory(dataFolder);
			InstallStreamingAssets();
			Application.LoadLevel(BootScene);
			GameObject prefab = BuildAppPrefab();
			Resources.Register("App", prefab);
			GameObject music = EngineHost.CreatePrefab("MusicContainer");
			Fill(music.AddComponent<MusicContainer>(), "MusicContainer");
			Resources.Register("MusicContainer", music);
			// The copy is renamed to the prefab's name so it lacks the "(Clone)" suffix Unity adds
			// to copies.
			Object.Instantiate(prefab).name = prefab.name;
			App app = AutoLoadSingleton<App>.Instance;
			// When no App instance is found, Start returns null rather than throwing.
			return app != null ? app.gameObject : null;
		}

		public static void Quit()
		{
			EngineHost.ApplicationPause(true);
			EngineHost.ApplicationQuit();
		}

		static void InstallStreamingAssets()
		{
			// With DataLoader.Folder null, Path.Combine yields the relative path "streaming".
			string source = Path.Combine(DataLoader.Folder ?? string.Empty, "streaming");
			if (!Directory.Exists(source))
			{
				return;
			}
			foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
			{
				// GetRelativePath keeps each file's subfolders under streamingAssetsPath, and
				// File.Copy with true overwrites an earlier copy.
				string target = Path.Combine(Application.streamingAssetsPath, Path.GetRelativePath(source, file));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target, true);
			}
		}

		static IapProcessing BuildProcessingIndicator(Transform parent)
		{
			GameObject indicator = new GameObject("IapProcessing");
			indicator.transform.parent = parent;
			IapProcessing processing = indicator.AddComponent<IapProcessing>();
			foreach (string part in new[] { "_purchaseMessage", "_processingLabel", "_processAnimation" })
			{
				// Substring(1) drops the leading underscore, so "_processingLabel" names a child
				// "processingLabel".
				GameObject child = new GameObject(part.Substring(1));
				child.transform.parent = indicator.transform;
				// _processAnimation takes the child GameObject itself; the other two fields take a
				// UILabel added to their child.
				Set(processing, part, part == "_processAnimation" ? (object)child : child.AddComponent<UILabel>());
			}
			// The indicator and its children start inactive.
			indicator.SetActive(false);
			return processing;
		}

		static void Set(Component component, string field, object value)
		{
			// A field name not found on the component's type makes GetField return null and
			// SetValue throw.
			component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);
		}

		static void Fill(Component component, string name)
		{
			// App is always filled; any other component is filled only when its boot JSON file
			// exists, and otherwise keeps the values it was added with.
			if (component is App || File.Exists(Path.Combine(DataLoader.Folder ?? string.Empty, "boot", name + ".json")))
			{
				DataLoader.Fill(component, "boot/" + name);
			}
		}
	}
}
