namespace Lanlavel.Net
{
	/// <summary>
	/// Marks the credentials a client presents to a service.
	/// </summary>
	public interface IAuthentificationToken
	{
	}
}
