// Stand-in for Unity's device and render settings (Screen, SystemInfo, QualitySettings, RenderSettings, AudioListener, Shader): fixed defaults, values set are read back (Shader keeps no global textures), nothing is drawn or heard.
using System;

namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi { get; set; } = 320f;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static int sleepTimeout { get; set; } = -2;
	}

	public static class SystemInfo
	{
		/// <summary>
		/// These are fixed values that a host may set, while Unity reports the real device and
		/// makes them read-only.
		/// </summary>
		public static string deviceModel { get; set; } = "Stand-in Device";
		public static string deviceUniqueIdentifier { get; set; } = "00000000000000000000000000000001";
		public static string graphicsDeviceName { get; set; } = "Stand-in GPU";
		public static string operatingSystem { get; set; } = "Android OS 4.4.4 / API-19";
	}

	public static class QualitySettings
	{
		static int _level = 3;

		public static string[] names
		{
			get { return new string[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; }
		}

		public static int GetQualityLevel()
		{
			return _level;
		}

		public static void SetQualityLevel(int index)
		{
			_level = Math.Max(0, Math.Min(index, names.Length - 1));
		}
	}

	public static class RenderSettings
	{
		public static bool fog { get; set; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public sealed class Shader : Object
	{
		public static int globalMaximumLOD { get; set; } = int.MaxValue;

		/// <summary>
		/// Nothing is kept in this stub, while Unity sets this texture for that property in every
		/// shader.
		/// </summary>
		public static void SetGlobalTexture(string propertyName, Texture tex)
		{
		}
	}
}
