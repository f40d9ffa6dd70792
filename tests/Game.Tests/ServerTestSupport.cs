/*
 * Helpers shared by the tests. They point the game's hosts at a local server through WWW_HOST_MAP,
 * boot a fresh profile folder, capture console output and step the engine until a condition holds.
 * Restore wraps a cleanup action in IDisposable so that a using block can undo these changes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Player;
using Servers;
using UnityEngine;

namespace Game.Tests
{
	static class ServerTestSupport
	{
		const string HostMapVariable = "WWW_HOST_MAP";

		/// <summary>
		/// Disposing the result puts back the earlier value. If there was none, the variable is
		/// cleared.
		/// </summary>
		public static IDisposable MapHosts(string hostMap)
		{
			string previous = Environment.GetEnvironmentVariable(HostMapVariable);
			Environment.SetEnvironmentVariable(HostMapVariable, hostMap);
			return new Restore(() => Environment.SetEnvironmentVariable(HostMapVariable, previous));
		}

		// Starts the stand-in server on the shipped hosts and maps the game's hosts to it; Dispose unmaps and stops it.
		public static IDisposable ServeGameHosts()
		{
			// Result blocks until the server has started.
			StandInServer server = StandInServer.StartAsync(StandInServer.DefaultRoot, 0).Result;
			IDisposable hosts = MapHosts(server.HostMap);
			return new Restore(() =>
			{
				hosts.Dispose();
				server.DisposeAsync().AsTask().Wait();
			});
		}

		public static string BootInNewFolder()
		{
			EngineHost.Reset();
			// Each boot gets its own GUID folder under the temp path, so separate runs share no
			// save data.
			string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Boot.Start(folder);
			return folder;
		}

		public static string Log(Action action)
		{
			TextWriter previous = Console.Out;
			StringWriter log = new StringWriter();
			Console.SetOut(log);
			try
			{
				action();
			}
			finally
			{
				Console.SetOut(previous);
			}
			return log.ToString();
		}

		/// <summary>
		/// The timeout is measured in wall-clock seconds, not frames. The condition is checked
		/// before each frame, so a condition that already holds returns true without running a
		/// frame.
		/// </summary>
		public static bool RunFramesUntil(Func<bool> condition, double seconds = 10)
		{
			Stopwatch clock = Stopwatch.StartNew();
			while (!condition())
			{
				if (clock.Elapsed.TotalSeconds > seconds)
				{
					return false;
				}
				EngineHost.Frame();
				Thread.Sleep(1);
			}
			return true;
		}

		sealed class Restore : IDisposable
		{
			readonly Action _action;

			public Restore(Action action)
			{
				_action = action;
			}

			public void Dispose()
			{
				_action();
			}
		}
	}
}
