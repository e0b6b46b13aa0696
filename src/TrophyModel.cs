/// <summary>
/// Stored reached tier and claimed tier for one trophy.
/// </summary>
public class TrophyModel : BaseModel 
{
	public int currTier		= 0;
	public int claimedTier	= 0;
}
