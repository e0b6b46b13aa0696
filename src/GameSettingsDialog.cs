/*
 * Settings screen with toggle icons for scientific notation, background music and sound effects,
 * plus read-only time-travel and PlayFab account lines. Each toggle flips the value in
 * UserGameSettingsManager, then redraws the icons from that manager through Refresh, so the icons
 * always follow the stored settings. The audio toggles also apply the new mute state to
 * AudioManager. The info lines are filled once, in Start.
 */
using Alvedex;
using UnityEngine;
using UnityEngine.UI;

public class GameSettingsDialog : BaseDialog
{
    // Serialized Fields

    [SerializeField]
    private Image m_scientificNotationIcon;
    [SerializeField]
    private Sprite m_scientificNotationChecked;
    [SerializeField]
    private Sprite m_scientificNotationUnchecked;
    [SerializeField]
    private Image m_bgmIcon;
    [SerializeField]
    private Sprite m_bgmOn;
    [SerializeField]
    private Sprite m_bgmOff;
    [SerializeField]
    private Image m_sfxIcon;
    [SerializeField]
    private Sprite m_sfxOn;
    [SerializeField]
    private Sprite m_sfxOff;
    [SerializeField]
    private Text m_timeTravelInfo;
    [SerializeField]
    private Text m_playFabInfo;

    // Implementation

    protected override void Start()
    {
        base.Start();

        Refresh();

        if (m_timeTravelInfo)
        {
            int timeTravelDuration = MonoBehaviourSingleton<TimeManager>.instance.GetTimeTravelDuration();
            // A zero or negative duration blanks the line instead of printing a zero time.
            if (timeTravelDuration > 0)
            {
                m_timeTravelInfo.text = "Time Travel: " + TimeUtil.FormatTime(timeTravelDuration);
            } 
            else 
            {
                m_timeTravelInfo.text = string.Empty;
            }
        }

        if (m_playFabInfo)
        {
            string playFabId = MonoBehaviourSingleton<PlayFabManager>.instance.playFabId;
            // Not being logged in takes precedence over an empty id. In both cases, the id
            // placeholder receives a localized message instead of an id.
            if (!PlayFab.PlayFabClientAPI.IsClientLoggedIn())
            {
                playFabId = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("PlayFabNotLoggedIn");
            }
            else if (string.IsNullOrEmpty(playFabId))
            {
                playFabId = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("PlayFabIdIsEmpty");
            }

            System.Collections.Generic.Dictionary<string, string> args = new System.Collections.Generic.Dictionary<string, string>();
            args.Add("id", playFabId);

            m_playFabInfo.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("PlayFabInfo", args);
        }
    }

    // Button Handlers

    public void OnScientificNotationToggle()
    {
        MonoBehaviourSingleton<UserGameSettingsManager>.instance.scientificNotation = !MonoBehaviourSingleton<UserGameSettingsManager>.instance.scientificNotation;

        Refresh();

        // FindObjectsOfType returns only active objects, so inactive upgrade items are not
        // notified of the change.
        UpgradeGridItem[] upgradeGridItems = FindObjectsOfType<UpgradeGridItem>();
        if (upgradeGridItems != null)
        {
            foreach (UpgradeGridItem upgradeGridItem in upgradeGridItems)
            {
                upgradeGridItem.OnScientificNotationChanged();
            }
        }
    }

    public void OnMuteBGMToggle()
    {
        // The new value is computed from the stored setting, applied to AudioManager, then stored.
        // Refresh reads the stored value, so storing must come before it.
        bool muteBGM = !MonoBehaviourSingleton<UserGameSettingsManager>.instance.muteBGM;

        MonoBehaviourSingleton<AudioManager>.instance.MuteBGM(muteBGM);
        MonoBehaviourSingleton<UserGameSettingsManager>.instance.muteBGM = muteBGM;

        Refresh();
    }

    public void OnMuteSFXToggle()
    {
        bool muteSFX = !MonoBehaviourSingleton<UserGameSettingsManager>.instance.muteSFX;

        MonoBehaviourSingleton<AudioManager>.instance.MuteSFX(muteSFX);
        MonoBehaviourSingleton<UserGameSettingsManager>.instance.muteSFX = muteSFX;

        Refresh();
    }

    private void Refresh()
    {
        if (m_scientificNotationIcon)
        {
            // Each icon follows its stored setting: a checked or muted setting picks the first
            // sprite of its pair, otherwise the second.
            m_scientificNotationIcon.sprite = MonoBehaviourSingleton<UserGameSettingsManager>.instance.scientificNotation ? m_scientificNotationChecked : m_scientificNotationUnchecked;
        }

        if (m_bgmIcon)
        {
            m_bgmIcon.sprite = MonoBehaviourSingleton<UserGameSettingsManager>.instance.muteBGM ? m_bgmOff : m_bgmOn;
        }

        if (m_sfxIcon)
        {
            m_sfxIcon.sprite = MonoBehaviourSingleton<UserGameSettingsManager>.instance.muteSFX ? m_sfxOff : m_sfxOn;
        }
    }
}
