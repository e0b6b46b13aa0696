// Stand-in for MiniJSON (the small JSON parser for Unity): KongregateManager imports the namespace and calls
// nothing in it, so only the namespace is kept.
namespace MiniJSON
{
	internal static class Json
	{
	}
}
