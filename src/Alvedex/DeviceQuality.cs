namespace Alvedex
{
    /// <summary>
    /// The device quality tier. The value is passed to QualitySettings.SetQualityLevel, so the
    /// order matches the project's quality levels: Low 0, Medium 1, High 2, VeryHigh 3.
    /// </summary>
    public enum DeviceQuality
    {
        Low,
        Medium,
        High,
        VeryHigh
    }
}
