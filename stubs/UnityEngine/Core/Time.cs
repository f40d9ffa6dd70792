// Stand-in for Unity's Time: a simulated clock that EngineHost.Frame advances by EngineHost.FrameTime, so runs repeat exactly.
using System;

namespace UnityEngine
{
	public static class Time
	{
		internal static double s_Time;
		internal static double s_UnscaledTime;
		internal static double s_FixedTime;
		internal static double s_LevelStart;
		internal static float s_DeltaTime;
		internal static float s_UnscaledDeltaTime;
		internal static float s_FixedDeltaTime = 0.02f;
		internal static float s_TimeScale = 1f;
		internal static int s_FrameCount;
		internal static bool s_InFixedStep;

		public static float time { get { return (float)(s_InFixedStep ? s_FixedTime : s_Time); } }
		public static float deltaTime { get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
		public static float fixedDeltaTime { get { return s_FixedDeltaTime; } set { s_FixedDeltaTime = Math.Max(value, 0.0001f); } }
		public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = Math.Max(value, 0f); } }
		/// <summary>
		/// Unlike Unity, where this is real wall-clock time, this returns the simulated unscaled
		/// clock.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)s_UnscaledTime; } }
		public static float timeSinceLevelLoad { get { return (float)(s_Time - s_LevelStart); } }
		public static int frameCount { get { return s_FrameCount; } }

		internal static void Reset()
		{
			s_Time = s_UnscaledTime = s_FixedTime = s_LevelStart = 0;
			s_DeltaTime = s_UnscaledDeltaTime = 0f;
			s_FixedDeltaTime = 0.02f;
			s_TimeScale = 1f;
			s_FrameCount = 0;
			s_InFixedStep = false;
		}
	}
}
