/*
 * A spell effect that makes the candidate dialog click itself while the effect lasts. OnApply
 * attaches an AutoClick component to the candidate dialog's object, timed from the effect's
 * "perSecond" option. OnRemove kills that component and calls the dialog's release handler. The
 * description text shows the same rate together with the spell's duration.
 */
using System.Collections.Generic;
using UnityEngine;
using Alvedex;

public class SpellDefault1Effect : BaseEffect
{
    private AutoClick m_autoClick;

    public SpellDefault1Effect()
    {
    }

    public override void OnApply()
    {
        base.OnApply();

        if (CandidateDialog.instance)
        {
            int clicksPerSecond = GetClicksPerSecond();
            // Seconds between automatic clicks: 5 per second gives 0.2 s.
            float timerInterval = 1.0f / clicksPerSecond;
            m_autoClick = CandidateDialog.instance.gameObject.AddComponent<AutoClick>();
            m_autoClick.Populate(timerInterval);
        }
        else
        {
            Debug.LogWarning("Candidate Dialog is missing.");
        }
    }

    public override void OnRemove()
    {
        if (m_autoClick != null)
        {
            m_autoClick.Kill();
            // Cleared so that a second OnRemove skips the kill.
            m_autoClick = null;
        }

        if (CandidateDialog.instance)
        {
            CandidateDialog.instance.OnCandidateRelease();
        }
    }

    private int GetClicksPerSecond()
    {
        return GetOption<int>("perSecond");
    }

    public override string GetLocalizedDescription()
    {
        int duration = MonoBehaviourSingleton<SpellManager>.instance.GetSpellDuration("default_1");
        Dictionary<string, string> parameters = new Dictionary<string, string>();

        parameters.Add("clicksPerSecond", GetClicksPerSecond().ToString());
        parameters.Add("duration", duration.ToString());

        return MonoBehaviourSingleton<LocalizationManager>.instance.GetText("effect_desc_spell_default_1", parameters);
    }
}
