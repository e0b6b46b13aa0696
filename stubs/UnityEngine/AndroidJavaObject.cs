// Stand-in for UnityEngine.AndroidJavaObject: a Java object on the device; here the console device answers the calls the game makes.
using System;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// The device's objects: the activity (currentActivity), its application context, the package
	/// manager and the package info. They answer getPackageName with Application.identifier and
	/// versionName with Application.version, report no Game Center (Google Play games) user, give
	/// the free bytes of the data folder's disk, and print the notifications and other requests
	/// they get on the console.
	/// </summary>
	public class AndroidJavaObject : IDisposable
	{
		internal readonly string m_ClassName;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_ClassName = className;
		}

		public T Get<T>(string fieldName)
		{
			if (m_ClassName == "android.content.pm.PackageInfo" && fieldName == "versionName")
			{
				return (T)(object)Application.version;
			}
			throw new Exception("java.lang.NoSuchFieldError: no field " + fieldName + " in " + m_ClassName);
		}

		public T GetStatic<T>(string fieldName)
		{
			if (m_ClassName == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
			{
				return (T)(object)new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
			}
			throw new Exception("java.lang.NoSuchFieldError: no static field " + fieldName + " in " + m_ClassName);
		}

		public T Call<T>(string methodName, params object[] args)
		{
			object result = null;
			switch (methodName)
			{
				case "getApplicationContext":
					result = new AndroidJavaObject("android.app.Application");
					break;
				case "getPackageManager":
					result = new AndroidJavaObject("android.content.pm.PackageManager");
					break;
				case "getPackageName":
					result = Application.identifier;
					break;
				case "getPackageInfo":
					if ((string)args[0] != Application.identifier)
					{
						throw new Exception("android.content.pm.PackageManager$NameNotFoundException: " + args[0]);
					}
					result = new AndroidJavaObject("android.content.pm.PackageInfo");
					break;
				case "IsUserGCConnected":
					result = false;
					break;
				case "GetTotalBytesAvailable":
					Directory.CreateDirectory(Application.persistentDataPath);
					result = new DriveInfo(Path.GetFullPath(Application.persistentDataPath)).AvailableFreeSpace;
					break;
				default:
					throw new Exception("java.lang.NoSuchMethodError: no method " + methodName + " in " + m_ClassName);
			}
			return (T)result;
		}

		public void Call(string methodName, params object[] args)
		{
			switch (methodName)
			{
				case "ScheduleLocalNotification":
					Host.Print("[notification] in " + args[1] + " s: " + args[0]);
					break;
				case "ClearAllLocalNotifications":
					Host.Print("[notification] all cleared");
					break;
				case "AuthenticateGCUser":
				case "PresentGameCenterLogin":
				case "SignOutOfGameCenter":
				case "ShowAchievements":
				case "UnlockAchievement":
					Host.Print("[device] " + methodName + (args.Length > 0 ? " " + string.Join(", ", args) : ""));
					break;
				default:
					throw new Exception("java.lang.NoSuchMethodError: no method " + methodName + " in " + m_ClassName);
			}
		}

		public void Dispose()
		{
		}
	}
}
