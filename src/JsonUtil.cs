using System;
using System.Globalization;
using Newtonsoft.Json;

/// <summary>
/// The converters every save and config goes through, so Alvedex.BigInteger values are read and
/// written the same way everywhere.
/// </summary>
public static class JsonUtil
{
	public static JsonConverter[] converters = { new BigIntegerConverter() };

	/// <summary>
	/// Indented JSON, for display.
	/// </summary>
	public static string ConvertToJSONStringReadable(object value)
	{
		return JsonConvert.SerializeObject(value, Formatting.Indented, converters);
	}

	/// <summary>
	/// Reads a BigInteger from a string of digits or from a JSON integer of any size, and writes it
	/// as a string of digits, e.g. "1500".
	/// </summary>
	private class BigIntegerConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(Alvedex.BigInteger);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			Alvedex.BigInteger result = null;
			// Integers beyond long come from the reader as System.Numerics.BigInteger, which
			// prints its digits the same way as long.
			if (reader.TokenType == JsonToken.String || reader.TokenType == JsonToken.Integer)
			{
				string valueText = Convert.ToString(reader.Value, CultureInfo.InvariantCulture);
				try
				{
					result = new Alvedex.BigInteger(valueText);
				}
				catch (FormatException)
				{
					throw new JsonSerializationException("\"" + valueText + "\" is not a whole number, at " + reader.Path + ".");
				}
			}
			else if (reader.TokenType != JsonToken.Null)
			{
				throw new JsonSerializationException("A BigInteger must be a string of digits or an integer, not " + reader.TokenType + ", at " + reader.Path + ".");
			}
			return result;
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			writer.WriteValue(value.ToString());
		}
	}
}
