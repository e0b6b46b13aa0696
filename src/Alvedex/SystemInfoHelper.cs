/*
 * Supplies device and build details to the rest of the program. Every value except platform is
 * computed on first read and kept in a static field for the life of the process, while platform
 * reads Application.platform each time. versionInfo reads bundleVersion and platform, so its first
 * read also fills the bundle version cache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alvedex
{
    /// <summary>
    /// Caches device and build details, each built lazily on first read.
    /// </summary>
    public class SystemInfoHelper
    {
        /// <summary>
        /// Each cache uses null to mean "not loaded yet", so a binding that returns null is called
        /// again on every read.
        /// </summary>
        private static string m_bundleIdentifier;

        private static string m_bundleVersion;

        private static string m_deviceUniqueIdentifier;

        private static Dictionary<string, string> m_systemInfo;

        private static Dictionary<string, string> m_versionInfo;

        public static string bundleIdentifier
        {
            get
            {
                if (SystemInfoHelper.m_bundleIdentifier == null)
                {
                    SystemInfoHelper.m_bundleIdentifier = PlatformBindings.GetBundleIdentifier();
                }
                return SystemInfoHelper.m_bundleIdentifier;
            }
        }

        public static string bundleVersion
        {
            get
            {
                if (SystemInfoHelper.m_bundleVersion == null)
                {
                    SystemInfoHelper.m_bundleVersion = PlatformBindings.GetBundleVersion();
                }
                return SystemInfoHelper.m_bundleVersion;
            }
        }

        public static string deviceUniqueIdentifier
        {
            get
            {
                if (SystemInfoHelper.m_deviceUniqueIdentifier == null)
                {
                    // The value is the first three letters of the platform name in lower case, a
                    // colon, then Unity's device identifier. For example, Android gives "and:"
                    // followed by the identifier.
                    SystemInfoHelper.m_deviceUniqueIdentifier = SystemInfoHelper.platform.ToString().Substring(0, 3).ToLower() + ":" + UnityEngine.SystemInfo.deviceUniqueIdentifier;
                }
                return SystemInfoHelper.m_deviceUniqueIdentifier;
            }
        }

        public static RuntimePlatform platform
        {
            get
            {
                // Not cached. deviceUniqueIdentifier and versionInfo both build on this value.
                return Application.platform;
            }
        }

        public static Dictionary<string, string> systemInfo
        {
            get
            {
                if (SystemInfoHelper.m_systemInfo == null)
                {
                    // Holds three fixed keys. deviceType is stored as the enum name, for example
                    // "Handheld".
                    SystemInfoHelper.m_systemInfo = new Dictionary<string, string>
                    {
                        {
                            "deviceModel",
                            UnityEngine.SystemInfo.deviceModel
                        },
                        {
                            "deviceType",
                            UnityEngine.SystemInfo.deviceType.ToString()
                        },
                        {
                            "operatingSystem",
                            UnityEngine.SystemInfo.operatingSystem
                        }
                    };
                }
                // The same dictionary instance is returned on every read, so a caller that edits
                // it changes what every later reader sees.
                return SystemInfoHelper.m_systemInfo;
            }
        }

        /// <summary>
        /// Built once, so values that change later are not picked up. On web builds the "webGameId"
        /// config value must exist and parse as an integer, or the first read throws.
        /// </summary>
        public static Dictionary<string, string> versionInfo
        {
            get
            {
                if (SystemInfoHelper.m_versionInfo == null)
                {
                    // The dictionary is assigned before the web branch runs. If the webGameId step
                    // throws, later reads return the cached dictionary without a "webGameId" entry
                    // instead of throwing again.
                    SystemInfoHelper.m_versionInfo = new Dictionary<string, string>
                    {
                        {
                            "bundleVersion",
                            bundleVersion
                        },
                        {
                            "platform",
                            SystemInfoHelper.platform.ToString()
                        }
                    };
                    if (PlatformUtil.isWeb)
                    {
                        // Converting through Int64 normalizes the text, so a stored "0042" is
                        // saved as "42".
                        long webGameId = Convert.ToInt64((string)MonoBehaviourSingleton<EnvironmentManager>.instance.GetConfigValue("kongregate")["webGameId"]);
                        SystemInfoHelper.m_versionInfo.Add("webGameId", webGameId.ToString());
                    }
                }
                return SystemInfoHelper.m_versionInfo;
            }
        }
    }
}
