// Stand-in for the Supersonic (ironSource) ads SDK (Supersonic.Agent, SupersonicEvents, SupersonicConfig,
// SupersonicError, SupersonicPlacement). Once initialized a rewarded video is always available: showing it opens
// it, plays it for a second, rewards the player and closes it, each as SupersonicEvents on a later frame; unless a
// test's own call has set Supersonic.testVideosClosedEarly, then the player closes it before the end, unrewarded.
// The offerwall opens and closes again with no credits earned; a test's own call may set
// Supersonic.testOfferwallCredits, which the next credits poll then reports as earned.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Supersonic
{
	// Off unless a test sets it: then rewarded videos close before their end, with no reward.
	public static bool testVideosClosedEarly;

	// Zero unless a test sets it: then the next getOfferwallCredits reports these credits once.
	public static int testOfferwallCredits;

	private static SupersonicAgent s_agent;

	public static SupersonicAgent Agent
	{
		get
		{
			if (s_agent == null)
			{
				s_agent = new SupersonicAgent();
			}
			return s_agent;
		}
	}
}

public class SupersonicAgent
{
	private const float VIDEO_LENGTH = 1f;
	private const float OFFERWALL_VISIT = 1f;

	private bool m_rewardedVideoReady;
	private bool m_offerwallReady;
	private bool m_showing;

	public void start()
	{
		Debug.Log("Supersonic started");
	}

	public void initRewardedVideo(string appKey, string userId)
	{
		PluginLoop.Later(() =>
		{
			m_rewardedVideoReady = true;
			SupersonicEvents.RaiseRewardedVideoInitSuccess();
			SupersonicEvents.RaiseVideoAvailabilityChanged(true);
		});
	}

	public void initOfferwall(string appKey, string userId)
	{
		PluginLoop.Later(() =>
		{
			m_offerwallReady = true;
			SupersonicEvents.RaiseOfferwallInitSuccess();
		});
	}

	public bool isRewardedVideoAvailable()
	{
		return m_rewardedVideoReady;
	}

	public void showRewardedVideo()
	{
		if (!m_rewardedVideoReady || m_showing)
		{
			PluginLoop.Later(() => SupersonicEvents.RaiseRewardedVideoShowFail(new SupersonicError(509, "No rewarded video to show")));
			return;
		}
		m_showing = true;
		PluginLoop.Later(() =>
		{
			SupersonicEvents.RaiseRewardedVideoAdOpened();
			SupersonicEvents.RaiseVideoStart();
			PluginLoop.Later(() =>
			{
				SupersonicEvents.RaiseVideoEnd();
				if (!Supersonic.testVideosClosedEarly)
				{
					SupersonicEvents.RaiseRewardedVideoAdRewarded(new SupersonicPlacement("DefaultRewardedVideo", "Reward", 1));
				}
				PluginLoop.Later(() =>
				{
					m_showing = false;
					SupersonicEvents.RaiseRewardedVideoAdClosed();
				});
			}, VIDEO_LENGTH);
		});
	}

	public void showOfferwall()
	{
		if (!m_offerwallReady || m_showing)
		{
			PluginLoop.Later(() => SupersonicEvents.RaiseOfferwallShowFail(new SupersonicError(509, "No offerwall to show")));
			return;
		}
		m_showing = true;
		PluginLoop.Later(() =>
		{
			SupersonicEvents.RaiseOfferwallOpened();
			PluginLoop.Later(() =>
			{
				m_showing = false;
				SupersonicEvents.RaiseOfferwallClosed();
			}, OFFERWALL_VISIT);
		});
	}

	// No offer is ever completed here, so there are no credits to report unless a test has set some.
	public void getOfferwallCredits()
	{
		long credits = Supersonic.testOfferwallCredits;
		Supersonic.testOfferwallCredits = 0;
		if (credits <= 0)
		{
			Debug.Log("Supersonic offerwall credits: none");
			return;
		}
		// A number, as the SDK's JSON reports it.
		PluginLoop.Later(() => SupersonicEvents.RaiseOfferwallAdCredited(new Dictionary<string, object> { { "credits", credits } }));
	}

