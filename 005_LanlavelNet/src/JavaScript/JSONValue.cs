/*
 * Declares a JSON node that can be read or written by key or index, converted to a scalar or
 * container type, written as JSON text, or boxed.
 */
namespace Lanlavel.Net.JavaScript {
	public interface JSONValue {
		bool IsContainer { get; }

		JSONValue Get(string key, JSONValue defaultValue = null);
		JSONValue Get(int index, JSONValue defaultValue = null);
		JSONValue Set(string key, JSONValue value);
		JSONValue Set(int index, JSONValue value);
		string ToJSONString();
		int ToJSONInteger();
		double ToJSONDouble();
		JSONObject ToJSONObject();
		JSONArray ToJSONArray();
		bool ToJSONBoolean();
		string ToJSON();
		object Box();
	}
}
