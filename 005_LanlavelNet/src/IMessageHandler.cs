using Lanlavel.Base;
using Lanlavel.Base.Errors;
using System;
namespace Lanlavel.Net
{
	public interface IMessageHandler : IDisposable
	{
		/// <summary>
		/// Handle the specified message.
		/// </summary>
		/// <param name="destination">Destination.</param>
		/// <param name="message">Message.</param>
		/// <param name="context">Context.</param>
		void Handle(ObjectID destination, ByteBuffer message, Action<ByteBuffer, IError> result, IContext context);
	}
}
