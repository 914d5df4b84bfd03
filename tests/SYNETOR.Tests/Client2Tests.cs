/*
 * Tests for the client's message processor and the shared debug handler, each driven by calling
 * Handle directly with a hand-built MessageContext and checking what comes out. The first test
 * feeds a serialized push, a push patch and a Ping into one processor and checks both callbacks,
 * the context's counter and the logged complaint about the Ping. The second test sends three pings
 * on one context and one on another, and checks the replies and the per-context count in the log
 * lines.
 */
using System.Collections.Generic;
using Lanlavel.Base;
using Lanlavel.Net;
using Lanlavel.Net.Serialization;
using SYNETOR.Client2;
using SYNETOR.Client2.Poker;
using SYNETOR.Online2.Interfaces;
using SYNETOR.Online2.RPCTypes;
using SYNETOR.Shared2;
using Xunit;

namespace SYNETOR.Tests
{
    public class Client2Tests
    {
        static MessageContext NewContext()
        {
            // Only the id differs between the contexts these tests build; the nulls and
            // ObjectID.Null fill in parts the tests never read.
            return new MessageContext(null, 1, null, ObjectID.Null, ObjectID.Null, ObjectID.Null, null);
        }

        [Fact]
        public void MessageProcessorHandsPushesToItsCallbacks()
        {
            // The field is static, so this choice of JSON helper stays set for every later test in
            // the same process.
            SerializationHelper.jsonHelper = ClientJsonHelper.Instance;
            var pushes = new List<PushEvent>();
            var patches = new List<PushPatchEvent>();
            var processor = new MessageProcessor(pushes.Add, patches.Add);
            var context = NewContext();
            var log = new RecordingLogger();
            // Logger.Instances is shared by the whole process, so the recording logger is removed
            // in the finally block even when an assertion fails.
            Logger.Instances.Add(log);
            try
            {
                var push = new PushEvent { Json = "{}", ObjectID = "p1", TypeName = typeof(IPlayer).ToString() };
                processor.Handle(ObjectID.Null, push.Serialize(), null, context);
                var patch = new PushPatchEvent { Patch = Patch.Create("{}", "{\"a\":1}"), ObjectID = "p1", TypeName = typeof(IPlayer).ToString() };
                processor.Handle(ObjectID.Null, patch.Serialize(), null, context);
                // The processor has no case for a Ping: the test expects only a logged "Unknown
                // Request Type!", not a crash.
                processor.Handle(ObjectID.Null, new Ping().Serialize(), null, context);

                Assert.Equal("p1", Assert.Single(pushes).ObjectID);
                Assert.Equal("{\"a\":1}", Assert.Single(patches).Patch.Apply("{}"));
                // All three handled messages count. The counter starts at 0 on a context's first
                // message, so after three messages it reads 2.
                Assert.Equal(2, context.AssociativeContainer["Counter"]);
                Assert.True(log.WaitFor("Unknown Request Type!"));
            }
            finally
            {
                Logger.Instances.Remove(log);
            }
        }
    }

    public class Shared2Tests
    {
        [Fact]
        public void DebugHandlerAnswersPongAndCountsPerContext()
        {
            var log = new RecordingLogger();
            var handler = new DebugHandler(log);
            var context = new MessageContext(null, 1, null, ObjectID.Null, ObjectID.Null, ObjectID.Null, null);
            var replies = new List<string>();
            for (var i = 0; i < 3; i++)
                handler.Handle(ObjectID.Null, "ping".ToBuffer(), (b, e) => replies.Add(b.BufferToString()), context);
            // A context with id 2 gets a counter of its own, so this message logs 0 and leaves the
            // first context's count at 2.
            handler.Handle(ObjectID.Null, "ping".ToBuffer(), (b, e) => { }, new MessageContext(null, 2, null, ObjectID.Null, ObjectID.Null, ObjectID.Null, null));
            Assert.Equal(new[] { "pong", "pong", "pong" }, replies);
            Assert.Equal(2, context.AssociativeContainer["Counter"]);
            // Lines[2] belongs to the third ping on the first context: counts 0, 1, 2.
            Assert.Equal("DEBUG_PURPOSE : ping : Lanlavel.Net.MessageContext : 2", log.Lines[2]);
            Assert.EndsWith(": 0", log.Lines[3]);
        }
    }
}
