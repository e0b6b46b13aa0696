/*
 * Holds the alignment keys as constants, reads the list of alignment names from the "alignments"
 * entry of the "config" config, and looks up localized display names through text keys.
 */
using System.Collections.Generic;

public class AlignmentUtil
{
    public const string ALL_ALIGNMENTS = "all";
    public const string ANY_ALIGNMENT = "any";
    public const string NEUTRAL_ALIGNMENT = "neutral";
    public const string LIBERAL_ALIGNMENT = "liberal";
    public const string CONSERVATIVE_ALIGNMENT = "conservative";

    public static List<string> GetAllAlignmentNames()
    {
        return MonoBehaviourSingleton<ConfigManager>.instance.GetConfig<List<string>>("config", "alignments", false);
    }

    public static string GetLocalizedAlignmentName(string alignmentName)
    {
        // The key is the name with a prefix, so "liberal" is looked up as
        // "alignment_name_liberal".
        return MonoBehaviourSingleton<LocalizationManager>.instance.GetText("alignment_name_" + alignmentName, null);
    }
}
