// Stand-in for UnityEngine.Audio.AudioMixerGroup: a channel of a mixer that sources play into.
namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
	}
}
