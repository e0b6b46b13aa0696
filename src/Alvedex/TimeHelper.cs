/*
 * Turns TimeManager's serverTime, in seconds, into a date from the Unix epoch and into signed
 * differences. Elapsed time is negative for future events, and remaining time is negative for past
 * ones.
 */
using System;

namespace Alvedex
{
    public class TimeHelper
    {
        public static DateTime GetServerDateTime()
        {
            DateTime unixDateTime = TimeUtil.GetUnixDateTime();
            return unixDateTime.AddSeconds(MonoBehaviourSingleton<TimeManager>.instance.serverTime);
        }

        public static int GetTimeElapsedSinceEvent(int eventTime)
        {
            return MonoBehaviourSingleton<TimeManager>.instance.serverTime - eventTime;
        }

        public static int GetTimeRemainingUntilEvent(int eventTime)
        {
            return eventTime - MonoBehaviourSingleton<TimeManager>.instance.serverTime;
        }

        public static long GetTimeSinceGameStart()
        {
            long startTime = MonoBehaviourSingleton<TimeManager>.instance.startTime;
            // Ticks / 10000 gives milliseconds since 0001-01-01 UTC, so startTime must be stored
            // in that same unit for the difference to be meaningful.
            return DateTime.UtcNow.Ticks / 10000L - startTime;
        }
    }
}
