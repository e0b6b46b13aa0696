/// <summary>
/// Stored cast time and charge start time for one spell.
/// </summary>
public class SpellModel : BaseModel
{
	public int castTime				= 0;
	public int startChargeTime		= 0;
}
