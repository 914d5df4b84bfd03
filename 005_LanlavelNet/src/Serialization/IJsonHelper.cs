/*
 * Declares conversion between objects and JSON text, with untyped, generic and runtime-type
 * deserialization.
 */
using System;

namespace Lanlavel.Net.Serialization
{
	public interface IJsonHelper
	{
		string SerializeObject(object o);
		object DeserializeObject(string json);
		T DeserializeObject<T>(string json);
		object DeserializeObject(string json, Type t);
	}
}
