// Stand-in for UnityEngine.DeviceType: the kinds of device SystemInfo.deviceType reports.
namespace UnityEngine
{
	public enum DeviceType
	{
		Unknown,
		Handheld,
		Console,
		Desktop
	}
}
