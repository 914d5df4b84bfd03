/*
 * Stand-in for the game server, which is not part of this code. It listens on 127.0.0.1 through
 * the project's own Lanlavel.Net StreamConnection (TLS with the shipped localhost certificate),
 * answers the client's calls on the objects of its world by reflection, pushes each subscribed
 * object's whole JSON and then a Patch after each change, and answers Ping. Plain: no access rules,
 * no persistence; one lock guards the whole world.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Lanlavel.Base;
using Lanlavel.Base.Errors;
using Lanlavel.Base.Interfaces;
using Lanlavel.Net;
using Lanlavel.Net.Serialization;
using SYNETOR.Client2.Poker;
using SYNETOR.Online2.RPCTypes;

namespace SYNETOR.Actors
{
    /// <summary>
    /// Loopback server that loads a world from a JSON file and a localhost.pfx certificate from the
    /// same folder, then wraps each accepted TCP client in a StreamConnection owned by a new
    /// Session. A Session turns each request into reflection on the world object it names: a method
    /// chosen by name and argument count, a property set, a subscription that sends the whole JSON,
    /// an unsubscribe or a ping. Requests and the 100 ms world tick run under one lock on the World
    /// and end with Publish, which sends a Patch for each subscription whose JSON changed.
    /// </summary>
    public class Server : IDisposable
    {
        public readonly World World;
        public readonly ILogger Logger = new ConsoleLogger();
        private readonly TcpListener listener;
        private readonly X509Certificate2 certificate;
        private readonly List<Session> sessions = new List<Session>();
        private readonly Timer ticker;
        private bool stopped;

        public Server(int port, string worldFile)
        {
            SerializationHelper.jsonHelper = ClientJsonHelper.Instance;
            var folder = Path.GetDirectoryName(Path.GetFullPath(worldFile));
            certificate = new X509Certificate2(Path.Combine(folder, "localhost.pfx"), "");
            World = World.Load(worldFile, Logger);
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true, Name = "Accept" }.Start();
            ticker = new Timer(Tick, null, 100, 100);
        }

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        private void Accept()
        {
            while (!stopped)
            {
                TcpClient tcp;
                try
                {
                    tcp = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(state =>
                {
                    try
                    {
                        var session = new Session(this);
                        session.Connection = new StreamConnection(Logger, session, tcp.GetStream(), (IPEndPoint)tcp.Client.RemoteEndPoint, certificate);
                        session.Connection.Disposed += c => { lock (World) sessions.Remove(session); };
                        lock (World)
                            sessions.Add(session);
                    }
                    catch (Exception ex)
                    {
                        Logger.Warning(ObjectID.Null, "Connection refused: {0}", ex.Message);
                        tcp.Close();
                    }
                });
            }
        }

        private void Tick(object state)
        {
            lock (World)
            {
                try
                {
                    World.Tick(DateTime.UtcNow);
                }
                catch (Exception ex)
                {
                    Logger.Error(ObjectID.Null, "Tick failed: {0}", ex);
                }
                Publish();
            }
        }

        /// <summary>
        /// Sends every subscriber a Patch for each subscribed object whose JSON changed.
        /// </summary>
        internal void Publish()
        {
            var jsonCache = new Dictionary<object, string>();
            foreach (var session in sessions.ToList())
                session.Publish(jsonCache);
        }

        internal static string Json(object o, Dictionary<object, string> cache)
        {
            string json;
            if (!cache.TryGetValue(o, out json))
                cache[o] = json = o.ToJson();
            return json;
        }

        public void Dispose()
        {
            stopped = true;
            ticker.Dispose();
            listener.Stop();
            lock (World)
                foreach (var session in sessions.ToList())
                    session.Connection.Dispose();
        }
    }

    /// <summary>
    /// One client: who logged in, and the JSON it last received for each subscription.
    /// </summary>
    public class Session : IMessageHandler
    {
        [ThreadStatic]
        public static Session Current;

        private readonly Server server;
        private readonly Dictionary<KeyValuePair<string, string>, string> subscriptions = new Dictionary<KeyValuePair<string, string>, string>();
        public StreamConnection Connection;
        public BaseClasses.Player Player;

        public Session(Server server)
        {
            this.server = server;
        }

        public void Handle(ObjectID destination, ByteBuffer message, Action<ByteBuffer, IError> result, IContext context)
        {
            var request = message.Deserialize();
            lock (server.World)
            {
                Current = this;
                try
                {
                    result(Answer(request), null);
                }
                catch (Exception ex)
                {
                    var inner = ex is TargetInvocationException ? ex.InnerException : ex;
                    if (!(inner is ErrorWrapperException))
                        server.Logger.Warning(ObjectID.Null, "{0} failed: {1}", request.ToJson(), inner);
                    result(default(ByteBuffer), inner.ToError());
                }
                finally
                {
                    Current = null;
                }
                server.Publish();
            }
        }

        private ByteBuffer Answer(object request)
        {
            var call = request as MethodCallRequest;
            if (call != null)
            {
                var target = server.World.Find(call.ObjectID);
                var method = target.GetType().GetMethods().First(m => m.Name == call.Member && m.GetParameters().Length == call.Arguments.Length);
                var parameters = method.GetParameters();
                var arguments = call.Arguments.Select((a, i) => Convert(a, parameters[i].ParameterType)).ToArray();
                var value = method.Invoke(target, arguments);
                return method.ReturnType == typeof(void) ? default(ByteBuffer) : value.Serialize();
            }
            var set = request as PropertySetRequest;
            if (set != null)
            {
                var target = server.World.Find(set.ObjectID);
                var property = target.GetType().GetProperty(set.Member);
                property.SetValue(target, Convert(set.Value, property.PropertyType), null);
                return default(ByteBuffer);
            }
            var subscribe = request as SubscribePushRequest;
            if (subscribe != null)
            {
                var json = server.World.Find(subscribe.ObjectID).ToJson();
                subscriptions[new KeyValuePair<string, string>(subscribe.ObjectID, subscribe.TypeName)] = json;
                Connection.Call(new PushEvent { Json = json, ObjectID = subscribe.ObjectID, TypeName = subscribe.TypeName });
                return default(ByteBuffer);
            }
            var unsubscribe = request as UnsubscribePushRequest;
            if (unsubscribe != null)
            {
                subscriptions.Remove(new KeyValuePair<string, string>(unsubscribe.ObjectID, unsubscribe.TypeName));
                return default(ByteBuffer);
            }
            var ping = request as Ping;
            if (ping != null)
                return new Pong { ServerTime = DateTime.UtcNow, Ping = ping }.Serialize();
            throw new InvalidOperationException("Unknown request " + request);
        }

        private static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            return value.ToJson().ToObject(type);
        }

        internal void Publish(Dictionary<object, string> jsonCache)
        {
            foreach (var subscription in subscriptions.ToList())
            {
                var json = Server.Json(server.World.Find(subscription.Key.Key), jsonCache);
                if (json == subscription.Value)
                    continue;
                subscriptions[subscription.Key] = json;
                Connection.Call(new PushPatchEvent
                {
                    Patch = Patch.Create(subscription.Value, json),
                    ObjectID = subscription.Key.Key,
                    TypeName = subscription.Key.Value,
                });
            }
        }

        public void Dispose()
        {
        }
    }
}
