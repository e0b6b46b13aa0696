/*
 * Schedules local notifications through PlatformBindings. scheduledNotifications mirrors what was
 * handed to the platform and is emptied whenever everything is cancelled. PreInitialize loads the
 * config, asks for permission on non-web platforms and clears all pending notifications.
 * Scheduling sorts a batch and shifts fire times so they respect a quiet period and a minimum gap.
 * Per-type on/off flags live in LocalStorage, with defaults taken from the config.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Alvedex;

public class NotificationManager : MonoBehaviourSingleton<NotificationManager>
{
	/// <summary>
	/// Holds the running scheduling pass so that a new request can stop it.
	/// </summary>
	private Coroutine m_scheduleCoroutine;

	#region Public Properties

	public NotificationsConfig config
	{
		get;
		private set;
	}

	public List<LocalNotificationModel> scheduledNotifications
	{
		get;
		private set;
	}

	#endregion

	#region Public API

	public NotificationManager() : base()
	{
		this.scheduledNotifications = new List<LocalNotificationModel>();
	}

	public IEnumerator PreInitialize()
	{
		// Load config
		config = MonoBehaviourSingleton<ConfigManager>.instance.GetConfig<NotificationsConfig>("config", "notifications", false);
		if (config == null)
		{
			StopAllCoroutines();
			yield return null;
		}

		SetDirty();

		if (!PlatformUtil.isWeb)
		{
			RegisterForLocalNotifications();
			yield return null;
		}

		yield return StartCoroutine(CancelScheduledLocalNotifications());
	}

	public bool AreLocalNotificationsEnabled()
	{
		return PlatformBindings.AreLocalNotificationsEnabled();
	}

	public void RegisterForLocalNotifications()
	{
		if (!AreLocalNotificationsEnabled())
		{
			PlatformBindings.RegisterForLocalNotifications();
		}
	}

	public string GetLocalStorageKey(LocalNotificationType notifType)
	{
		return LocalStorageConstants.LOCAL_NOTIF_ENABLED_PREFIX + "_" + notifType.ToString();
	}

	public bool IsTypeEnabledInitially(LocalNotificationType notifType)
	{
		bool enabled = true;
		// The default of true holds only when the config or map is null. A type missing from the
		// map yields false, because TryGetValue sets the out value to false on a miss.
		if (config != null && config.enabledInitially != null)
		{
			config.enabledInitially.TryGetValue(notifType, out enabled);
		}
		return enabled;
	}

	public bool CanDisableType(LocalNotificationType notifType)
	{
		bool canDisable = true;
		if (config != null && config.canBeDisabled != null)
		{
			// As above, a type missing from the map cannot be disabled.
			config.canBeDisabled.TryGetValue(notifType, out canDisable);
		}
		return canDisable;
	}

	public bool IsTypeEnabled(LocalNotificationType notifType)
	{
		bool enabled = true;

		// Types that cannot be disabled always report enabled, whatever is stored.
		if (CanDisableType(notifType))
		{
			enabled = LocalStorage.Get(GetLocalStorageKey(notifType), IsTypeEnabledInitially(notifType));
		}

		return enabled;
	}

	public void ToggleTypeEnabled(LocalNotificationType notifType)
	{
		if (CanDisableType(notifType))
		{
			bool enabled = IsTypeEnabled(notifType);
			bool newEnabled = !enabled;

			LocalStorage.Set(GetLocalStorageKey(notifType), newEnabled, true);
		}
		else
		{
			Debug.LogWarning("Cannot disable local notif type " + notifType);
		}
	}

	public IEnumerator CancelScheduledLocalNotifications()
	{
		scheduledNotifications.Clear();
		SetDirty();

		PlatformBindings.CancelAllNotifications();

		yield return null;
	}

	private void ScheduleLocalNotification(LocalNotificationModel localNotif)
	{
		scheduledNotifications.Add(localNotif);
		SetDirty();

		PlatformBindings.ScheduleLocalNotification(localNotif);
	}

	private IEnumerator ScheduleLocalNotificationsInternal(List<LocalNotificationModel> notifications, bool cancelScheduledNotifications = true)
	{
		// Defers the work by one frame.
		yield return null;

		if (cancelScheduledNotifications)
		{
			yield return StartCoroutine(CancelScheduledLocalNotifications());
		}

		if (config != null)
		{
			// Notifications must be in time order for the spacing below. The fire dates of the
			// caller's models are changed in place.
			notifications.Sort();

			int lastDelay = 0;

			foreach (LocalNotificationModel notification in notifications)
			{
				if (config.testMode)
				{
					notification.fireDate = System.DateTime.Now;
				}

				int secondsFromNow = Convert.ToInt32((notification.fireDate - System.DateTime.Now).TotalSeconds);
				// Notifications already in the past are skipped.
				if (secondsFromNow >= 0)
				{
					// Example with quietPeriod 600 and queueInterval 300: one due in 120 seconds
					// moves to 600. The next, due at 700, moves to 900, the earliest allowed slot.
					// One due at 2000 is kept.
					if (lastDelay == 0 && config.quietPeriod > 0 && secondsFromNow < config.quietPeriod)
					{
						int delta = config.quietPeriod - secondsFromNow;
						notification.fireDate = notification.fireDate.AddSeconds(delta);
						lastDelay = config.quietPeriod;
					}
					else
					{
						int nextAllowedDelay = lastDelay + config.queueInterval;
						if (lastDelay > 0 && config.queueInterval > 0 && secondsFromNow < nextAllowedDelay)
						{
							int delta = nextAllowedDelay - secondsFromNow;
							notification.fireDate = notification.fireDate.AddSeconds(delta);
							lastDelay = nextAllowedDelay;
						}
						else
						{
							lastDelay = secondsFromNow;
						}
					}

					ScheduleLocalNotification(notification);
					yield return null;
				}
			}
		}
		else
		{
			Debug.LogWarning("Notifications config is not available.");
		}
	}

	public void ScheduleLocalNotifications(List<LocalNotificationModel> notifications, bool cancelScheduledNotifications = true)
	{
		if (AreLocalNotificationsEnabled())
		{
			// A new request stops the earlier pass, so notifications that pass already scheduled
			// stay scheduled. Nothing happens while the platform reports local notifications
			// disabled.
			if (m_scheduleCoroutine != null)
			{
				StopCoroutine(m_scheduleCoroutine);
			}

			m_scheduleCoroutine = StartCoroutine(ScheduleLocalNotificationsInternal(notifications, cancelScheduledNotifications));
		}
	}

	#endregion
}
