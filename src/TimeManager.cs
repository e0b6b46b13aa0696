/*
 * Caches per-frame Unity time values for other code and estimates the current server time from the
 * last value set, advanced by the device time elapsed since then and a stored time-travel offset.
 * Creation, save and time-travel times are kept as timers on the user through UserManager.
 */
using System;
using UnityEngine;

using Alvedex;

public class TimeManager : MonoBehaviourSingleton<TimeManager>
{
	public long startTime { get; private set; }
	public int frameCount { get; private set; }
	public float realtimeSinceStartup { get; private set; }
	public float deltaTime { get; private set; }

	private int m_deviceTimeWhenServerTimeWasSet;
	private int m_serverTime;
	public int serverTime
	{
		get
		{
			// Adds the device time elapsed since the setter ran plus the time-travel offset: set
			// to 1000 at device time 50 and read at device time 80 with offset 10, it gives 1040.
			// Until a positive value has been set, it logs an error and returns 0.
			int serverTime = 0;
			if (m_serverTime > 0)
			{
				int elapsedTime = TimeUtil.GetDeviceTime() - m_deviceTimeWhenServerTimeWasSet;
				serverTime = m_serverTime + elapsedTime + GetTimeTravelDuration();
			}
			else
			{
				Debug.LogError("Server time has not been set yet.");
			}
			return serverTime;
		}
		set
		{
			m_serverTime = value;
			m_deviceTimeWhenServerTimeWasSet = TimeUtil.GetDeviceTime();

			if (!PlatformUtil.isEditor)
				Debug.Log("serverTime.set " + value);
		}
	}

	public int GetGlobalCreatedAtTime()
	{
		return MonoBehaviourSingleton<UserManager>.instance.GetTimer("createdAt", true, 0);
	}

	public void SetGlobalCreatedAtTime(int value)
	{
		MonoBehaviourSingleton<UserManager>.instance.SetTimer("createdAt", value, true);
	}

	public int GetGlobalSavedAtTime()
	{
		return MonoBehaviourSingleton<UserManager>.instance.GetTimer("savedAt", true, 0);
	}

	public void SetGlobalSavedAtTime(int value)
	{
		MonoBehaviourSingleton<UserManager>.instance.SetTimer("savedAt", value, true);
	}

	public int GetTimeTravelDuration()
	{
		return MonoBehaviourSingleton<UserManager>.instance.GetTimer("timeTravel", true, 0);
	}

	public void SetTimeTravelDuration(int value)
	{
		MonoBehaviourSingleton<UserManager>.instance.SetTimer("timeTravel", value, true);
		SetDirty();
	}

    private void Awake()
    {
        // Milliseconds since 0001-01-01 UTC, because DateTime ticks count from that point.
        startTime = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
    }

    void Update()
	{
		// cache references to hot unity properties that shouldn't change more than once
		frameCount = Time.frameCount;
		deltaTime = Time.deltaTime;
		realtimeSinceStartup = Time.realtimeSinceStartup;
	}
}
