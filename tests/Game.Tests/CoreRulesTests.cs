/*
 * Runs small helpers without booting the game. ObservableSet raises events only when membership
 * changes, TriggerHelper fires once per true condition until Reset, and VectorUtil rotates a
 * quarter turn about each axis and computes a 2D dot product.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class CoreRulesTests
	{
		[Fact]
		public void ObservableSetRaisesEventsOnlyOnChange()
		{
			var set = new ObservableSet<string>(new HashSet<string>());
			var log = new List<string>();
			set.Added += s => log.Add("+" + s);
			set.Removed += s => log.Add("-" + s);
			set.Cleared += () => log.Add("clear");

			Assert.True(set.Add("a"));
			Assert.False(set.Add("a"));
			Assert.False(set.Remove("b"));
			Assert.True(set.Remove("a"));
			set.Clear();
			set.Add("c");
			set.Clear();

			// The first Clear, on an empty set, logs nothing; only the second Clear, made after
			// "c" was added, logs "clear".
			Assert.Equal(new[] { "+a", "-a", "+c", "clear" }, log);
			Assert.Empty(set);
		}

		[Fact]
		public void TriggerHelperFiresOnceUntilReset()
		{
			var trigger = new TriggerHelper();
			int fired = 0;
			trigger.ResultEvent = () => fired++;

			trigger.CheckCondition(false);
			trigger.CheckCondition(true);
			trigger.CheckCondition(true);
			Assert.Equal(1, fired);

			trigger.Reset();
			trigger.CheckCondition(true);
			Assert.Equal(2, fired);
			Assert.True(trigger.Activated);
		}

		[Fact]
		public void VectorUtilRotatesAboutEachAxis()
		{
			var z = new Vector3(1, 0, 0);
			VectorUtil.RotateZ(ref z, Mathf.PI / 2);
			var y = new Vector3(1, 0, 0);
			VectorUtil.RotateY(ref y, Mathf.PI / 2);
			var x = new Vector3(0, 1, 0);
			VectorUtil.RotateX(ref x, Mathf.PI / 2);

			// Unity's Vector3 == compares with a small tolerance, so sin and cos rounding near π/2
			// does not break the checks.
			Assert.True(z == new Vector3(0, 1, 0));
			Assert.True(y == new Vector3(0, 0, 1));
			Assert.True(x == new Vector3(0, 0, 1));
			// 1·3 + 2·4 = 11, so Dot2d takes the first vector's x and y, then the second's.
			Assert.Equal(11f, VectorUtil.Dot2d(1, 2, 3, 4), 4);
		}
	}
}
