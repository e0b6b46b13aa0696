/*
 * Fills one candidate choice button from a CandidateItemConfig and passes the choice to
 * CandidateManager when clicked. Populate sets the localized upper-case name, a gender icon facing
 * according to alignment, and a background for each alignment. OnClick may ask for confirmation
 * before the selection is made.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectCandidateGridItem : MonoBehaviour
{
    [SerializeField]
    private Sprite conservativeBackground;
    [SerializeField]
    private Sprite liberalBackground;
    [SerializeField]
    public Text candidateName;
    [SerializeField]
    public Image candidateIcon;
    [SerializeField]
    public Image buttonImage;

    public CandidateItemConfig config { get; private set; }

    public void Populate(CandidateItemConfig config)
    {
        this.config = config;

        if (candidateName != null)
        {
            candidateName.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("candidate_name_" + config.name).ToUpper();
        }

        if (candidateIcon != null)
        {
            // The icon depends only on gender; alignment affects only its facing and the button
            // background.
            candidateIcon.sprite = MonoBehaviourSingleton<SpriteManager>.instance.GetCandidateIcon(config.gender);

            // Conservative candidates are mirrored on Y so they face the other way; others are
            // turned back, so a reused item loses the flip.
            Vector3 euler = candidateIcon.transform.eulerAngles;
            euler.y = (config.alignment == "conservative") ? 180 : 0;
            candidateIcon.transform.eulerAngles = euler;
        }

        if(buttonImage != null)
        {
            // Only conservative and liberal have backgrounds; any other alignment keeps whatever
            // sprite the image already had.
            if(config.alignment == "conservative")
            {
                buttonImage.sprite = conservativeBackground;
            }
            else if (config.alignment == "liberal")
            {
                buttonImage.sprite = liberalBackground;
            }
        }
    }

    public void OnClick()
    {
        // In the default game mode, a player whose saved alignment_select_any stat is zero or less
        // gets a confirm dialog naming the alignment, and selection happens only if they accept;
        // in every other case selection is immediate.
        if (MonoBehaviourSingleton<GameManager>.instance.gameMode == GameMode.Default && MonoBehaviourSingleton<UserManager>.instance.GetSavedStatAllValue("alignment_select_any") <= 0)
        {
            var options = new ConfirmDialog.Options();
            options.titleText = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ConfirmAlignment_Title");
            options.messageText = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ConfirmAlignment_Body", new System.Collections.Generic.Dictionary<string, string>
            {
                { "name", MonoBehaviourSingleton<LocalizationManager>.instance.GetText("alignment_name_" + config.alignment) }
            });
            options.acceptButtonCallback = () =>
            {
                MonoBehaviourSingleton<CandidateManager>.instance.SelectCandidate(config);
            };
            DialogHelper.DisplayFancyConfirm(options, UncleSamState.Neutral_Idle);
        }
        else
        {
            MonoBehaviourSingleton<CandidateManager>.instance.SelectCandidate(config);

            // UserEvent mode never takes the dialog branch, so in that mode the intro FTUE attempt
            // always follows the selection directly.
            if (MonoBehaviourSingleton<GameManager>.instance.gameMode == GameMode.UserEvent)
            {
                MonoBehaviourSingleton<FTUEManager>.instance.TryTriggerUserEventIntroFTUE();
            }
        }
    }
}
