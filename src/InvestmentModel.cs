/// <summary>
/// Stored count and production time for one owned investment.
/// </summary>
public class InvestmentModel : BaseModel
{
	public int amount			= 0;
	public float productionTime	= 0;
}
