/*
 * Connects the game to the Kongregate API. PreInitialize loads the game config and the
 * "kongregate" environment block, and Initialize reads that block without null checks, so
 * PreInitialize must complete first. Initialize writes per-platform KongregateAPI.Settings, starts
 * the API, then polls each frame until it is ready or until Update flags a timeout, and copies the
 * user identity into properties. Native events come back by name through OnEvent, which refreshes
 * identity, grants the login bonus and raises the C# events. Most public calls do nothing until
 * initialized is true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using KongregateMobileAPIModels;
using Alvedex;
using System;
using MiniJSON;
using Newtonsoft.Json;
using Fabric.Crashlytics;

public class KongregateManager : MonoBehaviourSingleton<KongregateManager>
{
	/// <summary>
	/// Seconds to wait for the API to become ready. A positive "timeoutPeriod" in the environment
	/// replaces it during Initialize.
	/// </summary>
	protected const float DEFAULT_TIMEOUT_PERIOD = 10.0f;

	//
	// Fields
	//

	public event System.Action GameAuthChangedListeners;

	public event System.Action PanelClosedListeners;

	public event System.Action PanelOpeningListeners;

	#region Public Properties

	public KongregateConfig config
	{
		get;
		private set;
	}

	public JSONNode environment
	{
		get;
		private set;
	}

	public bool initializing
	{
		get;
		private set;
	}

	public bool initialized
	{
		get;
		private set;
	}

	// Timeout period in seconds . 
	public float timeoutPeriod
	{
		get;
		private set;
	}

	// Whether API connection timed out.
	public bool timedOut
	{
		get;
		private set;
	}

	public string apiDomain
	{
		get;
		private set;
	}

	public string apiKey
	{
		get;
		private set;
	}

	public long gameId
	{
		get;
		private set;
	}

	public int swrveAppId
	{
		get;
		private set;
	}

	public string swrveApiKey
	{
		get;
		private set;
	}

	public bool isGuest
	{
		get;
		private set;
	}

	public long userId
	{
		get;
		private set;
	}

	public string authToken
	{
		get;
		private set;
	}

	public string username
	{
		get;
		private set;
	}

	public string adjustOfferwall
	{
		get;
		private set;
	}

	public string adjustRewardVideo
	{
		get;
		private set;
	}

	public float timeOutStartTime
	{
		get;
		private set;
	}

	#endregion

	//
	// Methods
	//

	public KongregateManager() : base()
	{
		timeoutPeriod = DEFAULT_TIMEOUT_PERIOD;
	}

	/// <summary>
	/// timeOutStartTime is set only on the device path of Initialize, so this check stays idle in
	/// the editor. Example: a start of 5.0 and a period of 10 set timedOut once real time passes
	/// 15.0, which ends the wait loop in Initialize. realtimeSinceStartup is not affected by
	/// Time.timeScale.
	/// </summary>
	private void Update()
	{
		// Handle timeout.
		if (initializing && timeOutStartTime > 0 && !timedOut)
		{
			float currentTime = Time.realtimeSinceStartup;
			if (currentTime > (timeOutStartTime + timeoutPeriod))
			{
				timedOut = true;
			}
		}
	}

	// Check if the API is ready (initialized and ready to go).
	public bool IsReady()
	{
		// Returns false until Initialize has finished, even if the underlying API already reports
		// ready.
		bool ret = false;
		if (initialized)
		{
			ret = KongregateAPI.GetAPI().IsReady();
		}
		return ret;
	}

	public IEnumerator PreInitialize()
	{
		config = MonoBehaviourSingleton<ConfigManager>.instance.GetConfig<KongregateConfig>("config", "kongregate", false);
		if (config == null)
		{
			StopAllCoroutines();
			yield return null;
		}

		environment = MonoBehaviourSingleton<EnvironmentManager>.instance.GetConfigValue("kongregate");
		if (environment == null)
		{
			Debug.LogError("Failed to load kongregate environment config.");

			// So we don't keep calling Initialize() in other parts of the code.
			StopAllCoroutines();
			yield return null;
		}

		SetDirty();
		yield return null;
	}

	public IEnumerator Initialize()
	{
		// Repeat calls do nothing while a run is in progress or after it has finished. Only Reset
		// clears both flags.
		if (!initializing && !initialized)
		{
			initializing = true;

			float configTimeoutPeriod = environment["timeoutPeriod"].AsFloat;
			// Only a positive configured value replaces the default period.
			if (configTimeoutPeriod > 0)
			{
				timeoutPeriod = configTimeoutPeriod;
			}


			apiDomain = environment["apiDomain"];
			apiKey = environment["apiKey"];

			// Web builds take the game id and Swrve keys from web-specific keys. Convert.ToInt64
			// and Convert.ToInt32 throw on non-numeric text.
			if (PlatformUtil.isWeb)
			{
				KongregateAPI.Settings.WebEnabled = true;

				gameId = System.Convert.ToInt64((string)environment["webGameId"]);
				swrveAppId = System.Convert.ToInt32((string)environment["WebPlayer"]["swrveAppID"]);
				swrveApiKey = environment["WebPlayer"]["swrveApiKey"];
			}
			else
			{
				KongregateAPI.Settings.WebEnabled = false;

				gameId = System.Convert.ToInt64((string)environment["gameID"]);

				if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
				{
					// The block is looked up by the enum name, so the environment needs
					// "IPhonePlayer" and "Android" keys.
					JSONNode kongregatePlatformConfig = environment[Application.platform.ToString()];
					swrveAppId = System.Convert.ToInt32((string)kongregatePlatformConfig["swrveAppID"]);
					swrveApiKey = kongregatePlatformConfig["swrveApiKey"];
				}

				JSONNode adjustConfig = environment["adjust"];
				if (adjustConfig != null)
				{
					KongregateAPI.Settings.AdjustAppToken = adjustConfig["appToken"];
					KongregateAPI.Settings.AdjustEnvironment = adjustConfig["environment"];
				
					// Maps the install, sale and session event names to their Adjust tokens from
					// the environment.
					KongregateAPI.Settings.AdjustEventTokenMap = new Dictionary<string, object>()
				    {
				    	{ "install", (string)adjustConfig["installEventToken"] },
						{ "sale", (string)adjustConfig["saleEventToken"] },
						{ "session", (string)adjustConfig["sessionEventToken"] },
				    };
				
					adjustOfferwall = adjustConfig["offerwall"];
					adjustRewardVideo = adjustConfig["rewardvideo"];
			    }
			}

			// All settings must be assigned before KongregateAPI.Initialize below, which starts
			// the API with them.
			KongregateAPI.Settings.Debug = environment["debug"].AsBool;
			KongregateAPI.Settings.SwrveAppId = swrveAppId;
			KongregateAPI.Settings.SwrveApiKey = swrveApiKey;
			KongregateAPI.Settings.ApiDomain = apiDomain;

			if (PlatformUtil.isAndroid)
			{
				// swrve_google_project_id
				KongregateAPI.Settings.SwrveConfig = new Dictionary<string, object>()
				{
					{ "swrve.pushEnabled", true },
					{ "swrve.senderId", "YOUR_PUSH_SENDER_ID" },
				};
			}
			else if (PlatformUtil.isIPhone)
			{
				KongregateAPI.Settings.SwrveConfig = new Dictionary<string, object>()
				{
					{ "swrve.pushEnabled", true },
					{ "swrve.autoCollectDeviceToken", false },
				};
			}

			KongregateAPI.Settings.PanelOrientationOverride = "portraitSensor";

			if (!PlatformUtil.isEditor)
			{
				Debug.Log("gameId: " + gameId);
			}

			var kongregate = KongregateAPI.Initialize(gameId, apiKey);

			// Disable Native Rendering of the Mobile Leaderboard Submit Button
			kongregate.Mobile.ButtonSetNativeRendering(false);

			// Set event listener callback
			kongregate.SetEventListener(MonoBehaviourSingleton<KongregateManager>.instance.name, "OnEvent");

			// Set analytics common props callback
			kongregate.Analytics.SetCommonPropsCallback(KongregateCommonPropsHelper.GetCommonProps);

			// Set swrve callback
			kongregate.Analytics.SetSwrveButtonListener(MonoBehaviourSingleton<KongregateManager>.instance.name, "OnSwrveAction");

			SetDirty();

			// When in unity editor, we do a phony login.
			if (Application.isEditor)
			{
				// In the editor the wait is skipped. Identity comes from an enabled "testUser"
				// block; otherwise the user is a guest.
				JSONNode testUserConfig = environment["testUser"];
				if (testUserConfig != null && testUserConfig["enabled"].AsBool)
				{
					isGuest = false;
					userId = testUserConfig["userId"].AsInt;
					authToken = testUserConfig["authToken"];
					username = testUserConfig["username"];
				}
				else
				{
					isGuest = true;
				}
			}
			else
			{
				// Starts the clock that Update checks, then yields one frame per poll.
				timeOutStartTime = Time.realtimeSinceStartup;
				while (!kongregate.IsReady() && !timedOut)
				{
					yield return null;
				}

				// After a timeout the identity fields keep their previous values, and
				// initialization still completes below.
				if (!timedOut)
				{
					isGuest = kongregate.Services.IsGuest();
					userId = kongregate.Services.GetUserId();
					authToken = kongregate.Services.GetGameAuthToken();
					username = kongregate.Services.GetUsername();

					// Set custom keys for crashlytics
					Crashlytics.SetKeyValue("kongregateId", userId.ToString());
					Crashlytics.SetKeyValue("kongregateIsGuest", isGuest.ToString());
					// GetSessionId accepts the initializing state, so it can read the API here.
					Crashlytics.SetKeyValue("kSessionId", GetSessionId());
					Crashlytics.SetUserName(username);
				}
				else
				{
					Debug.LogError("Kongregate API connection timed out after waiting for " + timeoutPeriod + " seconds.");
				}
			}

			// Set after a timeout and in the editor too, so the guarded public calls run; IsReady
			// still asks the API itself.
			initialized = true;
			initializing = false;

			SetDirty();
		}

		yield return null;
	}

	// Resets everything.
	public void Reset()
	{
		// Also stops an Initialize coroutine that is still polling. config, environment and the
		// API keys are kept, so Initialize can run again without PreInitialize.
		StopAllCoroutines();

		initialized = false;
		initializing = false;
		timedOut = false;
		
		isGuest = false;
		userId = 0;
		authToken = null;
		username = null;

		timeOutStartTime = 0;

		SetDirty();
	}

	// Called when the game loses focus.
	public void Pause()
	{
		// Forwarded only after Initialize has finished, since the API is created there.
		if (initialized)
		{
			KongregateAPI.GetAPI().OnPause();
		}
	}

	// Called when the game regains focus.
	public void Resume()
	{
		if (initialized)
		{
			KongregateAPI.GetAPI().OnResume();
		}
	}

	#region Event Handlers

	/// <summary>
	/// Dispatches on the native event name. Resource-update events and unknown names are ignored.
	/// </summary>
	private void OnEvent(string eventName)
	{
		Debug.Log("OnEvent " + eventName);

		switch (eventName)
		{
			case "KONG_API_EVENT_READY":
			{
				OnReady();
			}
			break;

			case "KONG_API_EVENT_GAME_AUTH_TOKEN_CHANGED":
			{
				OnGameAuthChanged();
			}
			break;

			case "KONG_API_EVENT_SWRVE_RESOURCES_UPDATED":
			{

			}
			break;

			case "KONG_API_EVENT_CLOSED_KONGREGATE":
			{
				if (PanelClosedListeners != null)
				{
					PanelClosedListeners();
				}
			}
			break;

			case "KONG_API_EVENT_OPENING_KONGREGATE":
			{
				if (PanelOpeningListeners != null)
				{
					PanelOpeningListeners();
				}
			}
			break;

			case "KONG_API_EVENT_SERVICE_UNAVAILABLE":
			{
				OnServiceUnavailable();
			}
			break;

			default:
			{
			}
			break;
		}
	}

	private void OnReady()
	{
		// Only web builds notify the Kreds manager that the API has loaded.
		if (PlatformUtil.isWeb)
		{
			MonoBehaviourSingleton<KongregateKredsManager>.instance.OnKongregateAPILoaded();
		}
	}

	private void OnGameAuthChanged()
	{
		// Before initialization the event is ignored, because Initialize reads the identity
		// itself. Identity is refreshed first, then the login bonus is granted, then listeners
		// run, so listeners see both the new fields and the granted item.
		if (initialized)
		{
			KongregateAPI api = KongregateAPI.GetAPI();
			isGuest = api.Services.IsGuest();
			userId = api.Services.GetUserId();
			authToken = api.Services.GetGameAuthToken();
			username = api.Services.GetUsername();

			SetDirty();

			TryGrantLoginBonusItem();

			if (GameAuthChangedListeners != null)
			{
				GameAuthChangedListeners();
			}
		}
	}

	private void OnServiceUnavailable()
	{
		Debug.LogError("KONG_API_EVENT_SERVICE_UNAVAILABLE");
	}

	private void OnSwrveAction(string action)
	{
		Debug.Log("OnSwrveAction: " + action); // {"store":"weekly_cash","action":"item_show"}

		Dictionary<string, object> dict = null;
		// Malformed JSON is swallowed and leaves dict null, so the action is ignored.
		try
		{
			dict = JsonConvert.DeserializeObject<Dictionary<string, object>>(action);
		}
		catch { }

		if (dict != null && dict.ContainsKey("action"))
		{
			string actionName = dict["action"] as string;
			switch (actionName)
			{

			}
		}
	}

	#endregion

	#region Public API

	public void AddAnalyticsEvent(string collection, Dictionary<string, object> evt = null)
	{
		// Events sent before initialization are dropped without a warning; SubmitStat below does
		// the same.
		if (initialized)
		{
			KongregateAPI api = KongregateAPI.GetAPI();
			if (api != null)
			{
				api.Analytics.AddEvent(collection, evt);
			}
		}
	}

	public void SubmitStat(string name, long value)
	{
		if (initialized)
		{
			KongregateAPI api = KongregateAPI.GetAPI();
			if (api != null)
			{
				api.Stats.Submit(name, value);
			}
		}
	}

	public void ShowRegistrationBox()
	{
		KongregateAPI api = KongregateAPI.GetAPI();
		api.Mobile.OpenKongregateWindow();
	}

	public void GameUserUpdate(Dictionary<string, object> props)
	{
		KongregateAPI api = KongregateAPI.GetAPI();
		if (api != null)
		{
			api.Analytics.GameUserUpdate(props);
		}
	}

	public void SetUserProp(string propName, object propValue)
	{
		if (!string.IsNullOrEmpty(propName) && propValue != null)
		{
			// The value is stored as its string form; for example, 5 becomes "5". A null value or
			// an empty name sends nothing.
			Dictionary<string, object> props = new Dictionary<string, object> { { propName, propValue.ToString() } };
			GameUserUpdate(props);
		}
	}

	public string GetLoginBonusItemName()
	{
		// Returns null, with a warning, before initialization; HasLoginBonusItem then reports
		// false.
		string itemName = null;
		if (initialized)
		{
			itemName = config.loginBonusItemName;
		}
		else
		{
			Debug.LogWarning(GetType().Name + " is not initialized yet.");
		}
		return itemName;
	}

	public bool HasLoginBonusItem()
	{
		bool has = false;
		string itemName = GetLoginBonusItemName();
		if (!string.IsNullOrEmpty(itemName))
		{
			has = MonoBehaviourSingleton<ItemManager>.instance.HasItem(itemName);
		}
		return has;
	}

	// Will grant the login bonus item if a valid item name is defined.
	public bool TryGrantLoginBonusItem()
	{
		bool success = false;
		if (initialized)
		{
			if (MonoBehaviourSingleton<ItemManager>.instance.initialized)
			{
				if (!isGuest)
				{
					// Try grant the login bonus item, if guest, delay the granting until user logs in
					if (!HasLoginBonusItem())
					{
						string loginBonusItemName;
						loginBonusItemName = MonoBehaviourSingleton<KongregateManager>.instance.GetLoginBonusItemName();
						if (!string.IsNullOrEmpty(loginBonusItemName))
						{
							// add this item to item manager
							MonoBehaviourSingleton<ItemManager>.instance.AddItem(loginBonusItemName, 1);

							if (GameManager.IsReady())
							{
								MonoBehaviourSingleton<SessionManager>.instance.SaveUserImmediately(null, false);
							}

							success = true;
						}
					}
				}
			}
		}

		return success;
	}

	// Returns whether the kongregate K button should be visible.
	public bool IsKButtonVisible()
	{
		// Visible on every platform except web.
		return !PlatformUtil.isWeb;
	}

	public bool ShouldShowLoginBonusRedDot()
	{
		bool should = false;

		if (GameManager.IsReady())
		{
			// K button must be visible on this platform
			// User does not have the login bonus item.
			// FTUE kongregate task is not complete.
			if (IsKButtonVisible() && !HasLoginBonusItem() && !MonoBehaviourSingleton<FTUEManager>.instance.isKongregateFTUEFinished)
			{
				int secondsSinceUserCreation, minSecondsSinceUserCreation;

				// A threshold of zero or less disables the red dot. Example: with 3600, a user
				// created 4000 seconds ago sees it, and one created 3000 seconds ago does not.
				minSecondsSinceUserCreation = config.loginBonusRedDotPostCreatedAtPeriod;
				if (minSecondsSinceUserCreation > 0)
				{
					secondsSinceUserCreation = TimeHelper.GetTimeElapsedSinceEvent(MonoBehaviourSingleton<TimeManager>.instance.GetGlobalCreatedAtTime());
					if (secondsSinceUserCreation >= minSecondsSinceUserCreation)
					{
						should = true;
					}
				}
			}
		}

		return should;
	}

	public string GetSessionId()
	{ 
		// This value is returned before initialization or when the API or its analytics is
		// missing. Initialize reads it too, before initialized is set.
		string sessionId = "n/a";
		if (initialized || initializing)
		{
			KongregateAPI api = KongregateAPI.GetAPI();
			if (api != null && api.Analytics != null)
			{
				sessionId = api.Analytics.GetAutoStringProperty("session_id");
			}
		}
		return sessionId;
	}

	#endregion
}
