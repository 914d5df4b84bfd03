using System.IO;

using Lanlavel.Base;

namespace Lanlavel.Net
{
	/// <summary>
	/// The type of request made to a service
	/// </summary>
	public enum ConnectionType {
		HTTP,
		Stream
	}

	public enum ConnectionStatus {
		Opened,
		Disposed
	}

	public delegate void ConnectionDisposedDelegate(IConnection connection);


}
