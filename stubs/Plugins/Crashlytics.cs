// Stand-in for Fabric.Crashlytics (the crash reporter): the keys and user it is told are written to the log.
using UnityEngine;

namespace Fabric.Crashlytics
{
	public class Crashlytics
	{
		public static void SetKeyValue(string key, string value)
		{
			Debug.Log("Crashlytics key " + key + " = " + value);
		}

		public static void SetUserName(string name)
		{
			Debug.Log("Crashlytics user name " + name);
		}

		public static void SetUserIdentifier(string identifier)
		{
			Debug.Log("Crashlytics user id " + identifier);
		}
	}
}
