/*
 * Wraps a single bool as a JSON value; key and index access and the numeric, object and array
 * conversions all throw InvalidOperationException.
 */
using System;

namespace Lanlavel.Net.JavaScript
{
	public class JSONBoolean : JSONValue
	{
		protected bool content;
		
		public JSONBoolean (bool value)
		{
			content = value;
		}
		
		public JSONValue Get (string key, JSONValue defaultValue = null)
		{
			throw new InvalidOperationException ();
		}
	
		public JSONValue Get (int index, JSONValue defaultValue = null)
		{
			throw new InvalidOperationException ();
		}
	
		public JSONValue Set (string key, JSONValue value)
		{
			throw new InvalidOperationException ();
		}
	
		public JSONValue Set (int key, JSONValue value)
		{
			throw new InvalidOperationException ();
		}
	
		public string ToJSONString ()
		{
			// bool.TrueString and bool.FalseString are the capitalised "True" and "False", unlike
			// the lowercase literals ToJSON writes.
			return content ? bool.TrueString : bool.FalseString;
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
			throw new InvalidOperationException ();
		}

		public object Box ()
		{
			// Boxes the bool itself, not this wrapper.
			return content;
		}

		public string ToJSON ()
		{
			// Lowercase JSON literals, so the output is valid JSON text.
			return content ? "true" : "false";
		}

		public bool IsContainer {
			get { return false; }
		}

		public bool ToJSONBoolean ()
		{
			return content;
		}
	}
}
