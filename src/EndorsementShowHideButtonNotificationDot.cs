/// <summary>
/// The red dot on an endorsement's show/hide skills button: shown while a skill of the endorsement
/// can be levelled up.
/// </summary>
public class EndorsementShowHideButtonNotificationDot : UINotificationDot
{
    public EndorsementItemConfig config;

    protected override bool ShouldShow()
    {
        return config != null && MonoBehaviourSingleton<EndorsementManager>.instance.CanSkillUpEndorsement(config);
    }
}
