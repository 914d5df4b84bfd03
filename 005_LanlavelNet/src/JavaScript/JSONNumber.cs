/*
 * Abstract base for numeric JSON values: subclasses supply the text, integer, double, serialised
 * and boxed forms, while this class makes key and index access and the object, array and boolean
 * conversions throw InvalidOperationException.
 */
using System;

namespace Lanlavel.Net.JavaScript
{
	public abstract class JSONNumber : JSONValue
	{
		public abstract string ToJSONString();

		public abstract int ToJSONInteger();

		public abstract double ToJSONDouble();

		public abstract string ToJSON();

		public abstract object Box();

		public virtual JSONValue Get(string key, JSONValue defaultValue = null)
		{
			throw new InvalidOperationException();
		}

		public virtual JSONValue Get(int index, JSONValue defaultValue = null)
		{
			throw new InvalidOperationException();
		}

		public virtual JSONValue Set(string key, JSONValue value)
		{
			throw new InvalidOperationException();
		}

		public virtual JSONValue Set(int key, JSONValue value)
		{
			throw new InvalidOperationException();
		}

		public virtual JSONObject ToJSONObject()
		{
			throw new InvalidOperationException();
		}

		public virtual JSONArray ToJSONArray()
		{
			throw new InvalidOperationException();
		}

		public virtual bool ToJSONBoolean()
		{
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Not virtual, so subclasses inherit false as is.
		/// </summary>
		public bool IsContainer
		{
			get { return false; }
		}
	}
}
