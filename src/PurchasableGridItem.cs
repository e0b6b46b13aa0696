/// <summary>
/// A class that can be purchased with a specific cost.
/// </summary>
public class PurchasableGridItem : IconAndLabelBehaviour
{
    /// <summary>
    /// Defaults mean no unique name and a cost of -1 with an empty cost type; subclasses override
    /// these.
    /// </summary>
    public virtual string GetUniqueName()
    {
        return null;
    }

    public virtual Alvedex.BigInteger GetCostAmount()
    {
        return -1;
    }

    public virtual string GetCostType()
    {
        return string.Empty;
    }

    /// <summary>
    /// Affordability depends only on the cost type and amount reported by the overrides.
    /// </summary>
    public virtual bool CanPurchase()
    {
        return MonoBehaviourSingleton<ResourceManager>.instance.HasResourceAmount(GetCostType(), GetCostAmount());
    }
}
