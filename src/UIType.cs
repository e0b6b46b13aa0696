/// <summary>
/// The UI layout: Mobile on Android and iPhone, Desktop on the web.
/// </summary>
public enum UIType
{
    Mobile,
    Desktop
}
