using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using Alvedex;

/// <summary>
/// This model represents all user data exposed
/// </summary>
[Serializable]
public class UserModel : BaseModel, System.ICloneable 
{
	/// <summary>
	/// data
	/// </summary>
	public Dictionary<string, SpellModel> spells			= new Dictionary<string, SpellModel>();
	public Dictionary<string, InvestmentModel> investments	= new Dictionary<string, InvestmentModel>();
	public Dictionary<string, int> upgrades					= new Dictionary<string, int>();
	public Dictionary<string, int> endorsements				= new Dictionary<string, int>();
	public Dictionary<string, TrophyModel> trophies			= new Dictionary<string, TrophyModel>();
	public CandidateModel selectedCandidate					= new CandidateModel();
	public Dictionary<string, BigInteger> resources			= new Dictionary<string, BigInteger>();
	public Dictionary<string, SavedStatModel> savedStats	= new Dictionary<string, SavedStatModel>();
	public Dictionary<string, int> items					= new Dictionary<string, int>();
	public Dictionary<string, int> counters					= new Dictionary<string, int>();
	public Dictionary<string, bool> flags					= new Dictionary<string, bool>();
	public Dictionary<string, int> timers					= new Dictionary<string, int>();
	public Dictionary<string, string> tags					= new Dictionary<string, string>();
	public GameSettingsModel gameSettings					= new GameSettingsModel();

    /// <summary>
    /// Deserialize the data
    /// </summary>
    public static UserModel Deserialize(string serializedUser)
    {
		UserModel userModel = null;

		if (!string.IsNullOrEmpty(serializedUser))
		{
			try
			{
				userModel = JsonConvert.DeserializeObject<UserModel>(serializedUser, JsonUtil.converters);
				// Blacklisted stats are removed on every load, so they never survive a round-trip.
				userModel = Prune(userModel);
			}
			catch (JsonException jse)
			{
				UnityEngine.Debug.LogException(jse);
			}
		}

		return userModel;
	}

    /// <summary>
    /// Serialize the data 
    /// </summary>
    public static string Serialize(UserModel userModel)
    {
		return JsonConvert.SerializeObject(userModel, JsonUtil.converters);
	}

    /// <summary>
    /// Unpack playfab data
    /// </summary>
	public static UserModel UnPack(Dictionary<string, UserDataRecord> data)
    {
		UserModel userModel = null;

		// Null or empty data returns null rather than an empty user.
		if (data != null && data.Count > 0)
		{
			// Create an empty user
			userModel = new UserModel();

			// Populate the model values
			foreach (KeyValuePair<string, UserDataRecord> pair in data)
			{
				string fieldOrPropertyName				= pair.Key;
                Type fieldOrPropertyType                = ReflectionUtil.GetFieldOrPropertyType(userModel, fieldOrPropertyName, true);

				// Serialize or deserialize the type.
				if (fieldOrPropertyType != null)
				{
					try
					{
						// Grab the serialized string for the field
						string serializedString			= pair.Value.Value;

						// Deserialize it
						object deserializedObject		= JsonConvert.DeserializeObject(serializedString, fieldOrPropertyType, JsonUtil.converters);

						// Set the value
						ReflectionUtil.SetFieldOrPropertyValue(userModel, fieldOrPropertyName, deserializedObject, false);
					}
					catch (Exception)
					{
						UnityEngine.Debug.LogError("Failed to deserialize UserModel." + fieldOrPropertyName);
					}
				}
			}

			userModel = Prune(userModel);
		}

		return userModel;
	}

    /// <summary>
    /// Pack into playfab data
    /// </summary>
	public static Dictionary<string, string> Pack(UserModel userModel)
    {
		Dictionary<string, string> data = new Dictionary<string, string>();

		if (userModel != null)
		{
			// Get all the fields. Note that we are not using properties. Only fields are used
			// in this class
			FieldInfo[] fields = userModel.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);

			// Populate them
			int fieldCount = fields.Length;
			for (int i = 0; i < fieldCount; ++i)
			{
				FieldInfo field = fields[i];

				// Convert the object to json
				string fieldName	= field.Name;
				object fieldValue	= field.GetValue(userModel);
				string fieldValueString	= JsonConvert.SerializeObject(fieldValue, JsonUtil.converters);

				// Add the key value pair
				data.Add(fieldName, fieldValueString);
			}
		}

		return data;
	}

	private static UserModel Prune(UserModel model)
	{
		if (model != null && model.savedStats != null)
		{
			foreach (string statInBlacklist in StatConstants.SAVED_STATS_BLACKLIST)
			{
				model.savedStats.Remove(statInBlacklist);
			}
		}

		return model;
	}

	/// <summary>
	/// Deep copy via a JSON round-trip, which also prunes blacklisted stats. It can return null if
	/// serialization fails.
	/// </summary>
	public object Clone()
	{
		return UserModel.Deserialize(UserModel.Serialize(this));
	}
}
