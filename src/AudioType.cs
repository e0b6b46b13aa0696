/// <summary>
/// The mixer group a clip plays through. Global, so that it hides UnityEngine.AudioType.
/// </summary>
public enum AudioType
{
    BGM,
    SFX
}
