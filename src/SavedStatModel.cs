/*
 * Holds one stat three ways: this game, all games combined, and the best single game; new
 * instances start at zero.
 */
using Alvedex;

[System.Serializable]
public class SavedStatModel : BaseModel 
{
	public BigInteger game	= null;
	public BigInteger all	= null;
	public BigInteger allMax	= null;

	public SavedStatModel()
	{
		ResetGameStats();
		ResetAllStats();
	}

	public void ResetGameStats()
	{
		game	= new BigInteger(0);
	}

	public void ResetAllStats()
	{
		all		= new BigInteger(0);
		allMax	= new BigInteger(0);
	}
}
