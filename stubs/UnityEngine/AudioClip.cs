// Stand-in for UnityEngine.AudioClip: a sound asset; nothing is decoded, so every clip is a blank placeholder.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
	}
}
