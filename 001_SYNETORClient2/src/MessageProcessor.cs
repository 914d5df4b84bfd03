using System;
using System.Collections.Generic;
using SYNETOR.Online2.RPCTypes;
using Lanlavel.Base;
using Lanlavel.Base.Errors;
using Lanlavel.Base.Interfaces;
using Lanlavel.Net;
using Lanlavel.Net.Serialization;
using Lanlavel.Performance;

namespace SYNETOR.Client2
{
	/// <summary>
	/// Receives serialized messages, deserializes them and routes push events and patch events to
	/// the two callbacks given at construction; other or unreadable messages are only logged.
	/// </summary>
	public class MessageProcessor : IMessageHandler, IDisposable
	{
		/// <summary>
		/// Invoked without a null check, so a null callback makes a matching event throw, and the
		/// outer catch logs and swallows that exception.
		/// </summary>
		public Action<PushEvent> EventCallback;
		public Action<PushPatchEvent> EventPatchCallback;

		object _lock = new object();

		Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

		public MessageProcessor(Action<PushEvent> eventCallback, Action<PushPatchEvent> eventPatchCallback)
		{
			EventCallback = eventCallback;
			EventPatchCallback = eventPatchCallback;
		}

		public void Handle(ObjectID destination, ByteBuffer message, Action<ByteBuffer, IError> resultCallback, IContext context)
		{
			using (new ProcessingScope(ProcessingCounter.Get(typeof (MessageProcessor), "Handle")))
			{
				// Counts messages per context: the first stores 0 and each later one adds one, so
				// the third message in a context logs 2.
				if (context.AssociativeContainer.Contains("Counter"))
					context.AssociativeContainer["Counter"] = ((int) context.AssociativeContainer["Counter"]) + 1;
				else
					context.AssociativeContainer["Counter"] = 0;

				// Create a string from the buffer so we do not loose parts of the buffer while deserializing.
				string str = SerializationHelper.BufferToString(message);

				Logger.Instance.Log(LoggerEntryType.TraceEvent, destination, ": {0} : {1} : {2}", str, context, context.AssociativeContainer["Counter"]);

				try
				{
					object request;
					// Parse failures log the raw text and its first character with its numeric
					// code, then rethrow so the outer catch also records the exception.
					try
					{
						using (new ProcessingScope(ProcessingCounter.Get(typeof (MessageProcessor), "Deserialize")))
						{
							request = SerializationHelper.ToObject(str);
						}
						(request as RPC)?.Received();
					}
					catch
					{
						Logger.Error("Error parsing string: {0}!", str);
						if (!string.IsNullOrEmpty(str))
							Logger.Error("First char {0}", str[0] + " " + (int) str[0]);
						throw;
					}

					if (request is PushEvent)
					{
						using (new ProcessingScope(ProcessingCounter.Get(typeof (MessageProcessor), "PushCallback")))
						{
							EventCallback((PushEvent) request);
						}
					}
					else if (request is PushPatchEvent)
					{
						using (new ProcessingScope(ProcessingCounter.Get(typeof (MessageProcessor), "PushPatchCallback")))
						{
							EventPatchCallback((PushPatchEvent) request);
						}
					}
					else if (request == null)
					{
						Logger.Instance.Log(LoggerEntryType.Error, destination, "{0} : {1}", "Unknown Request Type, Value is null!", str);
					}
					else
					{
						Logger.Instance.Log(LoggerEntryType.Error, destination, "{0} : {1}", "Unknown Request Type!", SerializationHelper.ToJson(request));
					}
				}
				catch (Exception x)
				{
					// Every failure, including one thrown by a callback, ends here at trace level;
					// resultCallback is not called anywhere in this method.
					Logger.Instance.Log(LoggerEntryType.TraceEvent, destination, "Exception: {0}", x.ToString());
				}
			}
		}

		/// <summary>
		/// Holds nothing to release.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
