// Stand-in for the namespace KongregateMobileAPIModels of the Kongregate SDK: KongregateManager imports it
// and uses nothing in it, so only the namespace is kept.
namespace KongregateMobileAPIModels
{
	internal static class Models
	{
	}
}
