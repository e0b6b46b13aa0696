/*
 * Serializable record of the selected candidate's traits, level and progress.
 */
using Alvedex;

public class CandidateModel : BaseModel 
{
	public string alignment			= null;
	public string gender			= null;
	public int level				= 0;
	public BigInteger progress		= new BigInteger();
}
