/*
 * Checks remote config through a StandInServer that WWW_HOST_MAP maps over the game's hosts.
 * Downloaded values replace the built-in defaults, with OneTimeOfferCount going from 4 to 3. They
 * are cached in PlayerPrefs with the build number and survive an offline restart. A first download
 * that fails is retried only after a delay, and a truncated config file leaves the defaults in
 * place.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Player;
using Servers;
using UnityEngine;
using Xunit;
using static Game.Tests.ServerTestSupport;

namespace Game.Tests
{
	public class RemoteConfigTests
	{
		[Fact]
		public async Task StartDownloadsTheConfigCachesItAndGivesEachCallerItsSection()
		{
			await using (StandInServer server = await StandInServer.StartAsync(StandInServer.DefaultRoot, 0))
			using (MapHosts(server.HostMap))
			{
				BootInNewFolder();
				int changed = 0, dated = 0;
				App.RemoteConfig.Changed += () => changed++;
				App.RemoteConfig.ServerDateTimeUpdated += () => dated++;
				// Before the download completes, the built-in default of 4 applies.
				Assert.Equal(4, App.OneTimeOfferManager.OneTimeOfferCount);

				Assert.True(RunFramesUntil(() => changed > 0));
				Assert.Equal(3, App.OneTimeOfferManager.OneTimeOfferCount);
				Assert.Equal(3, App.RouletteManager.RouletteCount);
				Assert.True(App.RemoteConfig.HasInternetConnection);
				Assert.Equal(1, dated);
				// The server time must be within a minute of the local UTC clock.
				Assert.True(Math.Abs((App.RemoteConfig.ServerDateTime.Value - DateTime.UtcNow).TotalMinutes) < 1);
				Assert.Equal(App.BuildInfo.BuildNumber, PlayerPrefs.GetString("RemoteConfig.CacheVersion"));
				Assert.Contains("OneTimeOfferCount", PlayerPrefs.GetString("RemoteConfig.CacheData"));
				Boot.Quit();
			}
		}

		[Fact]
		public async Task AFailedDownloadKeepsTheCachedConfigAndRetriesAfterTheDelay()
		{
			string folder;
			await using (StandInServer server = await StandInServer.StartAsync(StandInServer.DefaultRoot, 0))
			using (MapHosts(server.HostMap))
			{
				folder = BootInNewFolder();
				Assert.True(RunFramesUntil(() => App.RemoteConfig.HasInternetConnection));
				Boot.Quit();
			}

			// MapHosts(null) clears the host map, so no download can succeed. A restart on the
			// same folder still sees 3, which comes from the cache.
			using (MapHosts(null))
			{
				EngineHost.Reset();
				Boot.Start(folder);
				EngineHost.RunFrames(30);
				Assert.False(App.RemoteConfig.HasInternetConnection);
				Assert.Equal(3, App.OneTimeOfferManager.OneTimeOfferCount);
				Boot.Quit();
			}

			using (MapHosts(null))
			{
				// A new folder with no cache stays at the default of 4.
				BootInNewFolder();
				EngineHost.RunFrames(30);
				Assert.Equal(4, App.OneTimeOfferManager.OneTimeOfferCount);
				await using (StandInServer server = await StandInServer.StartAsync(StandInServer.DefaultRoot, 0))
				{
					// The variable is set directly. The enclosing MapHosts(null) puts back its
					// earlier value when disposed.
					Environment.SetEnvironmentVariable("WWW_HOST_MAP", server.HostMap);
					// With 1-second frames, no retry succeeds within 600 simulated seconds, but
					// one does after 301 more.
					EngineHost.FrameTime = 1f;
					EngineHost.RunSeconds(600);
					Assert.False(App.RemoteConfig.HasInternetConnection);
					EngineHost.RunSeconds(301);
					Assert.True(RunFramesUntil(() => App.RemoteConfig.HasInternetConnection));
					Assert.Equal(3, App.OneTimeOfferManager.OneTimeOfferCount);
					Boot.Quit();
				}
			}
		}

		[Fact]
		public async Task ABadConfigFileGivesTheDefaults()
		{
			string root = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			string config = Path.Combine(root, "s3.amazonaws.com", "config.example", "flightsim", "config_android.json");
			Directory.CreateDirectory(Path.GetDirectoryName(config));
			// The file holds a truncated JSON document. The download still counts as connected,
			// while the offer count keeps its default of 4.
			File.WriteAllText(config, "{ \"OneTimeOfferManager\": { \"OneTimeOfferCount\": ");
			await using (StandInServer server = await StandInServer.StartAsync(root, 0))
			using (MapHosts(server.HostMap))
			{
				BootInNewFolder();
				Assert.True(RunFramesUntil(() => App.RemoteConfig.HasInternetConnection));
				Assert.Equal(4, App.OneTimeOfferManager.OneTimeOfferCount);
				Boot.Quit();
			}
		}
	}
}
