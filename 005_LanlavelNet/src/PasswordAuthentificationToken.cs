/*
 * Holds a username and password; [Serializable] and the parameterless constructor let field-based
 * serializers rebuild it.
 */
using System;

namespace Lanlavel.Net
{
	[Serializable]
	public class PasswordAuthentificationToken : IAuthentificationToken
	{
		public string 
		Username;
		
		public string 
		Password;
		
		public
		PasswordAuthentificationToken()
		{

		}

		public 
		PasswordAuthentificationToken(string username, string password)
		{
			Username = username;
			Password = password;
		}
	}
}
