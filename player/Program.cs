/*
 * Runs the game headless from the command line: parses options, boots through Boot.Start, prints
 * load events and the user's state, then calls EngineHost.Frame in a loop. The loop ends when the
 * engine asks to quit, when standard input closes (watched only when --seconds is not given), or
 * when the summed frame time reaches --seconds. Without --fast, each frame sleeps until wall-clock
 * time catches up with game time.
 */
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string dataFolder = Boot.DefaultDataFolder;
			// A negative value means no time limit and turns on the stdin watcher.
			double seconds = -1;
			bool realTime = true;
			for (int i = 0; i < args.Length; i++)
			{
				// An option missing its value, such as a trailing "--seconds", falls through to
				// the usage message and exit code 2.
				if (args[i] == "--data-folder" && i + 1 < args.Length)
				{
					dataFolder = args[++i];
				}
				else if (args[i] == "--seconds" && i + 1 < args.Length)
				{
					// InvariantCulture makes "1.5" parse the same in every locale; text that is
					// not a number throws.
					seconds = double.Parse(args[++i], System.Globalization.CultureInfo.InvariantCulture);
				}
				else if (args[i] == "--fast")
				{
					realTime = false;
				}
				else
				{
					Console.Error.WriteLine("usage: player [--data-folder PATH] [--seconds N] [--fast]");
					return 2;
				}
			}

			Console.WriteLine("Player: data folder " + dataFolder);
			bool inputEnded = false;
			// The reader drains stdin; end of input or a read failure sets inputEnded, which stops
			// the main loop.
			Thread reader = new Thread(() =>
			{
				try
				{
					while (Console.In.ReadLine() != null)
					{
					}
				}
				catch (Exception)
				{
				}
				inputEnded = true;
			});
			// As a background thread it cannot keep the process alive after Main returns.
			reader.IsBackground = true;
			if (seconds < 0)
			{
				reader.Start();
			}

			// Handlers are attached before Boot.Start so loads during boot are printed.
			App.MapLoaded += () => Console.WriteLine("Player: scene " + Application.loadedLevelName + " loaded");
			App.SceneLoaded += name => Console.WriteLine("Player: scene " + name + " loaded");
			App.LevelLoaded += (name, number) => Console.WriteLine("Player: level " + name + " loaded");
			Boot.Start(dataFolder);
			if (App.User != null)
			{
				Console.WriteLine("Player: user " + App.UserId + (App.IsFirstSession ? ", new game" : ", saved game") + ", airplane " + App.User.SelectedAirplane.name + ", level " + App.User.Level + ", coins " + App.User.SoftCurrency + ", language " + Localization.language);
			}
			Stopwatch clock = Stopwatch.StartNew();
			double played = 0;
			while (!EngineHost.QuitRequested && !inputEnded && (seconds < 0 || played < seconds))
			{
				EngineHost.Frame();
				played += EngineHost.FrameTime;
				if (realTime)
				{
					// After three frames of 1/60 s, played is 0.05 s; if 0.03 s have really
					// passed, the loop sleeps 20 ms.
					int wait = (int)((played - clock.Elapsed.TotalSeconds) * 1000);
					if (wait > 0)
					{
						Thread.Sleep(wait);
					}
				}
			}
			Boot.Quit();
			Console.WriteLine("Player: quit after " + played.ToString("0.0") + " s of game time");
			return 0;
		}
	}
}
