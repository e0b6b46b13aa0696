// Stand-in for UnityEngine.Random: the engine's random numbers.
namespace UnityEngine
{
	public static class Random
	{
		private static readonly System.Random s_Random = new System.Random();

		/// <summary>A float from min to max, both included.</summary>
		public static float Range(float min, float max)
		{
			return min + (max - min) * (float)s_Random.NextDouble();
		}

		/// <summary>An int from min included to max excluded; min when they are equal.</summary>
		public static int Range(int min, int max)
		{
			if (min == max)
			{
				return min;
			}
			if (min < max)
			{
				return s_Random.Next(min, max);
			}
			return s_Random.Next(max + 1, min + 1);
		}
	}
}
