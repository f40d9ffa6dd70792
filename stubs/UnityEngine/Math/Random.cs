// Stand-in for Unity's Random: one System.Random; Range(int, int) excludes the maximum, Range(float, float) and value include it; set seed for repeatable runs.
namespace UnityEngine
{
	public static class Random
	{
		private static int s_seed = System.Environment.TickCount;
		private static System.Random s_random = new System.Random(s_seed);

		public static int seed
		{
			get { return s_seed; }
			set { s_seed = value; s_random = new System.Random(value); }
		}

		public static float value { get { return s_random.Next(0, 16777217) / 16777216f; } }

		public static Vector2 insideUnitCircle
		{
			get
			{
				double angle = s_random.NextDouble() * 2.0 * System.Math.PI;
				double radius = System.Math.Sqrt(value);
				return new Vector2((float)(radius * System.Math.Cos(angle)), (float)(radius * System.Math.Sin(angle)));
			}
		}

		public static float Range(float min, float max) { return min + (max - min) * value; }

		public static int Range(int min, int max)
		{
			if (min < max)
				return (int)(min + s_random.NextInt64((long)max - min));
			if (min > max)
				return (int)(min - s_random.NextInt64((long)min - max));
			return min;
		}
	}
}
