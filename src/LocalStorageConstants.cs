/// <summary>
/// String keys for locally stored settings and markers, declared as mutable static fields rather
/// than constants.
/// </summary>
public class LocalStorageConstants {
	public static string FPS_COUNTER = "fps_counter";
	public static string BACKGROUND_TIMESTAMP = "background_time";
	public static string LOCAL_NOTIF_ENABLED_PREFIX = "LOCAL_NOTIF_ENABLED_PREFIX";
	public static string RATINGS_HAS_RATED_POSITIVE = "ratingsHasRatedPositive";
	public static string RATINGS_PROMPT_BY_DAYS_PLAYED = "ratingsPromptByDaysPlayed_";
}
