// Stand-in for SimpleJSON (the small JSON parser for Unity): JSONNode, handing on to Newtonsoft.Json.Linq.
// A key that is missing gives a node that compares equal to null, reads as null, false and 0, as in SimpleJSON.
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
	public class JSONNode
	{
		private readonly JToken m_token;

		private JSONNode(JToken token)
		{
			m_token = token;
		}

		public static JSONNode Parse(string json)
		{
			return new JSONNode(JToken.Parse(json));
		}

		private bool IsMissing
		{
			get { return m_token == null || m_token.Type == JTokenType.Null || m_token.Type == JTokenType.Undefined; }
		}

		public JSONNode this[string key]
		{
			get
			{
				JObject obj = m_token as JObject;
				return new JSONNode(obj != null ? obj[key] : null);
			}
		}

		public JSONNode this[int index]
		{
			get
			{
				JArray array = m_token as JArray;
				return new JSONNode(array != null && index >= 0 && index < array.Count ? array[index] : null);
			}
		}

		public int Count
		{
			get
			{
				JContainer container = m_token as JContainer;
				return container != null ? container.Count : 0;
			}
		}

		// The text of a value; "" for an object or array; null for a missing key.
		public string Value
		{
			get
			{
				// A JSON null counts as missing here, so its Value is null, while SimpleJSON gives
				// the text "null" for it.
				if (IsMissing)
				{
					return null;
				}
				JValue value = m_token as JValue;
				if (value == null)
				{
					return string.Empty;
				}
				if (value.Type == JTokenType.Boolean)
				{
					return (bool)value.Value ? "true" : "false";
				}
				return System.Convert.ToString(value.Value, CultureInfo.InvariantCulture);
			}
		}

		public bool AsBool
		{
			get
			{
				bool result;
				if (bool.TryParse(Value, out result))
				{
					return result;
				}
				return !string.IsNullOrEmpty(Value);
			}
		}

		public int AsInt
		{
			get
			{
				int result;
				return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
			}
		}

		public float AsFloat
		{
			get
			{
				float result;
				return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0f;
			}
		}

		public static implicit operator string(JSONNode node)
		{
			return node == null ? null : node.Value;
		}

		public static bool operator ==(JSONNode a, object b)
		{
			if (ReferenceEquals(a, null) || a.IsMissing)
			{
				return b == null || (b is JSONNode && ((JSONNode)b).IsMissing);
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == obj;
		}

		public override int GetHashCode()
		{
			return m_token == null ? 0 : m_token.GetHashCode();
		}

		public override string ToString()
		{
			return m_token == null ? string.Empty : m_token.ToString(Newtonsoft.Json.Formatting.None);
		}
	}
}
