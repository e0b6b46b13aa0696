/*
 * String keys for time-scale entries and for timers that track creation, saving, the last idle
 * time and time travel.
 */
namespace Alvedex {

	public class TimeScaleID {
		public static string ANNOUNCEMENT_PAUSE = "ANNOUNCEMENT_PAUSE";
		public static string EDITOR_SPEED_UP	= "EDITOR_SPEED_UP";
	}

	public class TimerKey {
        public const string CREATED_AT  = "createdAt";
        public const string SAVED_AT    = "savedAt";
        public const string LAST_IDLE   = "lastIdle";

        public const string TIME_TRAVEL = "timeTravel";
    }
}
