// Stand-in for the JSON helper class the game's scripts call (a Hashtable/ArrayList JSON coder).
using System;
using System.Collections;
using System.Globalization;
using System.Text;

/// <summary>
/// Decodes JSON text into Hashtable (object), ArrayList (array), string, bool, null and float (every
/// number), and encodes the same kinds of values back to text. A failed decode returns null and
/// keeps the position where it failed.
/// </summary>
public static class JSON
{
	private static string lastText = string.Empty;
	private static int lastErrorIndex = -1;

	public static object JsonDecode(string json)
	{
		lastText = json ?? string.Empty;
		lastErrorIndex = -1;

		Parser parser = new Parser(lastText);
		try {
			object value = parser.ParseValue();
			parser.SkipWhitespace();
			if (parser.pos < lastText.Length) {
				throw new FormatException("Unexpected text after the value");
			}
			return value;
		} catch (FormatException) {
			lastErrorIndex = parser.pos;
			return null;
		}
	}

	public static bool LastDecodeSuccessful()
	{
		return lastErrorIndex == -1;
	}

	/// <summary>
	/// Character index where the last decode failed, -1 when it succeeded.
	/// </summary>
	public static int GetLastErrorIndex()
	{
		return lastErrorIndex;
	}

	/// <summary>
	/// Up to 30 characters of the last decoded text around the failure, empty when it succeeded.
	/// </summary>
	public static string GetLastErrorSnippet()
	{
		if (lastErrorIndex == -1) {
			return string.Empty;
		}
		int start = Math.Max(0, lastErrorIndex - 10);
		int length = Math.Min(30, lastText.Length - start);
		return lastText.Substring(start, length);
	}

	public static string JsonEncode(object value)
	{
		StringBuilder builder = new StringBuilder();
		Encode(value, builder);
		return builder.ToString();
	}

	private static void Encode(object value, StringBuilder builder)
	{
		if (value == null) {
			builder.Append("null");
		} else if (value is string) {
			EncodeString((string)value, builder);
		} else if (value is bool) {
			builder.Append((bool)value ? "true" : "false");
		} else if (value is IDictionary) {
			builder.Append('{');
			bool first = true;
			foreach (DictionaryEntry entry in (IDictionary)value) {
				if (!first) {
					builder.Append(',');
				}
				first = false;
				EncodeString(entry.Key.ToString(), builder);
				builder.Append(':');
				Encode(entry.Value, builder);
			}
			builder.Append('}');
		} else if (value is IList) {
			builder.Append('[');
			bool first = true;
			foreach (object item in (IList)value) {
				if (!first) {
					builder.Append(',');
				}
				first = false;
				Encode(item, builder);
			}
			builder.Append(']');
		} else if (IsNumber(value)) {
			builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
		} else {
			throw new ArgumentException("JSON cannot encode a " + value.GetType());
		}
	}

	private static bool IsNumber(object value)
	{
		switch (Type.GetTypeCode(value.GetType())) {
			case TypeCode.SByte: case TypeCode.Byte: case TypeCode.Int16: case TypeCode.UInt16:
			case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64:
			case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal:
				return !(value is Enum);
		}
		return false;
	}

	private static void EncodeString(string text, StringBuilder builder)
	{
		builder.Append('"');
		foreach (char c in text) {
			switch (c) {
				case '"': builder.Append("\\\""); break;
				case '\\': builder.Append("\\\\"); break;
				case '\b': builder.Append("\\b"); break;
				case '\f': builder.Append("\\f"); break;
				case '\n': builder.Append("\\n"); break;
				case '\r': builder.Append("\\r"); break;
				case '\t': builder.Append("\\t"); break;
				default:
					if (c < ' ') {
						builder.Append("\\u").Append(((int)c).ToString("x4"));
					} else {
						builder.Append(c);
					}
					break;
			}
		}
		builder.Append('"');
	}

	/// <summary>
	/// Recursive descent over the text; any syntax error throws FormatException with pos left at
	/// the offending character.
	/// </summary>
	private class Parser
	{
		private readonly string text;
		public int pos;

