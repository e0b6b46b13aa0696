using Alvedex;

/// <summary>
/// Build information. No Cloud Build manifest ships with this build, so the text comes from the
/// device's version information.
/// </summary>
public static class UnityCloudBuildManifest
{
	/// <summary>
	/// For example "v1.2.0 Android".
	/// </summary>
	public static string GetInfoText()
	{
		return "v" + SystemInfoHelper.bundleVersion + " " + SystemInfoHelper.platform;
	}
}
