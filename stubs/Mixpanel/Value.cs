// Stand-in for the Mixpanel SDK's mixpanel.Value (SDK not available here): a property bag that prints as JSON-like text.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace mixpanel
{
	public class Value
	{
		readonly object scalar;
		Dictionary<string, Value> properties;

		public Value() { }
		Value(object scalar) { this.scalar = scalar; }

		public Value this[string key]
		{
			get { Value v = null; if (properties != null) properties.TryGetValue(key, out v); return v; }
			set { if (properties == null) properties = new Dictionary<string, Value>(); properties[key] = value; }
		}

		public static implicit operator Value(string v) { return new Value(v); }
		public static implicit operator Value(int v) { return new Value(v); }
		public static implicit operator Value(long v) { return new Value(v); }
		public static implicit operator Value(double v) { return new Value(v); }
		public static implicit operator Value(float v) { return new Value(v); }
		public static implicit operator Value(bool v) { return new Value(v); }

		public override string ToString()
		{
			if (properties != null)
				return "{" + string.Join(", ", properties.Select(p => Quote(p.Key) + ": " + (p.Value == null ? "null" : p.Value.ToString()))) + "}";
			if (scalar == null) return "{}";
			if (scalar is string s) return Quote(s);
			if (scalar is bool b) return b ? "true" : "false";
			return string.Format(CultureInfo.InvariantCulture, "{0}", scalar);
		}

		static string Quote(string s) { return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\""; }
	}
}
