// Stand-in for the PlayFab client SDK (namespace PlayFab: PlayFabClientAPI, PlayFabSettings, PlayFabError,
// PlayFabErrorCode) together with the PlayFab server it talks to. The server keeps its accounts (custom id and
// Kongregate logins, user data with versions) in playfab_server.json in the data folder, reads title data from
// title_data.json beside this assembly, tells the time from the clock, logs player events, checks Kongregate
// tickets with the Kongregate stand-in and accepts only Google Play receipts the GoogleIAB stand-in issued.
// Answers come back through the callbacks on a later frame, as over a network.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
	// The values are those of the PlayFab API.
	public enum PlayFabErrorCode
	{
		Success = 0,
		Unknown = 1,
		ConnectionError = 2,
		InvalidParams = 1000,
		AccountNotFound = 1001,
		AccountAlreadyLinked = 1011,
		AccountNotLinked = 1014,
		InvalidReceipt = 1021,
		InvalidTicket = 1034,
		ServiceUnavailable = 1123,
		ExpiredAuthToken = 1153,
		InvalidKongregateToken = 1176
	}

	/// <summary>
	/// Lacks the SDK's ErrorDetails and GenerateErrorReport, so code that uses them does not build
	/// against this stub.
	/// </summary>
	public class PlayFabError
	{
		public int HttpCode;
		public string HttpStatus;
		public PlayFabErrorCode Error;
		public string ErrorMessage;
	}

	public static class PlayFabSettings
	{
		/// <summary>
		/// Nothing here reads TitleId, nor the TitleId of the login requests, so a login goes
		/// through without one, whereas the SDK throws a PlayFabException when neither is set.
		/// </summary>
		public static string TitleId;
	}

	public static class PlayFabClientAPI
	{
		public static bool IsClientLoggedIn()
		{
			return PlayFabServer.Current.loggedInId != null;
		}

		public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Send(false, server => server.LoginWithCustomId(request), resultCallback, errorCallback);
		}

		public static void LoginWithKongregate(LoginWithKongregateRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Send(false, server => server.LoginWithKongregate(request), resultCallback, errorCallback);
		}

		public static void LinkKongregate(LinkKongregateAccountRequest request, Action<LinkKongregateAccountResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Send(true, server => server.LinkKongregate(request), resultCallback, errorCallback);
		}

		public static void UnlinkCustomID(UnlinkCustomIDRequest request, Action<UnlinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Send(true, server => server.UnlinkCustomId(request), resultCallback, errorCallback);
		}

		public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Send(true, server => new GetTitleDataResult { Data = PlayFabServer.ReadTitleData() }, resultCallback, errorCallback);
		}

		public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Send(true, server => server.GetUserData(), resultCallback, errorCallback);
		}

		public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Send(true, server => server.UpdateUserData(request), resultCallback, errorCallback);
		}

		public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Send(true, server => server.ExecuteCloudScript(request), resultCallback, errorCallback);
		}

		public static void WritePlayerEvent(WriteClientPlayerEventRequest request, Action<WriteEventResponse> resultCallback, Action<PlayFabError> errorCallback)
		{
			Send(true, server => server.WritePlayerEvent(request), resultCallback, errorCallback);
		}

		public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Send(true, server => server.ValidateGooglePlayPurchase(request), resultCallback, errorCallback);
		}

		// The request reaches the server and its answer comes back on a later frame.
		private static void Send<TResult>(bool needsLogin, Func<PlayFabServer, TResult> handle, Action<TResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PluginLoop.Later(() =>
			{
				PlayFabServer server = PlayFabServer.Current;
				TResult result = default(TResult);
				PlayFabError error = null;
				try
				{
					// A call made before any login gets an InvalidTicket error through
					// errorCallback on a later frame, whereas the SDK throws a PlayFabException
					// (NotLoggedIn) at once from the calling method.
					if (needsLogin && server.loggedInId == null)
					{
						throw new PlayFabServer.Failure(PlayFabErrorCode.InvalidTicket, "Must be logged in to call this method");
					}
					result = handle(server);
				}
				catch (PlayFabServer.Failure failure)
				{
					error = failure.error;
				}

				if (error == null)
				{
					if (resultCallback != null)
					{
						resultCallback(result);
					}
				}
				else if (errorCallback != null)
				{
					errorCallback(error);
				}
			});
		}
	}

	internal class PlayFabServer
	{
		internal class Failure : Exception
		{
			public readonly PlayFabError error;

			public Failure(PlayFabErrorCode code, string message) : base(message)
			{
				bool unauthorized = code == PlayFabErrorCode.InvalidTicket || code == PlayFabErrorCode.ExpiredAuthToken;
				error = new PlayFabError
				{
					HttpCode = unauthorized ? 401 : 400,
					HttpStatus = unauthorized ? "Unauthorized" : "BadRequest",
					Error = code,
					ErrorMessage = message
				};
			}
		}

		private class Account
		{
			public string PlayFabId;
			public string CustomId;
			public string KongregateId;
			public DateTime Created;
			public uint DataVersion;
			public Dictionary<string, UserDataRecord> UserData = new Dictionary<string, UserDataRecord>();
		}

		private class State
		{
			public Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
		}

		private const string STATE_FILE = "playfab_server.json";

		private static PlayFabServer s_current;

		private readonly string m_path;
		private readonly State m_state;

		// The account this client is logged in to; null until a login succeeds.
		public string loggedInId;

		private PlayFabServer(string path)
		{
			m_path = path;
			m_state = PluginLoop.ReadJson<State>(path);
		}

		// The server of the current data folder.
		public static PlayFabServer Current
		{
			get
			{
				string path = PluginLoop.DataFile(STATE_FILE);
				if (s_current == null || s_current.m_path != path)
				{
					s_current = new PlayFabServer(path);
				}
				return s_current;
			}
		}

		public static Dictionary<string, string> ReadTitleData()
		{
			Dictionary<string, string> data = new Dictionary<string, string>();
			string json = PluginLoop.ReadShipped("title_data.json");
			if (json != null)
			{
				foreach (KeyValuePair<string, JToken> entry in JObject.Parse(json))
				{
					data[entry.Key] = entry.Value.Type == JTokenType.String ? (string)entry.Value : entry.Value.ToString(Formatting.None);
				}
			}
			return data;
		}

		private void Save()
		{
			PluginLoop.WriteJson(m_path, m_state);
		}

		private Account Find(Predicate<Account> match)
		{
			foreach (Account account in m_state.Accounts.Values)
			{
				if (match(account))
				{
					return account;
				}
			}
			return null;
		}

		private Account Me()
		{
			Account account;
			if (!m_state.Accounts.TryGetValue(loggedInId, out account))
			{
				throw new Failure(PlayFabErrorCode.InvalidTicket, "The session ticket is no longer valid");
			}
			return account;
		}

		private static Dictionary<string, UserDataRecord> CopyUserData(Account account)
		{
			Dictionary<string, UserDataRecord> data = new Dictionary<string, UserDataRecord>();
			foreach (KeyValuePair<string, UserDataRecord> entry in account.UserData)
			{
				data[entry.Key] = new UserDataRecord { Value = entry.Value.Value, LastUpdated = entry.Value.LastUpdated };
			}
			return data;
		}

		public LoginResult LoginWithCustomId(LoginWithCustomIDRequest request)
		{
			if (string.IsNullOrEmpty(request.CustomId))
			{
				throw new Failure(PlayFabErrorCode.InvalidParams, "CustomId is required");
			}
			Account account = Find(a => a.CustomId == request.CustomId);
			return Login(account, request.CreateAccount, request.InfoRequestParameters, a => a.CustomId = request.CustomId);
		}

		public LoginResult LoginWithKongregate(LoginWithKongregateRequest request)
		{
			if (!KongregateAPI.IsValidAuthTicket(request.KongregateId, request.AuthTicket))
			{
				throw new Failure(PlayFabErrorCode.InvalidKongregateToken, "Invalid Kongregate auth ticket");
			}
			Account account = Find(a => a.KongregateId == request.KongregateId);
			return Login(account, request.CreateAccount, request.InfoRequestParameters, a => a.KongregateId = request.KongregateId);
		}

		private LoginResult Login(Account account, bool? createAccount, GetPlayerCombinedInfoRequestParams info, Action<Account> link)
		{
			bool created = false;
			if (account == null)
			{
				if (createAccount != true)
				{
					throw new Failure(PlayFabErrorCode.AccountNotFound, "User not found");
				}
				account = new Account { PlayFabId = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant(), Created = DateTime.UtcNow };
				link(account);
				m_state.Accounts[account.PlayFabId] = account;
				Save();
				created = true;
			}
			loggedInId = account.PlayFabId;
			Debug.Log("PlayFab server: logged in " + account.PlayFabId + (created ? " (new account)" : ""));

			GetPlayerCombinedInfoResultPayload payload = null;
			if (info != null)
			{
				payload = new GetPlayerCombinedInfoResultPayload();
				if (info.GetTitleData)
				{
					payload.TitleData = ReadTitleData();
				}
				if (info.GetUserData)
				{
					payload.UserData = CopyUserData(account);
					payload.UserDataVersion = account.DataVersion;
				}
			}
			return new LoginResult { PlayFabId = account.PlayFabId, NewlyCreated = created, InfoResultPayload = payload };
		}

		public LinkKongregateAccountResult LinkKongregate(LinkKongregateAccountRequest request)
		{
			Account me = Me();
			if (!KongregateAPI.IsValidAuthTicket(request.KongregateId, request.AuthTicket))
			{
				throw new Failure(PlayFabErrorCode.InvalidKongregateToken, "Invalid Kongregate auth ticket");
			}
			if (Find(a => a.KongregateId == request.KongregateId && a != me) != null)
			{
				throw new Failure(PlayFabErrorCode.AccountAlreadyLinked, "This Kongregate account is already linked to another player");
			}
			if (me.KongregateId != null && me.KongregateId != request.KongregateId)
			{
				throw new Failure(PlayFabErrorCode.AccountAlreadyLinked, "This player is already linked to another Kongregate account");
			}
			me.KongregateId = request.KongregateId;
			Save();
			return new LinkKongregateAccountResult();
		}

		public UnlinkCustomIDResult UnlinkCustomId(UnlinkCustomIDRequest request)
		{
			Account me = Me();
			if (me.CustomId == null || (request.CustomId != null && request.CustomId != me.CustomId))
			{
				throw new Failure(PlayFabErrorCode.AccountNotLinked, "No such custom id is linked to this player");
			}
			me.CustomId = null;
			Save();
			return new UnlinkCustomIDResult();
		}

		public GetUserDataResult GetUserData()
		{
			Account me = Me();
			return new GetUserDataResult { Data = CopyUserData(me), DataVersion = me.DataVersion };
		}

		public UpdateUserDataResult UpdateUserData(UpdateUserDataRequest request)
		{
			Account me = Me();
			if (request.Data == null)
			{
				throw new Failure(PlayFabErrorCode.InvalidParams, "Data is required");
			}
			foreach (KeyValuePair<string, string> entry in request.Data)
			{
				if (entry.Value == null)
				{
					me.UserData.Remove(entry.Key);
				}
				else
				{
					me.UserData[entry.Key] = new UserDataRecord { Value = entry.Value, LastUpdated = DateTime.UtcNow };
				}
			}
			me.DataVersion++;
			Save();
			return new UpdateUserDataResult { DataVersion = me.DataVersion };
		}

		public ExecuteCloudScriptResult ExecuteCloudScript(ExecuteCloudScriptRequest request)
		{
			ExecuteCloudScriptResult result = new ExecuteCloudScriptResult();
			switch (request.FunctionName)
			{
				case "getServerTime":
					result.FunctionResult = new Dictionary<string, object> { { "serverTime", (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() } };
					break;

				default:
					Debug.LogWarning("PlayFab server: no cloud script function " + request.FunctionName);
					break;
			}
			return result;
		}

		public WriteEventResponse WritePlayerEvent(WriteClientPlayerEventRequest request)
		{
			DateTime timestamp = request.Timestamp ?? DateTime.UtcNow;
			Debug.Log("PlayFab server: player " + loggedInId + " event " + request.EventName + " at " + timestamp.ToString("o") + " " + JsonConvert.SerializeObject(request.Body));
			return new WriteEventResponse();
		}

		public ValidateGooglePlayPurchaseResult ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request)
		{
			if (!GoogleIAB.IsIssuedReceipt(request.ReceiptJson, request.Signature))
			{
				throw new Failure(PlayFabErrorCode.InvalidReceipt, "The receipt is not a valid Google Play receipt");
			}
			Debug.Log("PlayFab server: player " + loggedInId + " Google Play receipt valid, " + request.PurchasePrice + " " + request.CurrencyCode);
			return new ValidateGooglePlayPurchaseResult();
		}
	}
}
