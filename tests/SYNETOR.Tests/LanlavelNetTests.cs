/*
 * Tests pieces of the Lanlavel library on their own: the JSON parser and writer with its event
 * listener, JSONFormatter serializing an object graph, BaseConnection pairing replies with their
 * requests, the certificate validators, CheapSocket over loopback, and ServerException built from
 * JSON. Data resolves files in the test output's "data" folder, and GameTests uses it too.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using Lanlavel.Base;
using Lanlavel.Base.Errors;
using Lanlavel.Net;
using Lanlavel.Net.JavaScript;
using Xunit;

namespace SYNETOR.Tests
{
    public class LanlavelNetTests
    {
        public static string Data(string name)
        {
            // The path is built from the application's base directory, not the working directory,
            // so the files are found however the runner is started.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);
        }

        /// <summary>
        /// Records each listener event as a short string: brackets and braces as they are, and
        /// strings, whole numbers, other numbers and booleans with "s:", "i:", "d:" and "b:"
        /// prefixes.
        /// </summary>
        class Recorder : IJSONListener
        {
            public readonly List<string> Events = new List<string>();
            public void BeginObject() { Events.Add("{"); }
            public void EndObject() { Events.Add("}"); }
            public void BeginArray() { Events.Add("["); }
            public void EndArray() { Events.Add("]"); }
            public void String(string text) { Events.Add("s:" + text); }
            public void Number(int number) { Events.Add("i:" + number); }
            /// <summary>
            /// The invariant culture writes 2.5 as "2.5" on any machine, so the expected list does
            /// not depend on the machine's culture.
            /// </summary>
            public void Number(double number) { Events.Add("d:" + number.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
            public void Boolean(bool value) { Events.Add("b:" + value); }
            public void Null() { Events.Add("null"); }
        }

        [Fact]
        public void JsonParsesAndWritesBackTheSameText()
        {
            // The name holds escaped quotes, an escaped backslash followed by n, and a real
            // newline escape, so the writer must tell these three apart.
            const string text = "{\"name\":\"a \\\"quoted\\\" \\\\n line\\n\",\"n\":-12,\"d\":1.5,\"ok\":true,\"no\":false,\"none\":null,\"list\":[1,\"A\"]}";
            var value = (JSONObject)JSON.Parse(text);
            Assert.Equal("a \"quoted\" \\n line\n", value.GetString("name"));
            Assert.Equal(-12, value.GetInt("n"));
            Assert.Equal(1.5, value.Get("d").ToJSONDouble());
            Assert.True(value.GetBoolean("ok"));
            Assert.Null(value.Get("none").Box());
            Assert.Equal(new[] { "1", "A" }, value.GetStringArray("list"));
            // The written text must match the input exactly, so the writer keeps key order and
            // writes the same escapes.
            Assert.Equal(text, value.ToJSON());
            // ToJSONString returns the decoded text with no quotes, here "A" followed by é.
            Assert.Equal("A\u00e9", JSON.Parse("\"\\u0041\\u00e9\"").ToJSONString());
            Assert.Throws<JSONException>(() => JSON.Parse("{\"a\":tru}"));

            var recorder = new Recorder();
            JSON.Parse("{\"a\":[1,2.5,\"x\\\\t\",true,null,1e3,1700000000000]}", recorder);
            // 1 is reported as a whole number, while 1e3 has an exponent and 1700000000000 is too
            // large for an int, so both come as doubles (1000 and 1700000000000). "x\\t" in the
            // JSON decodes to x, a backslash and t.
            Assert.Equal(new[] { "{", "s:a", "[", "i:1", "d:2.5", "s:x\\t", "b:True", "null", "d:1000", "d:1700000000000", "]", "}" }, recorder.Events);
            Assert.Equal(1700000000000.0, JSON.Parse("1700000000000").ToJSONDouble());

            var gaps = new JSONArray();
            gaps.Set(2, JSON.ValueFrom("x"));
            // Setting index 2 in an empty array fills indexes 0 and 1 with null.
            Assert.Equal("[null,null,\"x\"]", gaps.ToJSON());
        }

        /// <summary>
        /// Uses byte as the underlying type, so the formatter is tested with an enum that is not
        /// int-based.
        /// </summary>
        public enum Cut : byte { Small, Large }

        /// <summary>
        /// Implements ISerializable, so the formatter must use its own "text" entry instead of
        /// reading fields.
        /// </summary>
        [Serializable]
        public class Label : System.Runtime.Serialization.ISerializable
        {
            public string Text;
            public Label() { }
            public Label(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) { Text = info.GetString("text"); }
            public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) { info.AddValue("text", Text); }
        }

        class TestTypesBinder : System.Runtime.Serialization.SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Resolves only types from the test assembly and returns null for any other
                // assembly.
                return assemblyName == typeof(Node).Assembly.FullName ? typeof(Node).Assembly.GetType(typeName) : null;
            }
        }

        [Serializable]
        public class Node
        {
            public string Name;
            public bool Flag;
            public int Count;
            public long Big;
            public DateTime When;
            public DayOfWeek Day;
            public Cut Size;
            public double Ratio;
            public Label Tag;
            public ObjectID ID;
            public int[] Values;
            public Dictionary<string, object> Bag;
            public Dictionary<int, string> Seats;
            public Dictionary<string, int> Stacks;
            public Node Child;
            [NonSerialized]
            public string Skipped;
        }

        [Fact]
        public void JsonFormatterRoundTripsAnObjectGraph()
        {
            // Ratio, 0.1 + 0.2, is 0.30000000000000004, and Big, long.MaxValue, has no exact
            // double, so exact equality later shows that full precision survives.
            var graph = new Node
            {
                Name = "root \"one\"",
                Flag = true,
                Count = 3,
                Big = long.MaxValue,
                When = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc),
                Day = DayOfWeek.Friday,
                Size = Cut.Large,
                Ratio = 0.1 + 0.2,
                Tag = new Label { Text = "tagged" },
                ID = ObjectID.CreateNew(9),
                Values = new[] { 4, 5 },
                Bag = new Dictionary<string, object> { { "k", "v" }, { "on", false } },
                Seats = new Dictionary<int, string> { { 1, "Ann" }, { 7, "Bo" } },
                Stacks = new Dictionary<string, int> { { "Ann", 1500 }, { "Bo", 20 } },
                Child = new Node { Name = "leaf" },
                Skipped = "gone",
            };
            var formatter = new JSONFormatter();
            var stream = new MemoryStream();
            formatter.Serialize(stream, graph);
            stream.Position = 0;
            // Without a binder, deserializing throws. The stream is rewound each time because
            // every attempt reads from it.
            Assert.Throws<System.Runtime.Serialization.SerializationException>(() => formatter.Deserialize(stream));
            stream.Position = 0;
            formatter.Binder = new TestTypesBinder();
            var copy = (Node)formatter.Deserialize(stream);

            Assert.Equal(graph.Name, copy.Name);
            Assert.True(copy.Flag);
            Assert.Equal(3, copy.Count);
            Assert.Equal(long.MaxValue, copy.Big);
            Assert.Equal(graph.When, copy.When);
            Assert.Equal(DayOfWeek.Friday, copy.Day);
            Assert.Equal(Cut.Large, copy.Size);
            Assert.Equal(graph.Ratio, copy.Ratio);
            Assert.Equal("tagged", copy.Tag.Text);
            Assert.Equal(graph.ID, copy.ID);
            Assert.Equal(new[] { 4, 5 }, copy.Values);
            Assert.Equal("v", copy.Bag["k"]);
            Assert.Equal(false, copy.Bag["on"]);
            Assert.Equal(graph.Seats, copy.Seats);
            Assert.Equal(graph.Stacks, copy.Stacks);
            Assert.Equal("leaf", copy.Child.Name);
            Assert.False(copy.Child.Flag);
            // The field marked NonSerialized comes back null although it was set.
            Assert.Null(copy.Skipped);
        }

        /// <summary>
        /// Sends nothing. Call only registers the callback and records the ID it gets, and Reply,
        /// Fail and Close feed results back through the base class.
        /// </summary>
        class LoopConnection : BaseConnection
        {
            public readonly List<uint> Sent = new List<uint>();
            public LoopConnection() : base(new RecordingLogger(), null) { }
            public override ConnectionType Type { get { return ConnectionType.Stream; } }
            public override void Call(ObjectID destination, ByteBuffer message, Action<ByteBuffer, IError> result, IContext context = null)
            {
                Sent.Add(RegisterCallbackID(result));
            }
            public void Reply(uint id, string text) { Callback(id, new ByteBuffer(System.Text.Encoding.UTF8.GetBytes(text))); }
            public void Fail(uint id, IError error) { Callback(id, error); }
            public void Close() { CallDisposed(); }
        }

        [Fact]
        public void BaseConnectionPairsRepliesWithTheirRequests()
        {
            var connection = new LoopConnection();
            var replies = new List<string>();
            IError failure = null;
            connection.Call(ObjectID.Null, new ByteBuffer(), (b, e) => replies.Add("first:" + System.Text.Encoding.UTF8.GetString(b.ToStream().ToArray())));
            connection.Call(ObjectID.Null, new ByteBuffer(), (b, e) => replies.Add("second:" + System.Text.Encoding.UTF8.GetString(b.ToStream().ToArray())));
            connection.Call(ObjectID.Null, new ByteBuffer(), (b, e) => failure = e);
            connection.Call(ObjectID.Null, new ByteBuffer(), null);
            // The callbacks get IDs 1, 2 and 3, and the call with no callback gets 0.
            Assert.Equal(new uint[] { 1, 2, 3, 0 }, connection.Sent);

            connection.Reply(2, "b");
            connection.Reply(1, "a");
            connection.Reply(1, "again");
            connection.Reply(0, "nobody");
            var error = new BaseError("lost", ErrorType.TargetNotFound);
            connection.Fail(3, error);
            // Replies are routed by ID whatever their order. A second reply to ID 1 and a reply to
            // ID 0 reach no callback, and the failure passes the same error object to its
            // callback.
            Assert.Equal(new[] { "second:b", "first:a" }, replies);
            Assert.Same(error, failure);

            IConnection closed = null;
            connection.Disposed += c => closed = c;
            connection.AssociativeContainer["x"] = 1;
            connection.Close();
            // Closing raises Disposed with the connection itself and leaves its status as
            // Disposed.
            Assert.Same(connection, closed);
            Assert.Equal(ConnectionStatus.Disposed, connection.Status);
        }

        [Fact]
        public void CertificateValidatorsAcceptTheShippedChainOnly()
        {
            var logger = new RecordingLogger();
            var server = new X509Certificate2(Data("localhost.pfx"), "");
            var foreign = new X509Certificate2(Data("foreign.crt"));
            var validateServer = Certificates.CreateServerValidator(logger);
            // The server validator accepts the shipped certificate despite chain errors, and
            // rejects a foreign one or a name mismatch.
            Assert.True(validateServer(null, server, null, SslPolicyErrors.RemoteCertificateChainErrors));
            Assert.False(validateServer(null, foreign, null, SslPolicyErrors.RemoteCertificateChainErrors));
            Assert.False(validateServer(null, server, null, SslPolicyErrors.RemoteCertificateNameMismatch));

            var validateClient = Certificates.CreateClientValidator(logger);
            // The client validator accepts a client that sends no certificate, but rejects the
            // server certificate presented by a client and logs that it failed to check the
            // client's identity.
            Assert.True(validateClient(null, null, null, SslPolicyErrors.RemoteCertificateNotAvailable));
            Assert.False(validateClient(null, server, null, SslPolicyErrors.None));
            Assert.True(logger.WaitFor("Failed to check client's identity"));

            var local = new X509CertificateCollection { server };
            // The emitter returns the certificate from a one-item local collection and null when
            // the collection is empty.
            Assert.Same(server, Certificates.ClientLicenseEmitter(null, "localhost", local, null, new string[0]));
            Assert.Null(Certificates.ClientLicenseEmitter(null, "localhost", new X509CertificateCollection(), null, new string[0]));
        }

        [Fact]
        public void CheapSocketConnectsToALoopbackListener()
        {
            // Port 0 lets the system pick a free port, which is read back below.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                // Accepting starts before connecting, so the connection is accepted while the
                // socket connects.
                var accept = listener.AcceptTcpClientAsync();
                using (var socket = new CheapSocket())
                {
                    socket.Connect(IPAddress.Loopback, port);
                    Assert.Equal(port, ((IPEndPoint)socket.RemoteEndPoint).Port);
                    using (var stream = socket.CreateStream())
                    using (var peer = accept.Result)
                    {
                        stream.Write(new byte[] { 1, 2, 3 }, 0, 3);
                        var read = new byte[3];
                        var got = 0;
                        // A single Read may return fewer bytes than asked, so reading repeats
                        // until all three arrive.
                        while (got < 3)
                            got += peer.GetStream().Read(read, got, 3 - got);
                        Assert.Equal(new byte[] { 1, 2, 3 }, read);
                    }
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void ServerExceptionReadsItsJson()
        {
            var full = new ServerException((JSONObject)JSON.Parse("{\"name\":\"TypeError\",\"message\":\"bad call\",\"stack\":\"at f\"}"));
            Assert.Equal("bad call", full.Message);
            // ToString is written as "[name] message: stack", and the colon part is left out when
            // the JSON has no stack. An inner exception passed in is kept as InnerException.
            Assert.Equal("[TypeError] bad call: at f", full.ToString());
            var inner = new InvalidOperationException();
            var bare = new ServerException((JSONObject)JSON.Parse("{\"name\":\"E\",\"message\":\"m\"}"), inner);
            Assert.Equal("[E] m", bare.ToString());
            Assert.Same(inner, bare.InnerException);
        }
    }
}
