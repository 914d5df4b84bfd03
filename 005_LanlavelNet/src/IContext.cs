/*
 * Declares per-call context: the connection, origin endpoint, user, group and session identifiers,
 * a numeric context ID and an associative container.
 */
using System.Net;
using System;
using Lanlavel.Base;
namespace Lanlavel.Net
{
	public interface IContext
	{
		IConnection Connection { get; set; }
		IPEndPoint Origin { get; set; }
		/// <summary>
		/// Obsolete members still compile, but any use raises a compiler warning.
		/// </summary>
		[Obsolete]
		ObjectID UserID { get; set; }
		[Obsolete]
		string StringUserID { get; set; }
		object UserInstanceID { get; set; }
		ObjectID GroupID { get; set; }
		ObjectID[] Groups { get; set; }
		ObjectID SessionID { get; set; }
		int ContextID { get; set; }
		IAssociativeContainer AssociativeContainer { get; }
	}
}