		public Parser(string text)
		{
			this.text = text;
		}

		public void SkipWhitespace()
		{
			while (pos < text.Length && (text[pos] == ' ' || text[pos] == '\t' || text[pos] == '\n' || text[pos] == '\r')) {
				pos++;
			}
		}

		public object ParseValue()
		{
			SkipWhitespace();
			char c = Peek();
			switch (c) {
				case '{': return ParseObject();
				case '[': return ParseArray();
				case '"': return ParseString();
				case 't': return ParseLiteral("true", true);
				case 'f': return ParseLiteral("false", false);
				case 'n': return ParseLiteral("null", null);
			}
			if (c == '-' || (c >= '0' && c <= '9')) {
				return ParseNumber();
			}
			throw Fail();
		}

		private Hashtable ParseObject()
		{
			Hashtable table = new Hashtable();
			pos++;
			SkipWhitespace();
			if (Peek() == '}') {
				pos++;
				return table;
			}
			while (true) {
				SkipWhitespace();
				if (Peek() != '"') {
					throw Fail();
				}
				string key = ParseString();
				SkipWhitespace();
				Expect(':');
				table[key] = ParseValue();
				SkipWhitespace();
				if (Peek() != ',') {
					Expect('}');
					return table;
				}
				pos++;
			}
		}

		private ArrayList ParseArray()
		{
			ArrayList list = new ArrayList();
			pos++;
			SkipWhitespace();
			if (Peek() == ']') {
				pos++;
				return list;
			}
			while (true) {
				list.Add(ParseValue());
				SkipWhitespace();
				if (Peek() != ',') {
					Expect(']');
					return list;
				}
				pos++;
			}
		}

		private string ParseString()
		{
			StringBuilder builder = new StringBuilder();
			pos++;
			while (true) {
				if (pos >= text.Length) {
					throw Fail();
				}
				char c = text[pos];
				if (c == '"') {
					pos++;
					return builder.ToString();
				}
				if (c != '\\') {
					builder.Append(c);
					pos++;
					continue;
				}
				pos++;
				switch (Peek()) {
					case '"': builder.Append('"'); break;
					case '\\': builder.Append('\\'); break;
					case '/': builder.Append('/'); break;
					case 'b': builder.Append('\b'); break;
					case 'f': builder.Append('\f'); break;
					case 'n': builder.Append('\n'); break;
					case 'r': builder.Append('\r'); break;
					case 't': builder.Append('\t'); break;
					case 'u':
						int code;
						if (pos + 5 > text.Length || !int.TryParse(text.Substring(pos + 1, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code)) {
							throw Fail();
						}
						builder.Append((char)code);
						pos += 4;
						break;
					default: throw Fail();
				}
				pos++;
			}
		}

		private object ParseNumber()
		{
			int start = pos;
			if (Peek() == '-') {
				pos++;
			}
			Digits();
			if (Peek() == '.') {
				pos++;
				Digits();
			}
			if (Peek() == 'e' || Peek() == 'E') {
				pos++;
				if (Peek() == '+' || Peek() == '-') {
					pos++;
				}
				Digits();
			}
			return float.Parse(text.Substring(start, pos - start), NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		private void Digits()
		{
			int start = pos;
			while (Peek() >= '0' && Peek() <= '9') {
				pos++;
			}
			if (pos == start) {
				throw Fail();
			}
		}

		private object ParseLiteral(string word, object value)
		{
			if (string.CompareOrdinal(text, pos, word, 0, word.Length) != 0) {
				throw Fail();
			}
			pos += word.Length;
			return value;
		}

		private void Expect(char c)
		{
			if (Peek() != c) {
				throw Fail();
			}
			pos++;
		}

		private char Peek()
		{
			return pos < text.Length ? text[pos] : '\0';
		}

		private FormatException Fail()
		{
			return new FormatException("JSON syntax error at " + pos);
		}
	}
}
