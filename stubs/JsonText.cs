// Shared by the SimpleJSON and FullSerializer replacements: JSON string literals read and written, white space skipped.
using System;
using System.Globalization;
using System.Text;

internal static class JsonText
{
	internal static void SkipWhite(string s, ref int i)
	{
		while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
	}

	// Reads the string literal whose opening quote is at i; i ends past its closing quote.
	internal static string ParseString(string s, ref int i)
	{
		var sb = new StringBuilder();
		i++;
		while (i < s.Length && s[i] != '"')
		{
			char c = s[i++];
			if (c != '\\') { sb.Append(c); continue; }
			if (i >= s.Length) break;
			char e = s[i++];
			switch (e)
			{
				case 'n': sb.Append('\n'); break;
				case 'r': sb.Append('\r'); break;
				case 't': sb.Append('\t'); break;
				case 'b': sb.Append('\b'); break;
				case 'f': sb.Append('\f'); break;
				case 'u':
					if (i + 4 > s.Length) throw new FormatException("Bad \\u escape at " + i);
					sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber));
					i += 4;
					break;
				default: sb.Append(e); break;
			}
		}
		if (i >= s.Length) throw new FormatException("Unterminated string");
		i++;
		return sb.ToString();
	}

	// Appends s as a quoted, escaped literal.
	internal static StringBuilder Quote(StringBuilder sb, string s)
	{
		sb.Append('"');
		foreach (char c in s)
		{
			switch (c)
			{
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				case '\b': sb.Append("\\b"); break;
				case '\f': sb.Append("\\f"); break;
				default:
					if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c);
					break;
			}
		}
		return sb.Append('"');
	}
}
