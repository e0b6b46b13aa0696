using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// This model is the base class for all other models
/// </summary>
public class BaseModel
{
	/// <summary>
	/// Dump the model out as json
	/// </summary>
	public override string ToString()
	{
		// Uses the shared converters so BigInteger fields serialize the same way as in saves.
		return GetType().Name + " " + JsonConvert.SerializeObject(this, JsonUtil.converters);
	}
}
