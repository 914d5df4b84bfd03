/*
 * Represents the JSON null literal: it serialises as null and boxes to a null reference, while
 * every accessor and conversion throws InvalidOperationException.
 */
using System;

namespace Lanlavel.Net.JavaScript
{
	public class JSONNull : JSONValue
	{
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
			// Even string conversion throws, so JSONObject.GetString on a key holding this node
			// throws too.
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
			throw new InvalidOperationException ();
		}
		
		public bool ToJSONBoolean ()
		{
			throw new InvalidOperationException ();
		}
		
		public object Box ()
		{
			// Returns a null reference rather than an object, so callers unwrapping boxed values
			// see a plain null for this node.
			return null;
		}

		public string ToJSON ()
		{
			return "null";
		}

		public bool IsContainer {
			get { return false; }
		}

		public override string ToString ()
		{
			return null;
		}
	}
}
