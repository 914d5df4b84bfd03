/*
 * JSON array node over a list of values, with index reads that fall back to a default on missing
 * or null slots and writes that grow the list. Of the conversions, only ToJSONArray succeeds, and
 * ToJSON writes the elements in list order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
	
namespace Lanlavel.Net.JavaScript
{
	public class JSONArray : List<JSONValue>, JSONValue
	{
		public JSONArray () : base ()
		{
		}
		
		public JSONArray (IList<JSONValue> content) : base (content)
		{
		}
		
		public JSONArray (JSONValue[] content) : base (content)
		{
		}

		/// <summary>
		/// Parses the key as an invariant-culture integer, so "2" reads index 2; a non-numeric key
		/// throws FormatException.
		/// </summary>
		public JSONValue Get (string key, JSONValue defaultValue = null)
		{
			return Get (int.Parse (key, CultureInfo.InvariantCulture), defaultValue);
		}

		public JSONValue Get (int index, JSONValue defaultValue = null)
		{
			// Indexes outside 0..Count-1 and slots holding null both yield defaultValue.
			try {
				var result = this [index];
				if (result == null)
					return defaultValue;
				return result;
			} catch (ArgumentOutOfRangeException) {
				return defaultValue;
			}
		}

		public JSONValue Set (string key, JSONValue value)
		{
			return Set (int.Parse (key, CultureInfo.InvariantCulture), value);
		}

		public JSONValue Set (int index, JSONValue value)
		{
			// Writing past the end pads with null first: with Count 2, Set(5, v) adds nulls at 2,
			// 3 and 4, then v at 5.
			if (index >= Count) {
				while (index > Count)
					Add (null);
				Add (value);
			} else {
				this [index] = value;
			}
			return value;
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
			throw new InvalidOperationException ();
		}

		public JSONArray ToJSONArray ()
		{
			return this;
		}

		public bool ToJSONBoolean ()
		{
			throw new InvalidOperationException ();
		}
		
		public object Box ()
		{
			return ToArray ();
		}

		public string ToJSON ()
		{
			var buf = new StringBuilder ();
			buf.Append ('[');
			int count = 0;
			foreach (var value in this) {
				if (count > 0) {
					buf.Append (',');
				}
				count++;
				// Null slots are written as the null literal, so a list holding 1 and null gives
				// [1,null].
				buf.Append (value == null ? "null" : value.ToJSON ());
			}
			buf.Append (']');
			return buf.ToString ();
		}

		public bool IsContainer {
			get { return true; }
		}
	}
}
