// Stand-in for PlayFab.ClientModels of the PlayFab client SDK: the requests and results of the calls the game
// makes, with the members it sets and reads.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
	public class GetPlayerCombinedInfoRequestParams
	{
		public bool GetTitleData;
		public bool GetUserData;
	}

	public class GetPlayerCombinedInfoResultPayload
	{
		public Dictionary<string, string> TitleData;
		public Dictionary<string, UserDataRecord> UserData;
		public uint UserDataVersion;
	}

	public class UserDataRecord
	{
		public string Value;
		public DateTime LastUpdated;
	}

	public class LoginWithCustomIDRequest
	{
		public string TitleId;
		public string CustomId;
		public bool? CreateAccount;
		public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
	}

	public class LoginWithKongregateRequest
	{
		public string TitleId;
		public string KongregateId;
		public string AuthTicket;
		public bool? CreateAccount;
		public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
	}

	public class LoginResult
	{
		public string PlayFabId;
		public bool NewlyCreated;
		public GetPlayerCombinedInfoResultPayload InfoResultPayload;
	}

	public class LinkKongregateAccountRequest
	{
		public string KongregateId;
		public string AuthTicket;
	}

	public class LinkKongregateAccountResult
	{
	}

	public class UnlinkCustomIDRequest
	{
		public string CustomId;
	}

	public class UnlinkCustomIDResult
	{
	}

	public class GetTitleDataRequest
	{
	}

	public class GetTitleDataResult
	{
		public Dictionary<string, string> Data;
	}

	public class GetUserDataRequest
	{
	}

	public class GetUserDataResult
	{
		public Dictionary<string, UserDataRecord> Data;
		public uint DataVersion;
	}

	public class UpdateUserDataRequest
	{
		public Dictionary<string, string> Data;
	}

	public class UpdateUserDataResult
	{
		public uint DataVersion;
	}

	public class ExecuteCloudScriptRequest
	{
		public string FunctionName;
		public object FunctionParameter;
	}

	public class ExecuteCloudScriptResult
	{
		public object FunctionResult;
	}

	public class WriteClientPlayerEventRequest
	{
		public string EventName;
		public DateTime? Timestamp;
		public Dictionary<string, object> Body;
	}

	public class WriteEventResponse
	{
	}

	public class ValidateGooglePlayPurchaseRequest
	{
		public string CurrencyCode;
		public uint? PurchasePrice;
		public string ReceiptJson;
		public string Signature;
	}

	public class ValidateGooglePlayPurchaseResult
	{
	}
}
