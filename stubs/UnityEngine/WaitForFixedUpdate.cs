// Stand-in for UnityEngine.WaitForFixedUpdate: a coroutine waits for the next fixed step (the start of the next frame).
namespace UnityEngine
{
	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}
}
