/// <summary>
/// Stat type names, prefixes and fixed stat names. The TYPE values set where a stat is stored and
/// whether gameplay uses it. The PRE_ values take a resource, spell, investment or alignment name
/// after them to form per-item stat names, and the STAT_ values name single stats.
/// </summary>
public static class StatConstants {

    public const string TYPE_GAMEPLAY           = "gameplay";           // stat used in gameplay and saved to device
    public const string TYPE_SAVED_GAME         = "saved_game";         // stat only saved to device, never used in gameplay
    public const string TYPE_SAVED_ALL          = "saved_all";          // stat shared between games, never used in gameplay
    public const string TYPE_SAVED_ALL_MAX      = "saved_all_max";      // stat shared between games and takes the highest value in conflict, never used in gameplay

    public const string PRE_RESOURCE            = "resource_";
    public const string PRE_SPELL_COOLDOWN      = "spell_cooldown_";
    public const string PRE_SPELL_DURATION      = "spell_duration_";
    public const string PRE_INVESTMENT_BONUS    = "investment_bonus_";
    public const string PRE_INVESTMENT_COST     = "investment_cost_";
    public const string PRE_INVESTMENT_COUNT    = "investment_count_";
    public const string PRE_ALIGNMENT_SELECT    = "alignment_select_";
    /// <summary>
    /// Per-spell cast counters use spell_cast_count_, even though the constant is named
    /// PRE_SPELL_CAST.
    /// </summary>
    public const string PRE_SPELL_CAST          = "spell_cast_count_";

    // misc
    public const string STAT_CLICK_BONUS                        = "click_bonus";
    public const string STAT_STAFFERS                           = "staffers";
    public const string STAT_STAFFER_BONUS                      = "staffer_bonus";
    public const string STAT_INVESTMENT_BONUS_FROM_PRESTIGE_PERCENT = "investment_bonus_from_prestige_percent";
    public const string STAT_ELECTION_FUNDS                     = "election_funds";
    public const string STAT_ELECTION_GOAL                      = "election_goal";
    public const string STAT_GAME_TIME                          = "game_time";
    public const string STAT_CLICKS                             = "clicks";
    public const string STAT_UPGRADES_PURCHASED                 = "upgrades_purchased";
    public const string STAT_ENDORSEMENT_RECLAIMS               = "endorsement_reclaims";
    public const string STAT_CANDIDATE_ELECTED                  = "candidate_elected";
    /// <summary>
    /// Has the form of PRE_ALIGNMENT_SELECT followed by any, alongside the per-alignment
    /// alignment_select_ stats.
    /// </summary>
    public const string STAT_ALIGNMENT_SELECT_ANY               = "alignment_select_any";
    public const string STAT_RETIRE                             = "retire";

    /// <summary>
    /// Per-source Points resource stats, each built as resource_ plus Points plus _from_ plus the
    /// source. The readonly modifier stops the array from being replaced, but its entries can still
    /// be changed.
    /// </summary>
    public static readonly string[] SAVED_STATS_BLACKLIST = {
        "resource_Points_from_clicks",
        "resource_Points_from_elections",
        "resource_Points_from_investments",
        "resource_Points_from_staffers"
    };
}
