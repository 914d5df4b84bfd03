public static class SYNETORUtils
{
	/// <summary>
	/// True when the whole text is one e-mail address.
	/// </summary>
	public static bool IsValidEmail(string email)
	{
		try
		{
			return new System.Net.Mail.MailAddress(email).Address == email;
		}
		catch
		{
			return false;
		}
	}
}
