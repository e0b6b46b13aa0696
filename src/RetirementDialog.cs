/*
 * Presents the retirement choice. On Start it fills the info text, spawns a follower animation and
 * builds a summary of the banked prestige. Each frame a timer fires the animation's Fidget trigger
 * at a fixed interval. The banked amount read during population is kept in m_bankedPrestige and
 * reported with the purchase event after a claim. Both action handlers close the dialog first and
 * then hand off to the retirement or shop manager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;
using Alvedex;

public class RetirementDialog : BaseDialog
{
    private const float ANIM_INTERVAL = 3.0f;

    [SerializeField] private Text infoText = null;
    [SerializeField] private GameObject followerAnimWrapper = null;
    [SerializeField] private GameObject followerAnimPrefab = null;
    [SerializeField] private Text bonusText = null;
    [SerializeField] private Color defaultColor;
    [SerializeField] private Color noNewFollowersColor;

    private Animator m_followerAnim;
    private float m_animTimer;
    private BigInteger m_bankedPrestige;

    protected override void Start()
    {
        base.Start();

        Populate();
    }

    private void Populate()
    {
        // Setup info text
        if (infoText != null)
        {
            infoText.text = LocalizationManager.instance.GetText("RetirementDialog_Info");
        }

        // Create follower animation object
        if (followerAnimWrapper != null && followerAnimPrefab != null)
        {
            GameObject animation = followerAnimWrapper.AddChild(followerAnimPrefab, false);
            if (animation != null)
            {
                m_followerAnim = animation.GetComponent<Animator>();
                m_animTimer = ANIM_INTERVAL; // Trigger first animation immediately
            }
        }

        // Setup banked stats text
        if (bonusText != null)
        {
            // Kept in a field because OnPurchaseComplete later reports it. It is read only when
            // bonusText is assigned; otherwise the field keeps its default.
            m_bankedPrestige = RetirementManager.instance.GetPrestigeInBank();
            string bankedStatsText = string.Empty;
            Color color = bonusText.color;

            // A bank of zero or less shows the no-followers text in its own color. Otherwise the
            // text gets one line each for the new follower count (with an optional share of total
            // prestige), the investment bonus and the endorsement points.
            if (m_bankedPrestige <= 0)
            {
                bankedStatsText = LocalizationManager.instance.GetText("RetirementDialog_NoFollowers");
                color = noNewFollowersColor;
            }
            else
            {
                // Calculate banked prestige as a percentage of total prestige
                BigInteger totalPrestige = ResourceManager.instance.GetResource("Prestige");

                // Calculate resulting investment bonus change
                BigInteger bonusPercent = GameplayStatManager.instance.GetGameplayStatValue("investment_bonus_from_prestige_percent");
                // Banked prestige times the percent stat times 100, over the stat denominator. For
                // example, 30 banked with a stat of 2 and a denominator of 100 gives 30*2*100/100
                // = 60.
                BigInteger bonus = ((m_bankedPrestige * bonusPercent) * 100) / GameManager.GetDefaultGameStatDenominator();

                Dictionary<string, string> properties = new Dictionary<string, string>();

                properties.Add("count", m_bankedPrestige.Abbreviate());
                bankedStatsText = LocalizationManager.instance.GetText("RetirementDialog_NewFollowers", properties);

                // The percentage suffix is skipped when total prestige is zero or less, so
                // CalculatePercent never receives a zero total from here.
                if (totalPrestige > 0)
                {
                    float prestigePercent = m_bankedPrestige.CalculatePercent(totalPrestige);
                    bankedStatsText += " (+" + prestigePercent + "%)";
                }

                properties.Clear();
                properties.Add("bonus", bonus.Abbreviate());
                bankedStatsText += ("\n" + LocalizationManager.instance.GetText("RetirementDialog_FollowerBonus", properties));

                properties.Clear();
                properties.Add("points", EndorsementManager.instance.potentialPoints.ToString());
                bankedStatsText += ("\n" + LocalizationManager.instance.GetText("RetirementDialog_EndorsementPoints", properties));

                color = defaultColor;
            }

            bonusText.text = bankedStatsText;
            bonusText.color = color;
        }
    }

    void Update()
    {
        // Animation timer
        m_animTimer += Time.deltaTime;
        if (m_animTimer >= ANIM_INTERVAL)
        {
            if (m_followerAnim != null)
            {
                m_followerAnim.SetTrigger("Fidget");
            }

            // The timer resets to zero rather than subtracting the interval, so any overshoot in a
            // long frame is dropped and the next fidget comes a full interval later.
            m_animTimer = 0.0f;
        }
    }

    public void OnResetClick()
    {
        // Close currently open dialogs in this stack, then instigate retirement
        OnCloseButtonClick();
        RetirementManager.instance.Retire();

        AudioManager.instance.Play("elected", false);
    }

    public void OnClaimClick()
    {
        // Close currently open dialogs in this stack, then claim banked prestige
        OnCloseButtonClick();
		// OnPurchaseComplete receives the purchased config and logs it together with the banked
		// amount captured in Populate.
		ShopManager.instance.PurchaseShopItem(ShopManager.instance.GetShopItemConfig("BankedPrestige"), OnPurchaseComplete);
    }

	private void OnPurchaseComplete(ShopItemConfig itemConfig)
	{
		PlayFabManager.instance.WritePlayerEvent("player_claimed_followers", new Dictionary<string, object>()
		{
			{ "gameMode", GameManager.instance.GetGameModeCommonProps() },
			{ "shopItemConfig", itemConfig },
			{ "candidateLevel", CandidateManager.instance.GetCandidateLevel().ToString() },
			{ "prestigeInBank", m_bankedPrestige }
		});
	}
}
