/*
 * One request of the client to the server, with what to do with the answer. The answer's JSON is
 * read as the type the caller expects and handed to its callback through RPCResponseAction.
 */
using System;
using Lanlavel.Base;
using Lanlavel.Base.Errors;
using Lanlavel.Net;
using Lanlavel.Net.Serialization;
using SYNETOR.Online2.RPCTypes;

namespace SYNETOR.Client2.Poker
{
	public class SYNETORMessage
	{
		private readonly RPC request;
		private readonly Type resultType;
		private readonly IRPCResponseAction response;

		public SYNETORMessage(SubscribePushRequest request, Action<IError> callback)
			: this(request, null, Untyped(callback))
		{
		}

		public SYNETORMessage(UnsubscribePushRequest request, Action<IError> callback)
			: this(request, null, Untyped(callback))
		{
		}

		public SYNETORMessage(Ping ping, Action<Pong, IError> callback)
			: this(ping, typeof(Pong), new RPCResponseAction<Pong>(callback))
		{
		}

		internal SYNETORMessage(RPC request, Type resultType, IRPCResponseAction response)
		{
			this.request = request;
			this.resultType = resultType;
			this.response = response;
		}

		internal static IRPCResponseAction Untyped(Action<IError> callback)
		{
			return callback == null ? null : new RPCResponseAction<object>((result, error) => callback(error));
		}

		/// <summary>
		/// Sends the request; the answer is handed on through dispatch.
		/// </summary>
		internal void Send(IConnection connection, Action<Action> dispatch)
		{
			Action<ByteBuffer, IError> answer = null;
			if (response != null)
				answer = (data, error) => dispatch(() => Answer(data, error));
			connection.Call(ObjectID.Null, request.Serialize(), answer);
		}

		internal void Fail(IError error)
		{
			if (response != null)
				response.Act(error);
		}

		private void Answer(ByteBuffer data, IError error)
		{
			object result = null;
			if (error == null && resultType != null)
			{
				try
				{
					result = data.Deserialize(resultType);
				}
				catch (Exception ex)
				{
					error = ex.ToError();
				}
			}
			if (error != null)
				response.Act(error);
			else
				response.Act(result, null);
		}
	}
}
