/*
 * Decodes each message as UTF-8, keeps a counter under the "Counter" key of the context's
 * associative container, logs both, and answers through the result callback.
 */
using System;
using Lanlavel.Base.Interfaces;
using Lanlavel.Base;
using Lanlavel.Base.Errors;
using Lanlavel.Net;
using System.Text;

namespace SYNETOR.Shared2
{
    public class DebugHandler : IMessageHandler, IDisposable
    {
        private ILogger logger;

        public DebugHandler(ILogger logger)
        {
            this.logger = logger;
        }

        public void Handle(ObjectID destination, ByteBuffer message, Action<ByteBuffer, IError> result, IContext context)
        {
	    string string_message = Encoding.UTF8.GetString(message.ToStream().ToArray());

	    // The first message in a context stores 0, and later ones add one, so the logged value is
	    // the number of earlier messages: the third message logs 2.
	    if (!context.AssociativeContainer.Contains("Counter"))
	              context.AssociativeContainer["Counter"] = 0;
	    else
		      context.AssociativeContainer["Counter"] = ((int) context.AssociativeContainer["Counter"]) + 1;

	    this.logger.Log(LoggerEntryType.DEBUG_PURPOSE, destination, ": {0} : {1} : {2}", string_message, context.ToString(), context.AssociativeContainer["Counter"]);

            // The reply never depends on the input, and the error argument is always null.
            result(new ByteBuffer(Encoding.UTF8.GetBytes("pong")), null);
        }

        public void Dispose()
        {
        }
    }
}
