// Stand-in for UnityEngine.TextAsset: a text file from Resources (.json, .csv, .txt).
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private readonly byte[] m_Bytes;

		public TextAsset() : this("")
		{
		}

		public TextAsset(string text)
		{
			m_Bytes = Encoding.UTF8.GetBytes(text);
		}

		internal TextAsset(string name, byte[] bytes)
		{
			m_Name = name;
			m_Bytes = bytes;
		}

		/// <summary>The file's text, without a UTF-8 byte order mark.</summary>
		public string text
		{
			get { return new UTF8Encoding(false).GetString(m_Bytes).TrimStart('\uFEFF'); }
		}

		public byte[] bytes
		{
			get { return m_Bytes; }
		}

		public override string ToString()
		{
			return text;
		}
	}
}
