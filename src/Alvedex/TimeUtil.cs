using System;
using System.Collections.Generic;

namespace Alvedex
{
	/// <summary>
	/// Unix time in whole seconds, and durations as text.
	/// </summary>
	public static class TimeUtil
	{
		private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		private static readonly int[] UNIT_SECONDS = { 86400, 3600, 60, 1 };
		private static readonly string[] UNIT_LABELS = { "d", "h", "m", "s" };

		/// <summary>
		/// Without labels the time reads "mm:ss", or "h:mm:ss" from an hour on: 75 gives "01:15".
		/// With labels it reads as up to the given number of units, counted from the largest unit
		/// that is not zero, with zero units left out: 3725 with 2 units gives "1h 2m", and 3605
		/// gives "1h". Negative times read as zero.
		/// </summary>
		public static string FormatTime(int seconds, int units = 2, bool labels = false)
		{
			seconds = Math.Max(seconds, 0);
			if (!labels)
			{
				int hours = seconds / 3600;
				int minutes = seconds % 3600 / 60;
				if (hours > 0)
				{
					return string.Format("{0}:{1:00}:{2:00}", hours, minutes, seconds % 60);
				}
				return string.Format("{0:00}:{1:00}", minutes, seconds % 60);
			}

			List<string> parts = new List<string>();
			int remaining = seconds;
			int first = -1;
			for (int i = 0; i < UNIT_SECONDS.Length; i++)
			{
				int amount = remaining / UNIT_SECONDS[i];
				remaining -= amount * UNIT_SECONDS[i];
				if (amount > 0 && first < 0)
				{
					first = i;
				}
				if (amount > 0 && i < first + units)
				{
					parts.Add(amount + UNIT_LABELS[i]);
				}
			}
			if (parts.Count == 0)
			{
				parts.Add("0" + UNIT_LABELS[UNIT_LABELS.Length - 1]);
			}
			return string.Join(" ", parts.ToArray());
		}

		/// <summary>
		/// The device clock in unix seconds.
		/// </summary>
		public static int GetDeviceTime()
		{
			return ToUnixTimestamp(DateTime.UtcNow);
		}

		/// <summary>
		/// The unix epoch, 1970-01-01 00:00:00 UTC.
		/// </summary>
		public static DateTime GetUnixDateTime()
		{
			return UNIX_EPOCH;
		}

		/// <summary>
		/// A time with no zone given, such as a parsed "2017-01-01 00:00", counts as UTC.
		/// </summary>
		public static int ToUnixTimestamp(DateTime dateTime)
		{
			if (dateTime.Kind == DateTimeKind.Unspecified)
			{
				dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
			}
			return (int)(dateTime.ToUniversalTime() - UNIX_EPOCH).TotalSeconds;
		}
	}
}
