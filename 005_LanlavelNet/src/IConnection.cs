using System;
using Lanlavel.Base;
using Lanlavel.Base.Errors;
namespace Lanlavel.Net
{
	public interface IConnection : IDisposable
	{
		/// <summary>
		/// Calls the specified destination with a reply expected.
		/// </summary>
		/// <param name="destination">Destination.</param>
		/// <param name="message">Message.</param>
		/// <param name="result">Result.</param>
		void Call(ObjectID destination, ByteBuffer message, Action<ByteBuffer, IError> result, IContext context = null);

		IContext DefaultContext { get; }
		IMessageHandler Handler { get; }
		DateTime Time { get; }
		ConnectionType Type { get; }
		ConnectionStatus Status { get; }
		IAssociativeContainer AssociativeContainer { get; }
		event ConnectionDisposedDelegate Disposed;
	}
}
