// Replaces SimpleJSON (old Unify-wiki version): JSON.Parse and the lenient JSONNode tree, values kept as strings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SimpleJSON
{
	public class JSONNode
	{
		public virtual JSONNode this[int aIndex] { get { return null; } }
		/// <summary>
		/// The indexers here only read; SimpleJSON's also have setters, and assigning through the
		/// node given for a missing key adds that key to its parent.
		/// </summary>
		public virtual JSONNode this[string aKey] { get { return null; } }
		public virtual string Value { get { return ""; } }
		public virtual int Count { get { return 0; } }
		public virtual IEnumerable<JSONNode> Childs { get { yield break; } }
		public virtual void Add(string aKey, JSONNode aItem) { }

		/// <summary>
		/// Reading AsInt or AsFloat of a missing key only returns 0 here; the original
		/// JSONLazyCreator also stores a new 0 value under that key in its parent, so it appears in
		/// Count, Childs and ToString afterwards.
		/// </summary>
		public virtual int AsInt { get { int v; return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0; } }
		public virtual float AsFloat { get { float v; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f; } }
		// As the original: anything not "true"/"false" counts as true when non-empty.
		public virtual bool AsBool { get { bool v; return bool.TryParse(Value, out v) ? v : !string.IsNullOrEmpty(Value); } }
		public JSONArray AsArray { get { return this as JSONArray; } }

		public override string ToString() { return ""; }

		public static implicit operator string(JSONNode d) { return (d == null) ? null : d.Value; }
		// A missing key (lazy node) compares equal to null; otherwise reference identity.
		public static bool operator ==(JSONNode a, object b)
		{
			if (b == null && a is JSONLazyCreator) return true;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return ReferenceEquals(this, obj); }
		public override int GetHashCode() { return base.GetHashCode(); }

	}

	public class JSONArray : JSONNode
	{
		private List<JSONNode> m_List = new List<JSONNode>();

		public override JSONNode this[int aIndex] { get { return aIndex < 0 || aIndex >= m_List.Count ? new JSONLazyCreator() : m_List[aIndex]; } }
		public override JSONNode this[string aKey] { get { return new JSONLazyCreator(); } }
		public override int Count { get { return m_List.Count; } }
		public override IEnumerable<JSONNode> Childs { get { return m_List; } }
		public override void Add(string aKey, JSONNode aItem) { m_List.Add(aItem); }
		public override string ToString() { return "[" + string.Join(",", m_List.Select(n => n.ToString())) + "]"; }
	}

	public class JSONClass : JSONNode
	{
		private Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

		public override JSONNode this[int aIndex] { get { return aIndex < 0 || aIndex >= m_Dict.Count ? null : m_Dict.ElementAt(aIndex).Value; } }
		public override JSONNode this[string aKey] { get { JSONNode n; return m_Dict.TryGetValue(aKey, out n) ? n : new JSONLazyCreator(); } }
		public override int Count { get { return m_Dict.Count; } }
		public override IEnumerable<JSONNode> Childs { get { return m_Dict.Values; } }
		public override void Add(string aKey, JSONNode aItem) { m_Dict[aKey] = aItem; }
		public override string ToString() { return "{" + string.Join(",", m_Dict.Select(p => JsonText.Quote(new StringBuilder(), p.Key) + ":" + p.Value.ToString())) + "}"; }
	}

	public class JSONData : JSONNode
	{
		private string m_Data;

		public JSONData(string aData) { m_Data = aData; }
		public override string Value { get { return m_Data; } }
		public override string ToString() { return JsonText.Quote(new StringBuilder(), m_Data).ToString(); }
	}

	// What a missing key or index returns: == null, Value "", AsInt 0.
	internal class JSONLazyCreator : JSONNode
	{
	}

	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			if (string.IsNullOrEmpty(aJSON)) return null;
			int i = 0;
			JSONNode node = ParseValue(aJSON, ref i);
			JsonText.SkipWhite(aJSON, ref i);
			if (i < aJSON.Length) throw new Exception("JSON Parse: unexpected '" + aJSON[i] + "' at " + i);
			return node;
		}

		private static JSONNode ParseValue(string s, ref int i)
		{
			JsonText.SkipWhite(s, ref i);
			if (i >= s.Length) throw new Exception("JSON Parse: unexpected end");
			char c = s[i];
			if (c == '{' || c == '[')
			{
				bool isObject = c == '{';
				JSONNode node = isObject ? (JSONNode)new JSONClass() : new JSONArray();
				char close = isObject ? '}' : ']';
				i++;
				JsonText.SkipWhite(s, ref i);
				if (i < s.Length && s[i] == close) { i++; return node; }
				while (true)
				{
					string key = null;
					if (isObject)
					{
						JsonText.SkipWhite(s, ref i);
						if (i >= s.Length || s[i] != '"') throw new Exception("JSON Parse: expected a key at " + i);
						key = JsonText.ParseString(s, ref i);
						JsonText.SkipWhite(s, ref i);
						if (i >= s.Length || s[i] != ':') throw new Exception("JSON Parse: expected ':' at " + i);
						i++;
					}
					node.Add(key, ParseValue(s, ref i));
					JsonText.SkipWhite(s, ref i);
					if (i >= s.Length) throw new Exception("JSON Parse: unexpected end");
					if (s[i] == ',') { i++; continue; }
					if (s[i] == close) { i++; return node; }
					throw new Exception("JSON Parse: unexpected '" + s[i] + "' at " + i);
				}
			}
			if (c == '"') return new JSONData(JsonText.ParseString(s, ref i));
			// Bare numbers, true, false and null are kept as their text.
			int start = i;
			while (i < s.Length && s[i] != ',' && s[i] != '}' && s[i] != ']' && !char.IsWhiteSpace(s[i])) i++;
			if (i == start) throw new Exception("JSON Parse: unexpected '" + c + "' at " + i);
			return new JSONData(s.Substring(start, i - start));
		}

	}
}
