/*
 * Exception type for JSON errors, carrying only a message.
 */
using System;

namespace Lanlavel.Net.JavaScript
{
	public class JSONException : Exception
	{
		public JSONException (string message) : base (message)
		{
		}
	}
}
