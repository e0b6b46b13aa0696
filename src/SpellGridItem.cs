using UnityEngine;
using UnityEngine.UI;
using Alvedex;

/// <summary>
/// One spell button under the candidate. It casts the spell while the spell is neither active nor
/// cooling down, and shows the time left of the active spell or of its cooldown.
/// </summary>
public class SpellGridItem : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private Text timerLabel;
    [SerializeField] private Button button;

    public SpellConfig spellConfig { get; private set; }

    private void Update()
    {
        if (GameManager.IsReady() && spellConfig != null)
        {
            Refresh();
        }
    }

    public void Populate(SpellConfig spellConfig)
    {
        this.spellConfig = spellConfig;

        if (icon != null)
        {
            icon.sprite = MonoBehaviourSingleton<SpriteManager>.instance.GetSpellIcon(spellConfig.name);
        }

        Refresh();
    }

    /// <summary>
    /// The cooldown counts from the end of the active period, so it is also positive while the
    /// spell is active.
    /// </summary>
    private bool CanCast()
    {
        SpellManager spellManager = MonoBehaviourSingleton<SpellManager>.instance;
        return !spellManager.IsSpellActive(spellConfig.name) && spellManager.GetSpellCooldownLeft(spellConfig.name) <= 0;
    }

    private void Refresh()
    {
        SpellManager spellManager = MonoBehaviourSingleton<SpellManager>.instance;

        if (timerLabel != null)
        {
            int timeLeft = 0;
            if (spellManager.IsSpellActive(spellConfig.name))
            {
                timeLeft = spellManager.GetSpellTimeRemaining(spellConfig.name);
            }
            else
            {
                timeLeft = spellManager.GetSpellCooldownLeft(spellConfig.name);
            }
            timerLabel.text = (timeLeft > 0) ? TimeUtil.FormatTime(timeLeft) : string.Empty;
        }

        if (button != null)
        {
            button.interactable = CanCast();
        }
    }

    public void OnClick()
    {
        if (spellConfig != null && CanCast())
        {
            MonoBehaviourSingleton<SpellManager>.instance.CastSpell(spellConfig.name);
            Refresh();
        }
    }
}
