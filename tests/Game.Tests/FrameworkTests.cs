/*
 * Checks framework pieces on their own: a SaveDocument written with a key and read back, Load
 * returning null for files it cannot use, the Manager singleton keeping its first instance and
 * turning invalid on quit, and GameTime giving zero delta while paused.
 */
using System;
using System.IO;
using Framework;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class FrameworkTests
	{
		enum Tag { Level, Coins, Name, Missing }

		/// <summary>
		/// One 16-byte key used both to save and to load, so the round trip succeeds.
		/// </summary>
		static readonly byte[] Key = new byte[16];

		[Fact]
		public void SaveDocumentRoundTripsWithEnumKeysUnderTheirNames()
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "save");
			var document = new SaveDocument();
			document.Version = 3;
			// Enum keys are stored under their names, so Tag.Level is read back below as "Level".
			document.Root[Tag.Level] = 7;
			document.Root[Tag.Name] = "pilot";
			var list = new SaveArray();
			list.Add(true);
			// The labelled Add still adds one element; the loaded list has two.
			list.Add(1.5f, "label");
			document.Root["list"] = list;
			Assert.True(document.Save(path, Key));

			SaveDocument loaded = SaveDocument.Load(path, Key);
			Assert.Equal(3, loaded.Version);
			Assert.True(loaded.Root.Has("Level"));
			Assert.Equal(7, (int)loaded.Root["Level"]);
			Assert.Equal("pilot", (string)loaded.Root[Tag.Name]);
			var loadedList = (SaveArray)loaded.Root["list"];
			Assert.Equal(2, loadedList.Count);
			Assert.True((bool)loadedList[0]);
			Assert.Equal(1.5f, (float)loadedList[1]);
			// A missing key reads as 0, and Get returns the given default of 5 for the absent
			// Coins key.
			Assert.Equal(0, (int)loaded.Root[Tag.Missing]);
			Assert.Equal(5, (int)loaded.Root.Get(Tag.Coins, 5));
		}

		[Fact]
		public void SaveDocumentLoadGivesNullForMissingUnreadableOrWrongKeyFiles()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			string garbage = Path.Combine(folder, "garbage");
			File.WriteAllText(garbage, "not a save");
			string good = Path.Combine(folder, "good");
			new SaveDocument().Save(good, Key);
			byte[] otherKey = new byte[16];
			// A key that differs in one byte must make Load return null rather than throw.
			otherKey[0] = 1;

			Assert.Null(SaveDocument.Load(Path.Combine(folder, "missing"), Key));
			Assert.Null(SaveDocument.Load(garbage, Key));
			Assert.Null(SaveDocument.Load(good, otherKey));
			Assert.NotNull(SaveDocument.Load(good, Key));
		}

		[Fact]
		public void SingletonKeepsTheFirstCopyAndTurnsInvalidWhenQuitting()
		{
			EngineHost.Reset();
			var first = new GameObject("first").AddComponent<TipSystemManager>();
			var second = new GameObject("second").AddComponent<TipSystemManager>();
			EngineHost.Frame();

			Assert.Same(first, Manager<TipSystemManager>.Instance);
			// The second copy is destroyed; Unity's overloaded == reports destroyed objects as
			// null.
			Assert.True(second == null);
			Assert.True(Manager<TipSystemManager>.IsValid);
			EngineHost.ApplicationQuit();
			Assert.False(Manager<TipSystemManager>.IsValid);
			// Resets again so later tests do not start in the quit state.
			EngineHost.Reset();
		}

		[Fact]
		public void GameTimeStopsWhilePaused()
		{
			EngineHost.Reset();
			EngineHost.Frame();
			GameTime.Pause();
			Assert.Equal(0f, GameTime.DeltaTime);
			GameTime.Resume();
			// Once resumed, GameTime passes the engine's frame delta through unchanged.
			Assert.Equal(Time.deltaTime, GameTime.DeltaTime);
			Assert.True(GameTime.DeltaTime > 0f);
		}
	}
}
