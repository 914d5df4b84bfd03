/*
 * Declares JSON callbacks: begin and end markers for objects and arrays, and one callback per
 * scalar kind.
 */
namespace Lanlavel.Net.JavaScript {
	public interface IJSONListener {
		void BeginObject();
		void EndObject();
		void BeginArray();
		void EndArray();
		void String(string text);
		void Number(int number);
		void Number(double number);
		void Boolean(bool value);
		void Null();
	}
}
