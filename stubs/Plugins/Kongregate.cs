// Stand-in for the Kongregate mobile/web SDK (KongregateAPI with its Settings and its Mobile, Services, Stats and
// Analytics parts). It is ready at once and starts as a guest; the Kongregate window signs in the user named by
// the environment variable KONGREGATE_USER (default: the login name), keeps that user signed in across restarts
// (kongregate_session.json in the data folder) and sends the SDK's events to the listener GameObject. Analytics
// events, stats and user properties are written to the log.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class KongregateAPI
{
	public static class Settings
	{
		public static bool WebEnabled;
		public static bool Debug;
		public static string AdjustAppToken;
		public static string AdjustEnvironment;
		public static Dictionary<string, object> AdjustEventTokenMap;
		public static int SwrveAppId;
		public static string SwrveApiKey;
		public static string ApiDomain;
		public static Dictionary<string, object> SwrveConfig;
		public static string PanelOrientationOverride;
	}

	private class Session
	{
		public string username;
		public long userId;
		public string authToken;
	}

	private const string SESSION_FILE = "kongregate_session.json";

	private static KongregateAPI s_api;

	private readonly string m_sessionPath;
	private readonly Session m_session;
	private readonly string m_analyticsSessionId = Guid.NewGuid().ToString();
	private string m_listenerObject;
	private string m_listenerMethod;

	public MobileApi Mobile { get; private set; }
	public ServicesApi Services { get; private set; }
	public StatsApi Stats { get; private set; }
	public AnalyticsApi Analytics { get; private set; }

	private KongregateAPI(long gameId, string apiKey)
	{
		m_sessionPath = PluginLoop.DataFile(SESSION_FILE);
		m_session = PluginLoop.ReadJson<Session>(m_sessionPath);
		Mobile = new MobileApi(this);
		Services = new ServicesApi(this);
		Stats = new StatsApi();
		Analytics = new AnalyticsApi(this);
		UnityEngine.Debug.Log("Kongregate initialized: game " + gameId + (Services.IsGuest() ? ", guest" : ", user " + m_session.username));
	}

	/// <summary>
	/// gameId is only logged and apiKey is ignored, while the real SDK uses both to connect. A
	/// later call returns the same instance unless the data folder has changed.
	/// </summary>
	public static KongregateAPI Initialize(long gameId, string apiKey)
	{
		if (s_api == null || s_api.m_sessionPath != PluginLoop.DataFile(SESSION_FILE))
		{
			s_api = new KongregateAPI(gameId, apiKey);
		}
		return s_api;
	}

	public static KongregateAPI GetAPI()
	{
		return s_api;
	}

	public bool IsReady()
	{
		return true;
	}

	public void OnPause()
	{
		UnityEngine.Debug.Log("Kongregate paused");
	}

	public void OnResume()
	{
		UnityEngine.Debug.Log("Kongregate resumed");
	}

	public void SetEventListener(string gameObjectName, string methodName)
	{
		m_listenerObject = gameObjectName;
		m_listenerMethod = methodName;
		PluginLoop.Later(() => SendEvent("KONG_API_EVENT_READY"));
	}

	private void SendEvent(string eventName)
	{
		PluginLoop.SendMessageTo(m_listenerObject, m_listenerMethod, eventName);
	}

	// The Kongregate window: a guest signs in there, then the window closes.
	private void OpenWindow()
	{
		PluginLoop.Later(() =>
		{
			SendEvent("KONG_API_EVENT_OPENING_KONGREGATE");
			PluginLoop.Later(() =>
			{
				if (Services.IsGuest())
				{
					SignIn();
				}
				PluginLoop.Later(() => SendEvent("KONG_API_EVENT_CLOSED_KONGREGATE"));
			});
		});
	}

	private void SignIn()
	{
		string username = Environment.GetEnvironmentVariable("KONGREGATE_USER");
		if (string.IsNullOrEmpty(username))
		{
			username = Environment.UserName;
		}
		m_session.username = username;
		m_session.userId = UserIdOf(username);
		m_session.authToken = Guid.NewGuid().ToString("N");
		PluginLoop.WriteJson(m_sessionPath, m_session);
		UnityEngine.Debug.Log("Kongregate signed in " + username + " (" + m_session.userId + ")");
		SendEvent("KONG_API_EVENT_GAME_AUTH_TOKEN_CHANGED");
	}

	// Kongregate user ids are numbers: the same name always gives the same id.
	private static long UserIdOf(string username)
	{
		ulong hash = 14695981039346656037UL;
		foreach (char c in username.ToLowerInvariant())
		{
			hash = (hash ^ c) * 1099511628211UL;
		}
		return 100000000L + (long)(hash % 900000000UL);
	}

	// Asked by the PlayFab stand-in: whether the ticket is the current game auth token of that Kongregate user.
	internal static bool IsValidAuthTicket(string kongregateId, string authTicket)
	{
		return s_api != null && !s_api.Services.IsGuest() && !string.IsNullOrEmpty(authTicket) && s_api.m_session.userId.ToString() == kongregateId && s_api.m_session.authToken == authTicket;
	}

	public class MobileApi
	{
		private readonly KongregateAPI m_api;
		private bool m_nativeRendering = true;

		internal MobileApi(KongregateAPI api)
		{
			m_api = api;
		}

		/// <summary>
		/// The flag only feeds the log line here, while the real SDK changes how its button is
		/// drawn.
		/// </summary>
		public void ButtonSetNativeRendering(bool enabled)
		{
			m_nativeRendering = enabled;
			UnityEngine.Debug.Log("Kongregate button native rendering " + m_nativeRendering);
		}

		public void OpenKongregateWindow()
		{
			m_api.OpenWindow();
		}
	}

	public class ServicesApi
	{
		private readonly KongregateAPI m_api;

		internal ServicesApi(KongregateAPI api)
		{
			m_api = api;
		}

		public bool IsGuest()
		{
			return string.IsNullOrEmpty(m_api.m_session.username);
		}

		public long GetUserId()
		{
			return IsGuest() ? 0 : m_api.m_session.userId;
		}

		public string GetGameAuthToken()
		{
			return IsGuest() ? string.Empty : m_api.m_session.authToken;
		}

		public string GetUsername()
		{
			return IsGuest() ? "Guest" : m_api.m_session.username;
		}
	}

	public class StatsApi
	{
		public void Submit(string statName, long value)
		{
			UnityEngine.Debug.Log("Kongregate stat " + statName + " = " + value);
		}
	}

	public class AnalyticsApi
	{
		private readonly KongregateAPI m_api;
		private Func<Dictionary<string, object>> m_commonPropsCallback;

		internal AnalyticsApi(KongregateAPI api)
		{
			m_api = api;
		}

		public void SetCommonPropsCallback(Func<Dictionary<string, object>> callback)
		{
			m_commonPropsCallback = callback;
		}

		// No Swrve campaign runs here, so no button action is ever sent to this listener.
		public void SetSwrveButtonListener(string gameObjectName, string methodName)
		{
			UnityEngine.Debug.Log("Kongregate Swrve button listener " + gameObjectName + "." + methodName);
		}

		public void AddEvent(string collection, Dictionary<string, object> evt)
		{
			Dictionary<string, object> fields = new Dictionary<string, object>();
			if (m_commonPropsCallback != null)
			{
				Dictionary<string, object> commonProps = m_commonPropsCallback();
				if (commonProps != null)
				{
					foreach (KeyValuePair<string, object> prop in commonProps)
					{
						fields[prop.Key] = prop.Value;
					}
				}
			}
			if (evt != null)
			{
				foreach (KeyValuePair<string, object> field in evt)
				{
					fields[field.Key] = field.Value;
				}
			}
			Log("event " + collection, fields);
		}

		public void AddEvent(string adjustEventToken)
		{
			UnityEngine.Debug.Log("Kongregate Adjust event " + adjustEventToken);
		}

		public void GameUserUpdate(Dictionary<string, object> props)
		{
			Log("user update", props);
		}

		public void StartPurchase(string productId, int quantity, Dictionary<string, object> data)
		{
			Log("start purchase " + productId + " x" + quantity, data);
		}

		public void FinishPurchase(string result, string purchaseData, Dictionary<string, object> data)
		{
			FinishPurchase(result, purchaseData, data, null);
		}

		public void FinishPurchase(string result, string purchaseData, Dictionary<string, object> data, string signature)
		{
			Log("finish purchase " + result + " receipt " + (purchaseData ?? "none"), data);
		}

		/// <summary>
		/// Only session_id has a value here: a GUID fixed for the life of this API instance. Any
		/// other name gives null, while the real SDK fills many automatic properties.
		/// </summary>
		public string GetAutoStringProperty(string propertyName)
		{
			return propertyName == "session_id" ? m_api.m_analyticsSessionId : null;
		}

		private static void Log(string what, Dictionary<string, object> fields)
		{
			UnityEngine.Debug.Log("Kongregate analytics " + what + " " + JsonConvert.SerializeObject(fields));
		}
	}
}
