/*
 * Checks boot, save and load over a data folder. NewDataFolder resets the engine host and returns
 * an unused temporary path; Restart quits, resets and boots again on that folder, so anything
 * still seen afterwards came from disk. The tests cover the first-session state, the session
 * counting on pause and resume, and how loading chooses between the app save and the device save.
 */
using System;
using System.IO;
using Framework;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		static string NewDataFolder()
		{
			EngineHost.Reset();
			return Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		}

		static void Restart(string folder)
		{
			Boot.Quit();
			EngineHost.Reset();
			Assert.NotNull(Boot.Start(folder));
		}

		[Fact]
		public void StartBootsANewGameKeepsTheUserIdAndLoadsTheMap()
		{
			string folder = NewDataFolder();
			Assert.NotNull(Boot.Start(folder));
			// Kept to check that the next boot reads the same id back.
			string userId = App.UserId;

			Assert.True(App.IsFirstSession);
			Assert.False(string.IsNullOrEmpty(userId));
			Assert.Equal("Airplane1", App.User.SelectedAirplane.name);
			Assert.Equal("English", Localization.language);
			// The map scene is loaded within ten frames of boot.
			EngineHost.RunFrames(10);
			Assert.Equal("Map", Application.loadedLevelName);

			Restart(folder);
			Assert.Equal(userId, App.UserId);
			Assert.False(App.IsFirstSession);
			Boot.Quit();
		}

		[Fact]
		public void PauseAndQuitSaveAndTheNextStartLoadsIt()
		{
			string folder = NewDataFolder();
			Boot.Start(folder);
			EngineHost.RunSeconds(2f);
			App.User.SoftCurrency += 150;
			App.User.XP += 40;

			// Pausing writes the savegame and adds to the total session time.
			EngineHost.ApplicationPause(true);
			Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "savegame")));
			Assert.True(PlayerPrefs.GetFloat("TotalSessionTimes") > 0f);
			int sessions = 0;
			App.SessionStarted += () => sessions++;
			EngineHost.ApplicationPause(false);
			// An immediate resume doesn't count as a new session; one after a 301-second pause
			// does.
			Assert.Equal(0, sessions);
			EngineHost.ApplicationPause(true);
			EngineHost.RunSeconds(5 * 60 + 1);
			EngineHost.ApplicationPause(false);
			Assert.Equal(1, sessions);

			Restart(folder);
			Assert.Equal(150, App.User.SoftCurrency);
			Assert.Equal(40, App.User.XP);
			Boot.Quit();
		}

		[Fact]
		public void LoadGamePassesOverUnreadableSavesAndTakesTheHighestLevel()
		{
			string folder = NewDataFolder();
			Boot.Start(folder);
			App.User.Level = 3;
			Boot.Quit();
			string save = Path.Combine(Application.persistentDataPath, "savegame");
			string device = Path.Combine(FileSystemFinder.NoMountDataPath, "savegame");
			Assert.False(File.Exists(device));
			// Remembered so cleanup removes /sdcard only if this test created it.
			bool hadDeviceRoot = Directory.Exists("/sdcard");
			try
			{
				Directory.CreateDirectory(FileSystemFinder.NoMountDataPath);
				// The device copy holds level 3 while the app save is rewritten with level 2;
				// loading takes the higher level.
				File.Copy(save, device);
				App.User.Level = 2;
				Assert.True(App.SaveGame());
				EngineHost.Reset();
				Boot.Start(folder);
				Assert.Equal(3, App.User.Level);

				// Once the device copy is unreadable it is passed over, so the level-2 app save
				// loads and the run is still not a first session.
				File.WriteAllText(device, "unreadable");
				EngineHost.Reset();
				Boot.Start(folder);
				Assert.Equal(2, App.User.Level);
				Assert.False(App.IsFirstSession);
				Boot.Quit();
			}
			finally
			{
				File.Delete(device);
				if (!hadDeviceRoot)
				{
					Directory.Delete("/sdcard", true);
				}
			}
		}
	}
}
