/// <summary>
/// The web store's Kongregate kreds. Purchases on the web wait until the Kongregate API has
/// loaded, because the user's balance comes with it.
/// </summary>
public class KongregateKredsManager : MonoBehaviourSingleton<KongregateKredsManager>
{
	public bool initialized { get; private set; }

	/// <summary>
	/// Called by KongregateManager on the web once the API is ready.
	/// </summary>
	public void OnKongregateAPILoaded()
	{
		initialized = true;
	}
}
