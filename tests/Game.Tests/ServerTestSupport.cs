using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Player;
using UnityEngine;

namespace Game.Tests
{
	static class ServerTestSupport
	{
		const string HostMapVariable = "WWW_HOST_MAP";

		public static IDisposable MapHosts(string hostMap)
		{
			string previous = Environment.GetEnvironmentVariable(HostMapVariable);
			Environment.SetEnvironmentVariable(HostMapVariable, hostMap);
			return new Restore(() => Environment.SetEnvironmentVariable(HostMapVariable, previous));
		}

		public static string BootInNewFolder()
		{
			EngineHost.Reset();
			NewProcessStatics();
			string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Boot.Start(folder);
			return folder;
		}

		// A start is a new process: a singleton that got OnApplicationQuit in an earlier test may be created again.
		public static void NewProcessStatics()
		{
			foreach (Type type in typeof(App).Assembly.GetTypes())
			{
				for (Type t = type.BaseType; t != null && !type.IsAbstract; t = t.BaseType)
				{
					if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Framework.Singleton<>))
					{
						t.GetField("_quitting", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
					}
				}
			}
		}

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
