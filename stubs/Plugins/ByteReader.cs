// Stand-in for NGUI's ByteReader: reads a text asset line by line and as CSV rows (comma-separated fields,
// quoted fields holding commas, doubled quotes and line breaks; a literal \n in a field becomes a line break).
using System.Text;
using UnityEngine;

public class ByteReader
{
	private readonly string m_text;
	private int m_offset;

	public ByteReader(byte[] bytes)
	{
		m_text = bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
	}

	public ByteReader(TextAsset asset) : this(asset == null || asset.text == null ? null : Encoding.UTF8.GetBytes(asset.text))
	{
	}

	// The next line without its line break, skipping empty lines if asked; null at the end.
	private string ReadLine(bool skipEmptyLines)
	{
		while (m_offset < m_text.Length)
		{
			int end = m_text.IndexOf('\n', m_offset);
			if (end < 0)
			{
				end = m_text.Length;
			}
			string line = m_text.Substring(m_offset, end - m_offset).TrimEnd('\r');
			m_offset = end + 1;
			if (line.Length > 0 || !skipEmptyLines)
			{
				return line;
			}
		}
		return null;
	}

	// The fields of the next row; null at the end of the text.
	public BetterList<string> ReadCSV()
	{
		string line = ReadLine(true);
		if (line == null)
		{
			return null;
		}
		line = line.Replace("\\n", "\n");

		BetterList<string> fields = new BetterList<string>();
		StringBuilder field = new StringBuilder();
		bool inQuotes = false;
		int i = 0;
		while (true)
		{
			if (i >= line.Length)
			{
				if (!inQuotes)
				{
					break;
				}
				// A quoted field goes on over the line break.
				string next = ReadLine(false);
				if (next == null)
				{
					break;
				}
				field.Append('\n');
				line = next.Replace("\\n", "\n");
				i = 0;
				continue;
			}

			char c = line[i++];
			if (inQuotes)
			{
				if (c == '"')
				{
					if (i < line.Length && line[i] == '"')
					{
						field.Append('"');
						i++;
					}
					else
					{
						inQuotes = false;
					}
				}
				else
				{
					field.Append(c);
				}
			}
			else if (c == '"' && field.Length == 0)
			{
				inQuotes = true;
			}
			else if (c == ',')
			{
				fields.Add(field.ToString());
				field.Length = 0;
			}
			else
			{
				field.Append(c);
			}
		}
		fields.Add(field.ToString());
		return fields;
	}
}
