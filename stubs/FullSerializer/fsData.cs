// Replaces FullSerializer's fsData: one JSON value (null, bool, Int64, double, string, list or dictionary).
using System.Collections.Generic;

namespace FullSerializer
{
	public enum fsDataType { Array, Object, Double, Int64, Boolean, String, Null }

	/// <summary>
	/// Equality here is by reference, while FullSerializer's fsData overrides Equals and == to
	/// compare the values it holds.
	/// </summary>
	public sealed class fsData
	{
		private object _value;

		public fsData() { }
		public fsData(bool boolean) { _value = boolean; }
		public fsData(double f) { _value = f; }
		public fsData(long i) { _value = i; }
		public fsData(string str) { _value = str; }
		public fsData(Dictionary<string, fsData> dict) { _value = dict; }
		public fsData(List<fsData> list) { _value = list; }

		public fsDataType Type
		{
			get
			{
				if (_value == null) return fsDataType.Null;
				if (_value is bool) return fsDataType.Boolean;
				if (_value is double) return fsDataType.Double;
				if (_value is long) return fsDataType.Int64;
				if (_value is string) return fsDataType.String;
				if (_value is List<fsData>) return fsDataType.Array;
				return fsDataType.Object;
			}
		}

		public bool IsNull { get { return _value == null; } }
		public bool IsBool { get { return _value is bool; } }
		public bool IsDouble { get { return _value is double; } }
		public bool IsInt64 { get { return _value is long; } }
		public bool IsString { get { return _value is string; } }
		public bool IsList { get { return _value is List<fsData>; } }
		public bool IsDictionary { get { return _value is Dictionary<string, fsData>; } }

		public bool AsBool { get { return (bool)_value; } }
		public double AsDouble { get { return (double)_value; } }
		public long AsInt64 { get { return (long)_value; } }
		public string AsString { get { return (string)_value; } }
		public List<fsData> AsList { get { return (List<fsData>)_value; } }
		public Dictionary<string, fsData> AsDictionary { get { return (Dictionary<string, fsData>)_value; } }

		public override string ToString() { return fsJsonPrinter.CompressedJson(this); }
	}
}
