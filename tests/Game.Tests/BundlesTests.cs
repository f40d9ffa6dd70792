/*
 * Runs the airplane bundle system end to end against a local file server whose root mirrors a
 * bundle host. It covers the manifest fetch and its PlayerPrefs cache, downloads on request,
 * falling back to the manifest shipped with the game when the host cannot be reached, and the
 * limit on parallel downloads. Every test goes through Play, which starts, skips or at once stops
 * the server, points the game at it through an environment variable, boots into a data folder,
 * runs the body, then quits and restores the variable. RunUntil advances engine frames so
 * downloads can finish. Tests that edit host files use a private copy from CopyOfHost.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Player;
using Servers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class BundlesTests
	{
		/// <summary>
		/// Play sets this variable to the server's host map so host requests reach the local
		/// server, and restores the earlier value afterwards.
		/// </summary>
		const string HostMapVariable = "WWW_HOST_MAP";
		/// <summary>
		/// PlayerPrefs key holding the downloaded manifest text; the tests read an empty string as
		/// nothing cached yet.
		/// </summary>
		const string CacheKey = "Bundles.ManifestCacheData";
		/// <summary>
		/// Manifest path relative to a server root, used both to read the expected text and to
		/// overwrite the file in a copy.
		/// </summary>
		static readonly string HostManifest = Path.Combine("cdn.bundle-host.example", "bundles", "android", "1", "Manifest");

		/// <summary>
		/// First throws when no inventory airplane has the name, so a misspelt name fails the test
		/// instead of yielding null.
		/// </summary>
		static AirplaneData Plane(string name)
		{
			return App.User.Inventory.GetItemsData<AirplaneData>().First(a => a.name == name);
		}

		/// <summary>
		/// Checks the condition, sleeping 20 ms and advancing one frame between checks, for at most
		/// 100 rounds, then returns the final check. Asserting false on the result waits out all
		/// 100 rounds, which is how tests show that something never happens.
		/// </summary>
		static bool RunUntil(Func<bool> done)
		{
			for (int frame = 0; frame < 100 && !done(); frame++)
			{
				Thread.Sleep(20);
				EngineHost.Frame();
			}
			return done();
		}

		static string CopyOfHost()
		{
			// A new GUID folder per call keeps repeated or parallel runs from editing the same
			// files.
			string root = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"), "hosts");
			string source = Path.Combine(StandInServer.DefaultRoot, "cdn.bundle-host.example");
			foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
			{
				// Keeps the host folder and each relative path, so HostManifest resolves inside
				// the copy just as it does in the default root.
				string target = Path.Combine(root, "cdn.bundle-host.example", Path.GetRelativePath(source, file));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target);
			}
			return root;
		}

		/// <summary>
		/// A null root starts no server. With stopServer the server is disposed right after
		/// starting, yet its host map is still published, so the game targets an address nobody
		/// answers. A null folder gives a fresh data folder; passing the same folder keeps
		/// PlayerPrefs across boots.
		/// </summary>
		static void Play(string root, bool stopServer, string folder, Action test)
		{
			string previous = Environment.GetEnvironmentVariable(HostMapVariable);
			StandInServer server = root == null ? null : StandInServer.StartAsync(root, 0).Result;
			try
			{
				if (server != null && stopServer)
				{
					server.DisposeAsync().AsTask().Wait();
				}
				// With no server the variable is set to null, which removes it for the boot.
				Environment.SetEnvironmentVariable(HostMapVariable, server == null ? null : server.HostMap);
				EngineHost.Reset();
				Assert.NotNull(Boot.Start(folder ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"))));
				test();
			}
			finally
			{
				// Runs even when the body throws. A server already stopped in the try block is not
				// disposed a second time.
				Boot.Quit();
				Environment.SetEnvironmentVariable(HostMapVariable, previous);
				if (server != null && !stopServer)
				{
					server.DisposeAsync().AsTask().Wait();
				}
			}
		}

		[Fact]
		public void TheHostManifestLoadsAndARequestDownloadsTheAirplanesPrefab()
		{
			// The hangar prefab is registered before any download so the test can later check that
			// the downloaded airplane picks up this exact object.
			Play(StandInServer.DefaultRoot, false, null, () =>
			{
				GameObject hangar = EngineHost.CreatePrefab("__Airplane2Hangar");
				AssetBundle.RegisterAsset("__Airplane2Hangar", hangar);
				List<string> finished = new List<string>();
				App.Bundles.EventFinishedRequest += finished.Add;
				AirplaneData plane = Plane("Airplane2");

				Assert.True(RunUntil(() => PlayerPrefs.GetString(CacheKey) != string.Empty));
				// The cached value must equal the host's manifest file text exactly.
				Assert.Equal(File.ReadAllText(Path.Combine(StandInServer.DefaultRoot, HostManifest)), PlayerPrefs.GetString(CacheKey));
				Assert.True(RunUntil(() => Plane("Airplane1").IsReady));
				Assert.False(plane.IsReady);

				plane.Request();
				Assert.True(RunUntil(() => plane.IsReady));
				// Airplane1 finishes first with no Request call, so it is fetched at start-up;
				// Airplane2 follows only after its request.
				Assert.Equal(new[] { "Airplane1", "Airplane2" }, finished);
				Assert.Same(hangar, plane.AirplaneHangar);
				Assert.Equal("__Airplane2AI", plane.AirplaneAI.name);
				Assert.Equal(Bundles.AirplaneBundleState.Status.Ready, App.Bundles.GetAirplaneState(plane).CurrentStatus);
			});
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void WithoutTheHostTheIncludedManifestServes(bool serverStopped)
		{
			// false runs with no server at all; true runs with a server that was stopped at once.
			// In both cases the shipped manifest is used: Airplane1 still loads its hangar,
			// Airplane2 fails, and nothing is cached.
			Play(serverStopped ? StandInServer.DefaultRoot : null, true, null, () =>
			{
				AirplaneData plane = Plane("Airplane2");

				Assert.True(RunUntil(() => Plane("Airplane1").IsReady));
				Assert.Equal("__Airplane1Hangar", Plane("Airplane1").AirplaneHangar.name);
				plane.Request();
				// Error statuses compare below zero, so the wait ends on any error; the next line
				// pins down which one.
				Assert.True(RunUntil(() => App.Bundles.GetAirplaneState(plane).CurrentStatus < 0));
				Assert.Equal(Bundles.AirplaneBundleState.Status.ErrorDownloadFailed, App.Bundles.GetAirplaneState(plane).CurrentStatus);
				Assert.False(plane.IsReady);
				Assert.Equal(string.Empty, PlayerPrefs.GetString(CacheKey));
			});
		}

		[Fact]
		public void BadJsonOnTheHostKeepsTheCachedManifest()
		{
			// All three boots share one server root and one data folder, so the cache from the
			// first boot is seen by the later ones.
			string root = CopyOfHost();
			string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			string cached = null;
			Play(root, false, folder, () =>
			{
				Assert.True(RunUntil(() => PlayerPrefs.GetString(CacheKey) != string.Empty));
				cached = PlayerPrefs.GetString(CacheKey);
			});
			Play(root, false, folder, () =>
			{
				List<string> finished = new List<string>();
				App.Bundles.EventFinishedRequest += finished.Add;
				// On a boot with the manifest already cached, only Airplane1 reports a finished
				// request during the whole polling window.
				Assert.False(RunUntil(() => finished.Count > 1));
				Assert.Equal(new[] { "Airplane1" }, finished);
			});
			// Truncated JSON makes the host manifest unreadable for the third boot.
			File.WriteAllText(Path.Combine(root, HostManifest), "{ \"Bundles\": [ oops");

			Play(root, false, folder, () =>
			{
				Assert.True(RunUntil(() => Plane("Airplane1").IsReady));
				// The cached text must stay as the first boot stored it for the full window, while
				// the manifest still counts as loaded.
				Assert.False(RunUntil(() => PlayerPrefs.GetString(CacheKey) != cached));
				Assert.True(App.Bundles.ManifestLoaded);
			});
		}

		[Fact]
		public void ABundleTheHostLacksEndsInADownloadError()
		{
			string root = CopyOfHost();
			// The manifest in the copy still lists Airplane3, but its bundle file is removed.
			File.Delete(Path.Combine(root, "cdn.bundle-host.example", "bundles", "android", "1", "Airplane3"));
			Play(root, false, null, () =>
			{
				List<string> finished = new List<string>();
				App.Bundles.EventFinishedRequest += finished.Add;
				AirplaneData plane = Plane("Airplane3");
				Assert.True(RunUntil(() => Plane("Airplane1").IsReady));

				plane.Request();
				Assert.True(RunUntil(() => finished.Count > 1));
				Assert.Equal(new[] { "Airplane1", "Airplane3" }, finished);
				Assert.Equal(Bundles.AirplaneBundleState.Status.ErrorDownloadFailed, App.Bundles.GetAirplaneState(plane).CurrentStatus);
				Assert.False(plane.IsReady);
				Assert.Null(plane.Airplane);
				// An unknown prefab name yields null rather than an exception.
				Assert.Null(App.Bundles.FindPrefab("NoSuchAirplane"));
			});
		}

		[Fact]
		public void NoMoreThanFourDownloadsRunAtOnce()
		{
			string root = CopyOfHost();
			string manifest = Path.Combine(root, HostManifest);
			// Turns every "Included": true in the copy's manifest into false before the boot.
			File.WriteAllText(manifest, File.ReadAllText(manifest).Replace("\"Included\": true", "\"Included\": false"));
			Play(root, false, null, () =>
			{
				Assert.True(RunUntil(() => App.Bundles.ManifestLoaded));
				Plane("Airplane1").Request();
				Plane("Airplane2").Request();
				// Two requests, then a frame, then three more and another frame. The queue is read
				// through LevelScene.Get, and exactly one entry may still have a null Www, meaning
				// it is waiting while the others run. The last requested airplane must still
				// finish once a slot frees.
				EngineHost.Frame();
				foreach (string name in new[] { "Airplane3", "Airplane4", "Glider" })
				{
					Plane(name).Request();
				}
				EngineHost.Frame();
				Assert.Single(LevelScene.Get<IList>(App.Bundles, "_downloadQueue").Cast<object>(), b => LevelScene.Get(b, "Www") == null);
				Assert.True(RunUntil(() => Plane("Glider").IsReady));
			});
		}
	}
}
