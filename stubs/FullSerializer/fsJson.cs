// Replaces FullSerializer's fsJsonParser and fsJsonPrinter: JSON text to fsData and back (compressed or pretty).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace FullSerializer
{
	public static class fsJsonParser
	{
		public static fsResult Parse(string input, out fsData data)
		{
			data = null;
			if (string.IsNullOrEmpty(input)) return fsResult.Fail("No input");
			try
			{
				int i = 0;
				data = ParseValue(input, ref i);
				JsonText.SkipWhite(input, ref i);
				if (i < input.Length) return fsResult.Fail("Unexpected '" + input[i] + "' at " + i);
				return fsResult.Success;
			}
			catch (FormatException e)
			{
				data = null;
				return fsResult.Fail(e.Message);
			}
		}

		public static fsData Parse(string input)
		{
			fsData data;
			Parse(input, out data).AssertSuccess();
			return data;
		}

		private static void Expect(string s, ref int i, char c)
		{
			JsonText.SkipWhite(s, ref i);
			if (i >= s.Length || s[i] != c) throw new FormatException("Expected '" + c + "' at " + i);
			i++;
		}

		private static fsData ParseValue(string s, ref int i)
		{
			JsonText.SkipWhite(s, ref i);
			if (i >= s.Length) throw new FormatException("Unexpected end of input");
			char c = s[i];
			if (c == '{')
			{
				var dict = new Dictionary<string, fsData>();
				i++;
				JsonText.SkipWhite(s, ref i);
				if (i < s.Length && s[i] == '}') { i++; return new fsData(dict); }
				while (true)
				{
					JsonText.SkipWhite(s, ref i);
					if (i >= s.Length || s[i] != '"') throw new FormatException("Expected a key at " + i);
					string key = JsonText.ParseString(s, ref i);
					Expect(s, ref i, ':');
					dict[key] = ParseValue(s, ref i);
					JsonText.SkipWhite(s, ref i);
					if (i < s.Length && s[i] == ',') { i++; continue; }
					Expect(s, ref i, '}');
					return new fsData(dict);
				}
			}
			if (c == '[')
			{
				var list = new List<fsData>();
				i++;
				JsonText.SkipWhite(s, ref i);
				if (i < s.Length && s[i] == ']') { i++; return new fsData(list); }
				while (true)
				{
					list.Add(ParseValue(s, ref i));
					JsonText.SkipWhite(s, ref i);
					if (i < s.Length && s[i] == ',') { i++; continue; }
					Expect(s, ref i, ']');
					return new fsData(list);
				}
			}
			if (c == '"') return new fsData(JsonText.ParseString(s, ref i));
			int start = i;
			while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '-' || s[i] == '+' || s[i] == '.')) i++;
			string token = s.Substring(start, i - start);
			if (token == "true") return new fsData(true);
			if (token == "false") return new fsData(false);
			if (token == "null") return new fsData();
			long l;
			if (token.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(token, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return new fsData(l);
			double d;
			if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return new fsData(d);
			throw new FormatException("Unexpected token '" + (token.Length > 0 ? token : c.ToString()) + "' at " + start);
		}

	}

	public static class fsJsonPrinter
	{
		public static string CompressedJson(fsData data)
		{
			var sb = new StringBuilder();
			Build(sb, data, -1);
			return sb.ToString();
		}

		public static string PrettyJson(fsData data)
		{
			var sb = new StringBuilder();
			Build(sb, data, 0);
			return sb.ToString();
		}

		// depth < 0 prints compressed; otherwise tab-indented at that depth.
		private static void Build(StringBuilder sb, fsData data, int depth)
		{
			switch (data.Type)
			{
				case fsDataType.Null: sb.Append("null"); break;
				case fsDataType.Boolean: sb.Append(data.AsBool ? "true" : "false"); break;
				case fsDataType.Int64: sb.Append(data.AsInt64.ToString(CultureInfo.InvariantCulture)); break;
				case fsDataType.Double:
					// Keeps a '.' or exponent so the value parses back as a double.
					string d = data.AsDouble.ToString("R", CultureInfo.InvariantCulture);
					sb.Append(d.IndexOfAny(new[] { '.', 'E', 'N', 'I' }) < 0 ? d + ".0" : d);
					break;
				case fsDataType.String: JsonText.Quote(sb, data.AsString); break;
				case fsDataType.Array:
				case fsDataType.Object:
					bool isList = data.IsList;
					sb.Append(isList ? '[' : '{');
					bool first = true;
					IEnumerable<KeyValuePair<string, fsData>> items = isList ? ToPairs(data.AsList) : data.AsDictionary;
					foreach (var item in items)
					{
						if (!first) sb.Append(',');
						first = false;
						if (depth >= 0) sb.Append('\n').Append('\t', depth + 1);
						if (!isList)
						{
							JsonText.Quote(sb, item.Key);
							sb.Append(depth >= 0 ? ": " : ":");
						}
						Build(sb, item.Value, depth >= 0 ? depth + 1 : -1);
					}
					if (depth >= 0 && !first) sb.Append('\n').Append('\t', depth);
					sb.Append(isList ? ']' : '}');
					break;
			}
		}

		private static IEnumerable<KeyValuePair<string, fsData>> ToPairs(List<fsData> list)
		{
			foreach (var item in list) yield return new KeyValuePair<string, fsData>(null, item);
		}

	}
}
