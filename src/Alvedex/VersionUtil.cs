using System;

namespace Alvedex
{
	public static class VersionUtil
	{
		/// <summary>
		/// Compares dotted versions part by part as numbers, a missing or non-numeric part counting
		/// as 0: "1.10" meets "1.9", and "2.0" meets "2".
		/// </summary>
		public static bool MeetsOrExceedsVersion(string requiredVersion, string currentVersion)
		{
			string[] requiredParts = requiredVersion.Split('.');
			string[] currentParts = currentVersion.Split('.');
			int count = Math.Max(requiredParts.Length, currentParts.Length);
			for (int i = 0; i < count; i++)
			{
				int required = GetPart(requiredParts, i);
				int current = GetPart(currentParts, i);
				if (current != required)
				{
					return current > required;
				}
			}
			return true;
		}

		private static int GetPart(string[] parts, int index)
		{
			int part = 0;
			if (index < parts.Length)
			{
				int.TryParse(parts[index], out part);
			}
			return part;
		}
	}
}
