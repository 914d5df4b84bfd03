/*
 * Runs the client's connection code against TestServer, a TLS server on a loopback port that the
 * OS picks. TestServer accepts one connection on a background thread and wraps it in a
 * StreamConnection. It records each request and answers Login, GetViewableTournaments, Ping and
 * SubscribePushRequest; a subscribe is followed by a push and a patch sent back through Client.
 * The tests go through the static SYNETORMessageQueue and block in Wait for each callback. They
 * call ClearConnection after every login so the next login opens a fresh connection. The assembly
 * attribute runs tests one at a time, since the static queue, the static logger list and the fixed
 * ports of other test classes would clash.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Lanlavel.Base;
using Lanlavel.Base.Errors;
using Lanlavel.Net;
using Lanlavel.Net.Serialization;
using SYNETOR.Client2.Poker;
using SYNETOR.Online2;
using SYNETOR.Online2.BaseClasses;
using SYNETOR.Online2.DTO;
using SYNETOR.Online2.Interfaces;
using SYNETOR.Online2.RPCTypes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SYNETOR.Tests
{
    /// <summary>
    /// A small server side for the client's connection: it answers a few calls and pushes a player.
    /// </summary>
    sealed class TestServer : IMessageHandler
    {
        /// <summary>
        /// Port 0 makes the OS choose a free port; Address reads the chosen port back once the
        /// listener has started.
        /// </summary>
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly X509Certificate2 certificate = new X509Certificate2(LanlavelNetTests.Data("localhost.pfx"), "");
        /// <summary>
        /// Handle adds to this list under a lock while calls arrive; the test searches it only
        /// after the matching answer has come back.
        /// </summary>
        public readonly List<object> Requests = new List<object>();
        /// <summary>
        /// Set on the accept thread once the client connects, so it is null until then; Dispose
        /// checks for that.
        /// </summary>
        public StreamConnection Client;

        public TestServer()
        {
            listener.Start();
            // Only one connection is accepted, which is why the test builds a second TestServer
            // for its second login.
            new Thread(() =>
            {
                var tcp = listener.AcceptTcpClient();
                Client = new StreamConnection(new RecordingLogger(), this, tcp.GetStream(), (IPEndPoint)tcp.Client.RemoteEndPoint, certificate);
            }) { IsBackground = true }.Start();
        }

        public string Address { get { return "localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public void Handle(ObjectID destination, ByteBuffer message, Action<ByteBuffer, IError> result, IContext context)
        {
            var request = message.Deserialize();
            lock (Requests)
                Requests.Add(request);
            var call = request as MethodCallRequest;
            if (call != null && call.Member == "Login")
            {
                // The second argument of Login is the password as UTF-8 bytes. "secret" gives the
                // player id "p1" with the user name as alias. Any other password throws a
                // BaseError of type InvalidPassword, which the client sees as "Server Error" with
                // "Error Wrapper: Invalid password" on the first line of the details.
                if (Encoding.UTF8.GetString((byte[])call.Arguments[1]) == "secret")
                    result(new InstanceID<IPlayer>("p1", (string)call.Arguments[0]).Serialize(), null);
                else
                    new BaseError("Invalid password", ErrorType.InvalidPassword).Throw();
            }
            else if (call != null && call.Member == "GetViewableTournaments")
                result(new List<TournamentDTO> { new TournamentDTO { TournamentName = call.Arguments[0] + "/" + call.Arguments[1] } }.Serialize(), null);
            else if (request is Ping)
                result(new Pong { ServerTime = new DateTime(2030, 1, 2, 3, 4, 5, DateTimeKind.Utc), Ping = (Ping)request }.Serialize(), null);
            else if (request is SubscribePushRequest)
            {
                // The subscribe is answered first, so the client has its reply before the push and
                // the patch arrive.
                result(default(ByteBuffer), null);
                var subscribe = (SubscribePushRequest)request;
                // The pushed JSON names its types under SYNETOR.Actors instead of SYNETOR.Online2;
                // the test turns them back before it deserializes. Both players share the user
                // name, so the patch only changes Avatar from cat to dog.
                var cat = new Player { Username = "alice", Avatar = "cat" }.ToJson().Replace("SYNETOR.Online2", "SYNETOR.Actors");
                var dog = new Player { Username = "alice", Avatar = "dog" }.ToJson().Replace("SYNETOR.Online2", "SYNETOR.Actors");
                Client.Call(new PushEvent { Json = cat, ObjectID = subscribe.ObjectID, TypeName = subscribe.TypeName });
                Client.Call(new PushPatchEvent { Patch = Patch.Create(cat, dog), ObjectID = subscribe.ObjectID, TypeName = subscribe.TypeName });
            }
            else
                result(default(ByteBuffer), null);
        }

        /// <summary>
        /// Stopping the listener does not close an accepted connection, so Client is disposed as
        /// well when one exists.
        /// </summary>
        public void Dispose()
        {
            listener.Stop();
            if (Client != null)
                Client.Dispose();
        }
    }

    public class ConnectionTests
    {
        /// <summary>
        /// Hands start a callback that stores the value and sets the event. It fails with "no
        /// answer" if the callback hasn't come within 10 s. If the callback runs more than once,
        /// the last value wins.
        /// </summary>
        static T Wait<T>(Action<Action<T>> start)
        {
            var done = new ManualResetEventSlim();
            T value = default(T);
            start(v => { value = v; done.Set(); });
            Assert.True(done.Wait(10000), "no answer");
            return value;
        }

        [Fact]
        public void TheClientLogsInCallsSetsPropertiesAndReadsPushes()
        {
            using (var server = new TestServer())
            {
                var wrong = Wait<IError>(done => SYNETORMessageQueue.Login(server.Address, "alice", "guess", new RecordingLogger(), (id, e) => done(e), e => { }, e => { }));
                Assert.Equal("Server Error", wrong.Message);
                Assert.Contains("Error Wrapper: Invalid password", wrong.Details.Split('\n')[0]);
                // Drops the failed connection so the login to the next server does not reuse it.
                SYNETORMessageQueue.ClearConnection();
            }
            using (var server = new TestServer())
            {
                var pushes = new List<PushEvent>();
                var patches = new List<PushPatchEvent>();
                var pushed = new ManualResetEventSlim();
                // The patch is the last thing the server sends after a subscribe, so the patch
                // callback is the one that sets pushed.
                var player = Wait<InstanceID<IPlayer>>(done => SYNETORMessageQueue.Login(server.Address, "alice", "secret", new RecordingLogger(), (id, e) => done(id),
                    e => { lock (pushes) pushes.Add(e); }, e => { lock (patches) patches.Add(e); pushed.Set(); }));
                Assert.Equal("p1", player.ID);
                Assert.Equal("alice", player.Alias);

                var proxy = new SYNETORProxy<IPlayer>(player);
                var month = 7;
                // With month 7 and year 2031, the server echoes its arguments as "7/2031", which
                // shows both arrived in order.
                var tournaments = Wait<IList<TournamentDTO>>(done => SYNETORMessageQueue.AddToOutbox(proxy.Call(p => p.GetViewableTournaments(month, 2031), (list, e) => done(list))));
                Assert.Equal("7/2031", Assert.Single(tournaments).TournamentName);

                // A successful property set reports a null error. The recorded PropertySetRequest
                // then shows what went over the wire: the interface name, the member and the value
                // true.
                var setError = Wait<IError>(done => SYNETORMessageQueue.AddToOutbox(proxy.SetProperty(p => p.SitOut, true, done)));
                Assert.Null(setError);
                var set = (PropertySetRequest)server.Requests.Find(r => r is PropertySetRequest);
                Assert.Equal(typeof(IPlayer).ToString(), set.Interface);
                Assert.Equal("SitOut", set.Member);
                Assert.Equal(true, set.Value);

                // ServerTime comes from TestServer's fixed 2030 date, and StartTicks shows the
                // client filled in the Ping it sent.
                var pong = Wait<Pong>(done => SYNETORMessageQueue.AddToOutbox(new SYNETORMessage(new Ping(), (p, e) => done(p))));
                Assert.Equal(2030, pong.ServerTime.Year);
                Assert.True(pong.Ping.StartTicks > 0);

                Assert.Null(Wait<IError>(done => SYNETORMessageQueue.AddToOutbox(new SYNETORMessage(new SubscribePushRequest(player.ID, typeof(IPlayer)), done))));
                Assert.True(pushed.Wait(10000));
                var json = pushes[0].Json.Replace("SYNETOR.Actors", "SYNETOR.Online2");
                proxy.SetObject(ClientJsonHelper.Instance.DeserializeObject(json));
                Assert.True(proxy.HasCachedObject());
                Assert.Equal("cat", proxy.GetCached(p => p.Avatar));
                Assert.Equal(typeof(IPlayer).ToString(), pushes[0].TypeName);

                // Applying the patch to the original push JSON gives the dog player, the same text
                // the server built.
                var patched = patches[0].Patch.Apply(pushes[0].Json).Replace("SYNETOR.Actors", "SYNETOR.Online2");
                proxy.SetObject(ClientJsonHelper.Instance.DeserializeObject(patched));
                Assert.Equal("dog", proxy.GetCached(p => p.Avatar));

                Assert.False(SYNETORMessageQueue.CheckLostConnection());
                // Closing the server side of the connection has to be noticed by the client: the
                // loop polls up to 100 times, 50 ms apart, about 5 s in all.
                server.Client.Dispose();
                for (var i = 0; i < 100 && !SYNETORMessageQueue.CheckLostConnection(); i++)
                    Thread.Sleep(50);
                Assert.True(SYNETORMessageQueue.CheckLostConnection());
                SYNETORMessageQueue.ClearConnection();
            }
        }

        [Fact]
        public void ALoginWithNoServerAnswersWithAnError()
        {
            // Binding port 0 and stopping at once yields a port that nothing listens on, so the
            // login must end with an error instead of hanging.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var error = Wait<IError>(done => SYNETORMessageQueue.Login("127.0.0.1:" + port, "alice", "secret", new RecordingLogger(), (id, e) => done(e), e => { }, e => { }));
            Assert.NotNull(error);
            SYNETORMessageQueue.ClearConnection();
        }
    }
}
