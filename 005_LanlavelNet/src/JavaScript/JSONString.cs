/*
 * Wraps a .NET string as a JSON value. ToJSONString, Box and ToString give the raw text back,
 * while ToJSON gives it quoted and escaped for writing into JSON text. Every keyed or indexed Get
 * and Set, and every conversion to a number, boolean, object or array, throws
 * InvalidOperationException.
 */
using System;
using System.Globalization;
using System.Text;

namespace Lanlavel.Net.JavaScript
{
	public class JSONString : JSONValue
	{
		/// <summary>
		/// Stored as given; ToJSON reads its Length, so a null content fails there while
		/// ToJSONString, Box and ToString return null.
		/// </summary>
		protected string content;

		public JSONString (string content)
		{
			this.content = content;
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
			return content;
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
			return content;
		}

		public string ToJSON ()
		{
			return ToJSON (content);
		}

		/// <summary>
		/// Quotes the text and escapes what JSON.InterpretEscapes turns back.
		/// </summary>
		public static string ToJSON (string text)
		{
			// Sized for the text plus its two quotes; each escape adds more, which the
			// StringBuilder absorbs by growing.
			var buf = new StringBuilder (text.Length + 2);
			buf.Append ('"');
			foreach (var c in text) {
				switch (c) {
				case '"': buf.Append ("\\\""); break;
				case '\\': buf.Append ("\\\\"); break;
				case '\b': buf.Append ("\\b"); break;
				case '\f': buf.Append ("\\f"); break;
				case '\n': buf.Append ("\\n"); break;
				case '\r': buf.Append ("\\r"); break;
				case '\t': buf.Append ("\\t"); break;
				default:
					if (c < ' ')
						buf.Append ("\\u").Append (((int)c).ToString ("x4", CultureInfo.InvariantCulture));
					else
						buf.Append (c);
					break;
				}
			}
			buf.Append ('"');
			return buf.ToString ();
		}

		public bool IsContainer {
			get { return false; }
		}

		public override string ToString ()
		{
			return content;
		}
	}
}
