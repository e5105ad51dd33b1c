// Stand-in for UnityEngine.Random and UnityEngine.Screen: only the members this project calls.
namespace UnityEngine
{
	public static class Random
	{
		private static System.Random generator = new System.Random();

		/// <summary>Seeds the generator, so that a run can be replayed.</summary>
		public static void InitState(int seed) => generator = new System.Random(seed);

		/// <summary>An int in [minInclusive, maxExclusive), or minInclusive when the range is empty.</summary>
		public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : generator.Next(minInclusive, maxExclusive);
	}

	/// <summary>A fixed screen: nothing is shown.</summary>
	public static class Screen
	{
		public static int width => 1920;
		public static int height => 1080;
	}
}
