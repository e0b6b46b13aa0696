/*
 * Picks a device quality tier once per process and applies it to Unity's frame rate and quality
 * level. GetCurrentDeviceQuality computes the tier on first use and caches it in static fields. On
 * Android and iOS it reads a quality config that ConfigManager loads lazily; every other platform
 * gets VeryHigh. DetectQualitySettings and IsLowEndDevice both read that cached tier, so the
 * device is classified only once however often they are called.
 */
using UnityEngine;

namespace Alvedex
{
    public class QualitySettingsHelper
    {
        /// <summary>
        /// Cached config; a null result from ConfigManager is not cached, so the load is retried on
        /// the next lookup.
        /// </summary>
        private static QualitySettingsConfig m_config;

        private static DeviceQuality m_currentDeviceQuality;

        /// <summary>
        /// A separate flag marks the cached tier as computed, since the enum field's default value
        /// can't signal "not yet computed".
        /// </summary>
        private static bool m_deviceQualityPopulated;

        public static DeviceQuality DetectQualitySettings()
        {
            DeviceQuality currentDeviceQuality = QualitySettingsHelper.GetCurrentDeviceQuality();
            // Low and Medium both target 30 fps; High, VeryHigh and any other tier get 60.
            if (currentDeviceQuality == DeviceQuality.Low)
            {
                Application.targetFrameRate = 30;
            }
            else if (currentDeviceQuality == DeviceQuality.Medium)
            {
                Application.targetFrameRate = 30;
            }
            else
            {
                Application.targetFrameRate = 60;
            }
            // The enum value is used directly as Unity's quality level index, so the DeviceQuality
            // order must match the project's quality levels. Passing true also applies expensive
            // changes such as anti-aliasing.
            QualitySettings.SetQualityLevel((int)currentDeviceQuality, true);
            return currentDeviceQuality;
        }

        public static bool IsLowEndDevice()
        {
            return QualitySettingsHelper.GetCurrentDeviceQuality() == DeviceQuality.Low;
        }

        public static DeviceQuality GetCurrentDeviceQuality()
        {
            if (!QualitySettingsHelper.m_deviceQualityPopulated)
            {
                if (PlatformUtil.isAndroid)
                {
                    QualitySettingsHelper.m_currentDeviceQuality = QualitySettingsHelper.GetDeviceQualityForAndroid();
                }
                else if (PlatformUtil.isIPhone)
                {
                    QualitySettingsHelper.m_currentDeviceQuality = QualitySettingsHelper.GetDeviceQualityForIOS();
                }
                else
                {
                    QualitySettingsHelper.m_currentDeviceQuality = DeviceQuality.VeryHigh;
                }
                QualitySettingsHelper.m_deviceQualityPopulated = true;
            }
            return QualitySettingsHelper.m_currentDeviceQuality;
        }

        /// <summary>
        /// An exact device-model entry in the config wins. Otherwise memory decides: meeting both
        /// default minimums gives AndroidDefault, meeting both medium minimums gives Medium, and
        /// anything less gives Low. Example: 2048 MB video and 3000 MB system memory against
        /// default minimums of 3000/4000 and medium minimums of 1024/2000 gives Medium. A missing
        /// config returns Low.
        /// </summary>
        private static DeviceQuality GetDeviceQualityForAndroid()
        {
            DeviceQuality result = DeviceQuality.Low;
            string deviceModel = SystemInfo.deviceModel;
            QualitySettingsConfig qualitySettingsConfig = QualitySettingsHelper.GetQualitySettingsConfig();
            if (qualitySettingsConfig != null)
            {
                if (qualitySettingsConfig.Android != null && qualitySettingsConfig.Android.ContainsKey(deviceModel))
                {
                    result = qualitySettingsConfig.Android[deviceModel];
                }
                else if (SystemInfo.graphicsMemorySize >= qualitySettingsConfig.AndroidMinVideoMemoryDefault && SystemInfo.systemMemorySize >= qualitySettingsConfig.AndroidMinSystemMemoryDefault)
                {
                    result = qualitySettingsConfig.AndroidDefault;
                }
                else if (SystemInfo.graphicsMemorySize >= qualitySettingsConfig.AndroidMinVideoMemoryMedium && SystemInfo.systemMemorySize >= qualitySettingsConfig.AndroidMinSystemMemoryMedium)
                {
                    result = DeviceQuality.Medium;
                }
                else
                {
                    result = DeviceQuality.Low;
                }
            }
            return result;
        }

        /// <summary>
        /// No memory thresholds are used on iOS: an unlisted model gets IPhonePlayerDefault, and a
        /// missing config returns Low.
        /// </summary>
        private static DeviceQuality GetDeviceQualityForIOS()
        {
            DeviceQuality result = DeviceQuality.Low;
            string deviceModel = SystemInfo.deviceModel;
            QualitySettingsConfig qualitySettingsConfig = QualitySettingsHelper.GetQualitySettingsConfig();
            if (qualitySettingsConfig != null)
            {
                if (qualitySettingsConfig.IPhonePlayer != null && qualitySettingsConfig.IPhonePlayer.ContainsKey(deviceModel))
                {
                    result = qualitySettingsConfig.IPhonePlayer[deviceModel];
                }
                else
                {
                    result = qualitySettingsConfig.IPhonePlayerDefault;
                }
            }
            return result;
        }

        private static QualitySettingsConfig GetQualitySettingsConfig()
        {
            if (QualitySettingsHelper.m_config == null)
            {
                QualitySettingsHelper.m_config = MonoBehaviourSingleton<ConfigManager>.instance.GetConfig<QualitySettingsConfig>("quality", "quality_settings", false);
            }
            return QualitySettingsHelper.m_config;
        }
    }
}
