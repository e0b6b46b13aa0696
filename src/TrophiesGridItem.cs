using UnityEngine;
using UnityEngine.UI;
using Alvedex;

/// <summary>
/// One trophy row: icon, title and description of the current tier, progress towards it, the
/// reward, and a claim button that is interactable while rewards are waiting.
/// </summary>
public class TrophiesGridItem : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private Text titleLabel;
    [SerializeField] private Text descriptionLabel;
    [SerializeField] private Text progressLabel;
    [SerializeField] private Text rewardLabel;
    [SerializeField] private Button claimButton;

    public TrophyEntry trophyEntry { get; private set; }

    public void Populate(TrophyEntry trophyEntry)
    {
        this.trophyEntry = trophyEntry;

        if (icon != null)
        {
            icon.sprite = MonoBehaviourSingleton<SpriteManager>.instance.GetTrophyIcon(trophyEntry.name);
        }

        Refresh();
    }

    public void Refresh()
    {
        if (trophyEntry == null)
        {
            return;
        }

        if (titleLabel != null)
        {
            titleLabel.text = trophyEntry.GetLocalizedTitle();
        }

        if (descriptionLabel != null)
        {
            descriptionLabel.text = trophyEntry.GetLocalizedDescription();
        }

        if (progressLabel != null)
        {
            progressLabel.text = BigIntegerUtil.Abbreviate(trophyEntry.progress, 3, true) + " / " + BigIntegerUtil.Abbreviate(trophyEntry.required, 3, true);
        }

        bool hasUnclaimedRewards = trophyEntry.HasUnclaimedRewards();

        if (rewardLabel != null)
        {
            // Waiting rewards are shown while there are any; otherwise the next tier's reward,
            // and nothing past the last tier.
            BigInteger reward = hasUnclaimedRewards ? trophyEntry.GetUnclaimedRewardAmount() : trophyEntry.GetCurrentTierRewardAmount();
            rewardLabel.text = (reward != null) ? BigIntegerUtil.Abbreviate(reward, 3, true) : string.Empty;
        }

        if (claimButton != null)
        {
            claimButton.interactable = hasUnclaimedRewards;
        }
    }

    public void OnClaimClick()
    {
        if (trophyEntry != null && trophyEntry.HasUnclaimedRewards())
        {
            MonoBehaviourSingleton<TrophyManager>.instance.ClaimTrophy(trophyEntry);
            Refresh();
        }
    }
}
