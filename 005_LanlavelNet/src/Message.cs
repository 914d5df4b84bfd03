using System;

using Lanlavel;
using Lanlavel.Net;
using Lanlavel.Base;

namespace Lanlavel.Net
{
	/// <summary>
	/// A user message
	/// </summary>
	public class Message
	{
		/// <summary>
		/// Depends on the type of connection
		/// </summary>
		public MessageFlags Flags;
		
		public IContext Context;
		
		/// <summary>
		/// The object for which the message is destined
		/// </summary>
		public ObjectID Destination;
		
		/// <summary>
		/// Or 0
		/// </summary>
		public uint CallbackID;
		
		/// <summary>
		/// A byte buffer containing arbitrary data
		/// </summary>
		public ByteBuffer Data;
	}
}
