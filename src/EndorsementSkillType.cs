/// <summary>
/// Names the two endorsement skill kinds, basic and super.
/// </summary>
public class EndorsementSkillType {
    public const string BASIC = "basic";
    public const string SUPER = "super";
}
