// Stand-in for the Unity engine's value types: the engine's random number source, backed by
// System.Random.
namespace UnityEngine
{
	public static class Random
	{
		private static int s_seed = System.Environment.TickCount;
		private static System.Random s_random = new System.Random(s_seed);

		/// <summary>
		/// The legacy seed: setting it restarts the sequence.
		/// </summary>
		public static int seed
		{
			get { return s_seed; }
			set
			{
				s_seed = value;
				s_random = new System.Random(value);
			}
		}

		/// <summary>
		/// A whole number from min up to max, max excluded (min when the two are equal).
		/// </summary>
		public static int Range(int min, int max)
		{
			if (min == max)
				return min;
			if (min < max)
				return s_random.Next(min, max);
			// Reversed bounds: from max excluded up to min included.
			return max + 1 + s_random.Next(min - max);
		}

		/// <summary>
		/// A number from min to max, both included.
		/// </summary>
		public static float Range(float min, float max)
		{
			float t = (float)(s_random.Next() / (double)(int.MaxValue - 1));
			return min + (max - min) * t;
		}
	}
}
