using System;
using Lanlavel.Base;
namespace Lanlavel.Net
{
	/// <summary>
	/// TwitterFeed Delegate to warn of new info streaming to a service.
	/// </summary>
	public delegate void TwitterFeed(ObjectID objectID, VersionID previousVersionID, VersionID versionID, int messageID, object message);

	public interface ITwitter
	{
		/// <summary>
		/// Tweet that messageID has arrived to the service.
		/// </summary>
		/// <param name="objectID">Source.</param>
		/// <param name="versionID">VersionId</param>
		/// <param name="messageID">Message ID.</param>
		/// <param name="message">Message.</param>
		void Tweet(ObjectID objectID, VersionID previousVersionID, VersionID versionID, int messageID, object message);

		void Subscribe(ObjectID objectID, VersionID lastVersionID, TaskCallback callback);

		event TwitterFeed Feed;
	}
}
