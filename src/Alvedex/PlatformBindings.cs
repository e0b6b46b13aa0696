/*
 * Static helpers that reach Android Java code through Unity's JNI bridge. Each call looks up the
 * activity that hosts Unity through the UnityPlayer class. It then either reads package data
 * through the application context and package manager, or calls a method on that activity by its
 * string name. No state is kept between calls, and every call builds fresh Java proxies. The
 * activity methods are matched only by name and argument types at runtime, so renaming one on
 * either side breaks the call without any compile error.
 */
using System;
using UnityEngine;

namespace Alvedex
{
    /// <summary>
    /// C-Sharp wrappers around Android platform framework.
    /// </summary>
    public class PlatformBindings
    {
        /// <summary>
        /// Returns the running app's package name, read through the application context rather than
        /// the activity.
        /// </summary>
        public static string GetBundleIdentifier()
        {
            AndroidJavaClass javaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            // currentActivity is a static field on UnityPlayer that holds the activity hosting the
            // Unity view.
            AndroidJavaObject context = javaClass.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject applicationContext = context.Call<AndroidJavaObject>("getApplicationContext");
            string packageName = applicationContext.Call<string>("getPackageName");
            return packageName;
        }

        /// <summary>
        /// Returns the versionName string from the app's PackageInfo, which is the user-facing
        /// version text, not the integer version code.
        /// </summary>
        public static string GetBundleVersion()
        {
            AndroidJavaClass javaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activityContext = javaClass.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaObject applicationContext = activityContext.Call<AndroidJavaObject>("getApplicationContext");
            AndroidJavaObject packageManager = applicationContext.Call<AndroidJavaObject>("getPackageManager");
            string packageName = applicationContext.Call<string>("getPackageName");

            // A flags value of 0 requests no optional PackageInfo sections; versionName is filled
            // in without them.
            AndroidJavaObject packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", packageName, 0);
            string versionName = packageInfo.Get<string>("versionName");
            return versionName;
        }

        public static void RegisterForPushNotifications()
        {
            // Not implemented
        }

        /// <summary>
        /// Always returns true without querying Android.
        /// </summary>
        public static bool AreLocalNotificationsEnabled()
        {
            // Android -> true
            return true;
        }

        public static void RegisterForLocalNotifications()
        {
            // Not Needed
        }

        /// <summary>
        /// Turns the absolute fire date into a whole-second delay from now and passes it, with the
        /// message, to the activity method of the same name. For example, a fireDate 90.6 s ahead
        /// gives 91, because Convert.ToInt32 rounds to the nearest integer (ties go to even). A
        /// fireDate in the past gives a negative delay, which is passed on unchanged. A span beyond
        /// int range makes Convert.ToInt32 throw OverflowException.
        /// </summary>
        public static void ScheduleLocalNotification(LocalNotificationModel entry)
        {
            AndroidJavaClass javaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activityContext = javaClass.GetStatic<AndroidJavaObject>("currentActivity");

            int delayInSeconds = Convert.ToInt32((entry.fireDate - DateTime.Now).TotalSeconds);
            activityContext.Call("ScheduleLocalNotification", entry.message, delayInSeconds);
        }

        public static void CancelAllNotifications()
        {
            AndroidJavaClass javaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activityContext = javaClass.GetStatic<AndroidJavaObject>("currentActivity");
            // The Java-side method is named ClearAllLocalNotifications, which differs from this C#
            // method's name.
            activityContext.Call("ClearAllLocalNotifications");
        }

        public static void PresentGameCenterLogin()
        {
            AndroidJavaClass javaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activityContext = javaClass.GetStatic<AndroidJavaObject>("currentActivity");
            activityContext.Call("PresentGameCenterLogin");
        }

        public static void SignOutOfGameCenter()
        {
            AndroidJavaClass javaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activityContext = javaClass.GetStatic<AndroidJavaObject>("currentActivity");
            activityContext.Call("SignOutOfGameCenter");
        }

        public static bool IsUserGCConnected()
        {
            AndroidJavaClass javaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activityContext = javaClass.GetStatic<AndroidJavaObject>("currentActivity");
            // Returns whatever boolean the activity's IsUserGCConnected method returns.
            bool connected = activityContext.Call<bool>("IsUserGCConnected"); 
            return connected;
        }

        public static void AutoAuthenticateGameCenter()
        {
            AndroidJavaClass javaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activityContext = javaClass.GetStatic<AndroidJavaObject>("currentActivity");
            // The Java-side method is named AuthenticateGCUser.
            activityContext.Call("AuthenticateGCUser");
        }

        public static void ShowGameCenterAchievements()
        {
            AndroidJavaClass javaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activityContext = javaClass.GetStatic<AndroidJavaObject>("currentActivity");
            activityContext.Call("ShowAchievements");
        }

        public static void UnlockGameCenterAchievement(string achievementId)
        {
            AndroidJavaClass javaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activityContext = javaClass.GetStatic<AndroidJavaObject>("currentActivity");
            // achievementId is sent as a Java string argument to the activity's UnlockAchievement.
            activityContext.Call("UnlockAchievement", achievementId);
        }
        
        public static bool HasStorageAvailableForBytes(long bytes)
        {
            AndroidJavaClass javaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activityContext = javaClass.GetStatic<AndroidJavaObject>("currentActivity");

            long storageAvailable = activityContext.Call<long>("GetTotalBytesAvailable");
            // The comparison is strict, so asking for exactly the available byte count returns
            // false.
            return storageAvailable > bytes;
        }

    }
}