	public void onPause()
	{
		Debug.Log("Supersonic paused");
	}

	public void onResume()
	{
		Debug.Log("Supersonic resumed");
	}
}

public class SupersonicConfig
{
	private static SupersonicConfig s_instance;

	public static SupersonicConfig Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new SupersonicConfig();
			}
			return s_instance;
		}
	}

	public void setClientSideCallbacks(bool enabled)
	{
		Debug.Log("Supersonic client side callbacks " + enabled);
	}
}

public class SupersonicError
{
	private readonly int m_code;
	private readonly string m_description;

	public SupersonicError(int code, string description)
	{
		m_code = code;
		m_description = description;
	}

	public string getDescription()
	{
		return m_description;
	}

	public override string ToString()
	{
		return m_code + " : " + m_description;
	}
}

public class SupersonicPlacement
{
	private readonly string m_placementName;
	private readonly string m_rewardName;
	private readonly int m_rewardAmount;

	public SupersonicPlacement(string placementName, string rewardName, int rewardAmount)
	{
		m_placementName = placementName;
		m_rewardName = rewardName;
		m_rewardAmount = rewardAmount;
	}

	public override string ToString()
	{
		return m_placementName + " : " + m_rewardAmount + " " + m_rewardName;
	}
}

public static class SupersonicEvents
{
	public static event Action onRewardedVideoInitSuccessEvent;
	public static event Action onRewardedVideoAdOpenedEvent;
	public static event Action onRewardedVideoAdClosedEvent;
	public static event Action onVideoStartEvent;
	public static event Action onVideoEndEvent;
	public static event Action onOfferwallInitSuccessEvent;
	public static event Action onOfferwallOpenedEvent;
	public static event Action onOfferwallClosedEvent;
	public static event Action<bool> onVideoAvailabilityChangedEvent;
	public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent;
	public static event Action<SupersonicError> onRewardedVideoShowFailEvent;
	public static event Action<SupersonicError> onOfferwallShowFailEvent;
	public static event Action<Dictionary<string, object>> onOfferwallAdCreditedEvent;
	// Initialization and credit polls always succeed here, so these never fire.
#pragma warning disable 0067
	public static event Action<SupersonicError> onRewardedVideoInitFailEvent;
	public static event Action<SupersonicError> onOfferwallInitFailEvent;
	public static event Action<SupersonicError> onGetOfferwallCreditsFailEvent;
#pragma warning restore 0067

	internal static void RaiseRewardedVideoInitSuccess() => onRewardedVideoInitSuccessEvent?.Invoke();
	internal static void RaiseRewardedVideoAdOpened() => onRewardedVideoAdOpenedEvent?.Invoke();
	internal static void RaiseRewardedVideoAdClosed() => onRewardedVideoAdClosedEvent?.Invoke();
	internal static void RaiseVideoStart() => onVideoStartEvent?.Invoke();
	internal static void RaiseVideoEnd() => onVideoEndEvent?.Invoke();
	internal static void RaiseOfferwallInitSuccess() => onOfferwallInitSuccessEvent?.Invoke();
	internal static void RaiseOfferwallOpened() => onOfferwallOpenedEvent?.Invoke();
	internal static void RaiseOfferwallClosed() => onOfferwallClosedEvent?.Invoke();
	internal static void RaiseVideoAvailabilityChanged(bool available) => onVideoAvailabilityChangedEvent?.Invoke(available);
	internal static void RaiseRewardedVideoAdRewarded(SupersonicPlacement placement) => onRewardedVideoAdRewardedEvent?.Invoke(placement);
	internal static void RaiseRewardedVideoShowFail(SupersonicError error) => onRewardedVideoShowFailEvent?.Invoke(error);
	internal static void RaiseOfferwallShowFail(SupersonicError error) => onOfferwallShowFailEvent?.Invoke(error);
	internal static void RaiseOfferwallAdCredited(Dictionary<string, object> credits) => onOfferwallAdCreditedEvent?.Invoke(credits);
}
