using System;
using UnityEngine;

namespace Framework
{
	// Build metadata written at build time; the game data ships it as the Resources object "BuildInfo".
	public class BuildInfo : ScriptableObject
	{
		public const string ResourceName = "BuildInfo";

		[SerializeField] string _buildNumber;
		[SerializeField] string _appVersion;
		[SerializeField] string _iPhoneBundleIdentifier;

		public string BuildNumber { get { return _buildNumber; } }
		public string AppVersion { get { return _appVersion; } }
		public string iPhoneBundleIdentifier { get { return _iPhoneBundleIdentifier; } }
	}
}
