/*
 * JSON object node over a string-keyed dictionary. Typed getters fall back to a default only when
 * the key is absent, typed setters wrap plain values in the matching node, and integer indexes
 * become invariant-culture string keys. ToJSON writes the pairs in dictionary enumeration order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Lanlavel.Net.JavaScript
{
	public class JSONObject : Dictionary<string, JSONValue>, JSONValue
	{
		public JSONObject () : base ()
		{
		}

		public JSONObject (IDictionary<string, JSONValue> content) : base (content)
		{
		}

		public JSONObject (JSONObject original) : base (original)
		{
		}

		public JSONValue Get (string key, JSONValue defaultValue = null)
		{
			JSONValue result;
			if (TryGetValue (key, out result)) {
				return result;
			} else {
				return defaultValue;
			}
		}

		public JSONValue Get (int index, JSONValue defaultValue = null)
		{
			// Looks up the decimal text of the index, so Get(3) reads key "3".
			return Get (index.ToString (CultureInfo.InvariantCulture), defaultValue);
		}

		public string GetString (string key, string defaultValue = null)
		{
			JSONValue result;
			if (TryGetValue (key, out result)) {
				// A present key is converted by the stored node's ToJSONString, so object, array
				// and null nodes throw InvalidOperationException rather than returning
				// defaultValue.
				return result.ToJSONString ();
			} else {
				return defaultValue;
			}
		}

		public int GetInt (string key, int defaultValue = 0)
		{
			JSONValue result;
			if (TryGetValue (key, out result)) {
				// A JSONDouble holding 2.9 yields 2 through its truncating cast; the default is
				// used only for absent keys.
				return result.ToJSONInteger ();
			} else {
				return defaultValue;
			}
		}

		public string[] GetStringArray (string key)
		{
			// A missing key gives an empty array; a value that is not a JSONArray throws
			// InvalidCastException on this cast.
			var array = (JSONArray)Get (key, null);
			if (array == null)
				return new string[0];
			var result = new string[array.Count];
			for (int count = 0; count < result.Length; count++) {
				// Null slots stay null in the result instead of being converted.
				var value = array.Get (count, null);
				if (value != null)
					result [count] = value.ToJSONString ();
			}
			return result;
		}

		public bool GetBoolean (string key, bool defaultValue = false)
		{
			JSONValue result;
			if (TryGetValue (key, out result)) {
				// Only JSONBoolean nodes pass this cast; any other stored type throws
				// InvalidCastException.
				return ((JSONBoolean)result).ToJSONBoolean ();
			} else {
				return defaultValue;
			}
		}

		public JSONValue Set (string key, string value)
		{
			return Set (key, new JSONString (value));
		}

		public JSONValue Set (string key, bool value)
		{
			return Set (key, new JSONBoolean (value));
		}

		public JSONValue Set (string key, int value)
		{
			return Set (key, new JSONInt (value));
		}

		public JSONValue Set (string key, double value)
		{
			return Set (key, new JSONDouble (value));
		}

		public JSONValue Set (string key, JSONValue value)
		{
			// The indexer overwrites an existing key, where Dictionary.Add would throw on a
			// duplicate.
			this [key] = value;
			return value;
		}

		public JSONValue Set (string key, IJSONValue value)
		{
			// The value is converted by its own ToJSON, and the resulting node is stored and
			// returned.
			var result = value.ToJSON ();
			this [key] = result;
			return result;
		}

		public JSONValue Set (int index, JSONValue value)
		{
			return Set (index.ToString (CultureInfo.InvariantCulture), value);
		}

		public string ToJSONString ()
		{
			throw new InvalidOperationException ();
		}

		public int ToJSONInteger ()
		{
			throw new InvalidOperationException ();
		}

		public double ToJSONDouble ()
		{
			throw new InvalidOperationException ();
		}

		public JSONObject ToJSONObject ()
		{
			return this;
		}

		public JSONArray ToJSONArray ()
		{
			throw new InvalidOperationException ();
		}

		public bool ToJSONBoolean ()
		{
			throw new InvalidOperationException ();
		}

		public object Box ()
		{
			return this;
		}

		public string ToJSON ()
		{
			var buf = new StringBuilder ();
			buf.Append ('{');
			int count = 0;
			foreach (var key in Keys) {
				if (count > 0) {
					buf.Append (',');
				}
				count++;
				// Keys go through JSONString.ToJSON for encoding, while values serialise
				// themselves.
				buf.Append (JSONString.ToJSON (key));
				buf.Append (':');
				buf.Append (this [key].ToJSON ());
			}
			buf.Append ('}');
			return buf.ToString ();
		}

		public byte[] ToJSONBytes ()
		{
			return Encoding.UTF8.GetBytes (ToJSON ());
		}

		public bool IsContainer {
			get { return true; }
		}
	}
}
