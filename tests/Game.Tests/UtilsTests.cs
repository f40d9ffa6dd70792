/*
 * Tests for general helpers (lazy null filtering, string transforms, hashing, random ranges, list
 * union, vector fitting), component lookup, coroutine waits, renderer bounds and mirrored active
 * state. Tests that build objects call EngineHost.Reset first and then advance time with
 * EngineHost's frame and seconds steppers, because all of them share one engine host.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class UtilsTests
	{
		[Fact]
		public void CompactFiltersNullsLazily()
		{
			// The "b" added after Compact is called still appears, so the result is evaluated when
			// enumerated, and the null is dropped.
			var source = new List<string> { "a", null };
			IEnumerable<string> compact = source.Compact();
			source.Add("b");
			Assert.Equal(new[] { "a", "b" }, compact.ToArray());
		}

		[Fact]
		public void EncryptDecryptIsItsOwnInverse()
		{
			// Key 1 turns 'A' (65) into '@' (64), and applying the same key twice must give back
			// the input.
			Assert.Equal("@", Utils.EncryptDecrypt("A", 1));
			Assert.Equal("secret", Utils.EncryptDecrypt(Utils.EncryptDecrypt("secret", 42), 42));
		}

		[Fact]
		public void HashesAreLowercaseHex()
		{
			// Expected digests are lowercase hex with no separators.
			Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Utils.CalculateMD5Hash("abc"));
			Assert.Equal("de7c9b85b8b78aa6bc8a7a36f70a90701c9db4d9",
				Utils.CalculateHMACSHA1Hash("The quick brown fox jumps over the lazy dog", "key"));
		}

		[Fact]
		public void NormalRandomRangeStaysInRangeAndClustersInTheMiddle()
		{
			// A fixed seed makes the 2000 draws repeatable.
			Random.seed = 7;
			var values = Enumerable.Range(0, 2000).Select(i => Utils.normalRandomRange(0f, 10f)).ToList();
			Assert.All(values, v => Assert.InRange(v, 0f, 10f));
			// One uniform draw lands in the middle half about half the time, so the 80% bar passes
			// only if results cluster toward the centre.
			int middle = values.Count(v => v >= 2.5f && v <= 7.5f);
			Assert.True(middle > values.Count * 0.8, "three-draw average should cluster, got " + middle);
		}

		[Fact]
		public void UnionKeepsRepeatsOfTheSecondList()
		{
			// The shared 2 appears once, but the duplicate 3 from the second list stays.
			Assert.Equal(new[] { 1, 2, 3, 3 }, Utils.Union(new List<int> { 1, 2 }, new List<int> { 2, 3, 3 }));
		}

		[Fact]
		public void ResizeToFitScalesEveryAxisByTheSameFactor()
		{
			// The tightest axis sets the factor: 4 must shrink to 2, so every axis is halved.
			Assert.True(new Vector3(4, 2, 1).ResizeToFit(new Vector3(2, 2, 2)) == new Vector3(2, 1, 0.5f));
			// A zero axis in the target is expected to leave the vector unchanged.
			Assert.True(new Vector3(1, 1, 1).ResizeToFit(new Vector3(2, 0, 2)) == new Vector3(1, 1, 1));
		}

		[Fact]
		public void GetComponentUpwardsSearchesSelfThenParents()
		{
			EngineHost.Reset();
			var root = new GameObject("root");
			var rigidbody = root.AddComponent<Rigidbody>();
			var child = new GameObject("child");
			child.transform.parent = root.transform;

			Assert.Same(rigidbody, child.GetComponentUpwards<Rigidbody>());
			Assert.Null(child.GetComponentUpwards<Camera>());
		}

		[Fact]
		public void WaitForSecondsFixedCountsPhysicsStepsAndStopsOnBreak()
		{
			EngineHost.Reset();
			var host = new GameObject("host").AddComponent<TipSystemManager>();
			bool done = false, broken = false, stop = false;
			host.StartCoroutine(Run(Utils.WaitForSecondsFixed(0.1f), () => done = true));
			host.StartCoroutine(Run(Utils.WaitForSecondsFixed(10f, () => stop), () => broken = true));

			// After 0.06s the 0.1s wait is unfinished; after 0.12s it has ended, and the 10s wait
			// ends early once its predicate returns true.
			EngineHost.RunSeconds(0.06f);
			Assert.False(done);
			stop = true;
			EngineHost.RunSeconds(0.06f);
			Assert.True(done);
			Assert.True(broken);
		}

		[Fact]
		public void BoundsEncloseOnlyTheRenderersAndMirroredActiveStateComesBack()
		{
			EngineHost.Reset();
			var holder = new GameObject("holder");
			foreach (float x in new[] { 100f, 110f })
			{
				var part = new GameObject("part");
				part.AddComponent<MeshRenderer>();
				part.transform.parent = holder.transform;
				part.transform.position = new Vector3(x, 50f, 0f);
			}
			Bounds bounds = GameObjectUtil.FindGameObjectBounds(holder);
			// The holder has no renderer, so its origin is left out and bounds span only the two
			// parts.
			Assert.True(bounds.min == new Vector3(100f, 50f, 0f) && bounds.max == new Vector3(110f, 50f, 0f), bounds.min + " " + bounds.max);

			var target = new GameObject("target");
			var mirror = new GameObject("mirror").AddComponent<MirrorTransform>();
			var content = new GameObject("content");
			content.transform.parent = mirror.transform;
			LevelScene.Set(mirror, "_transform", target.transform);
			LevelScene.Set(mirror, "_activeState", true);
			EngineHost.Frame();
			target.SetActive(false);
			EngineHost.RunFrames(2);
			Assert.False(content.activeInHierarchy);
			target.SetActive(true);
			EngineHost.RunFrames(2);
			Assert.True(content.activeInHierarchy);
		}

		/// <summary>
		/// Callback runs only after the nested wait finishes.
		/// </summary>
		static IEnumerator Run(IEnumerator wait, System.Action then)
		{
			yield return wait;
			then();
		}
	}
}
