/*
 * Lets a type convert itself into a JSON value.
 */
namespace Lanlavel.Net.JavaScript {
	public interface IJSONValue {
		JSONValue ToJSON();
	}
}
