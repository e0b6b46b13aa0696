namespace Alvedex
{
	public static class StringUtil
	{
		/// <summary>
		/// Drops the zeros at the end of a decimal fraction, and the point if nothing is left after
		/// it: "1.230" gives "1.23" and "12.00" gives "12". Text without a point is unchanged.
		/// </summary>
		public static string TrimTrailingZeroes(string text)
		{
			if (text.Contains("."))
			{
				text = text.TrimEnd('0').TrimEnd('.');
			}
			return text;
		}
	}
}
