// Stand-in for UnityEngine.QualitySettings: keeps the quality level the game picks.
namespace UnityEngine
{
	public static class QualitySettings
	{
		private static int s_Level;

		public static int GetQualityLevel()
		{
			return s_Level;
		}

		/// <summary>Nothing is rendered, so changing the level has no costly part to apply or defer.</summary>
		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			s_Level = index;
		}
	}
}
