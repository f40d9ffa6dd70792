using System;
using System.Collections.Generic;
using UnityEngine;
using Framework;

// Puts the user in one group of each A/B test, at random the first time the test is asked for, and keeps the groups in the save game.
public class ABTestManager : MonoBehaviour
{
	public enum TestGroup
	{
		iapPlanesGoFirst,
		rouletteDiscount
	}

	enum SaveTag
	{
		ABTests
	}

	[SerializeField] int _groupCount = 4;

	readonly Dictionary<TestGroup, int> _groups = new Dictionary<TestGroup, int>();

	public int GetGroup(TestGroup test)
	{
		int group;
		if (!_groups.TryGetValue(test, out group))
		{
			group = UnityEngine.Random.Range(0, Mathf.Max(_groupCount, 1));
			_groups[test] = group;
		}

		return group;
	}

	public void SaveABTests(SaveObject saveObject)
	{
		SaveObject tests = new SaveObject();

		foreach (KeyValuePair<TestGroup, int> pair in _groups)
		{
			tests[pair.Key] = pair.Value;
		}

		saveObject[SaveTag.ABTests] = tests;
	}

	public void Load(SaveObject saveObject)
	{
		_groups.Clear();

		SaveObject tests = saveObject[SaveTag.ABTests] as SaveObject;
		if (tests == null)
		{
			return;
		}

		foreach (KeyValuePair<string, SaveValue> pair in tests)
		{
			TestGroup test;
			if (Enum.TryParse(pair.Key, out test) && Enum.IsDefined(typeof(TestGroup), test))
			{
				_groups[test] = (int)pair.Value;
			}
		}
	}
}
