/*
 * Grants a bonus for each recorded spell cast, read from the current game's saved stats, and keeps
 * it until the cast count changes.
 */
using Alvedex;

public class BonusBySpellCastCountModifier : GameplayStatModifier
{
    float m_perCastBonus;
    int m_lastSpellCastCount;
    string m_spellName = string.Empty;

    public BonusBySpellCastCountModifier(string id, string spellName, float perCastBonus) : base(id, null)
    {
        m_spellName = spellName;
        m_perCastBonus = perCastBonus;
    }

    protected override void CalculateModValue()
    {
        // The last count starts at 0, so with no casts no value is computed and the base getter
        // reports zero.
        int spellCastCount = GetSpellCastCountToUse();
        if (spellCastCount != m_lastSpellCastCount)
        {
            long bonusBoostPercent = (long)(GetBonusBoost() * GameplayStat.GetMultiplierFactorForPercent());
            m_modValue = new BigInteger(bonusBoostPercent);
            m_lastSpellCastCount = spellCastCount;
        }
    }

    public float GetBonusBoost()
    {
        int spellCastCount = GetSpellCastCountToUse();
        return m_perCastBonus*spellCastCount;
    }
    private int GetSpellCastCountToUse()
    {
        // An empty spell name reads the combined count under spell_cast_count_all; otherwise the
        // key is spell_cast_count_ followed by the name. A missing stat reads as zero through
        // UserManager.
        BigInteger statAmount = null;
        if (string.IsNullOrEmpty(m_spellName))
        {
            statAmount = MonoBehaviourSingleton<UserManager>.instance.GetSavedStatGameValue("spell_cast_count_all");
        }
        else
        {
            statAmount = MonoBehaviourSingleton<UserManager>.instance.GetSavedStatGameValue("spell_cast_count_" + m_spellName);
        }
        return BigInteger.ToInt32(statAmount);
    }
}
