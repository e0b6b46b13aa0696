// Stand-in for UnityEngine.Assertions.Assert: the game imports the namespace but calls none of its checks, so the class is empty.
namespace UnityEngine.Assertions
{
	public static class Assert
	{
	}
}
