/*
 * A connection over TCP (CheapSocket on the client side) wrapped in TLS 1.2. The client checks the
 * server against the embedded authorities; the server checks a client certificate the same way
 * when one is presented. Each frame is a little-endian length followed by one Message: its flags,
 * callback ID, destination and data. A frame flagged DataIsReply answers the request with the same
 * callback ID, as data or, with DataIsSerializedException, as the JSON of the server's error; any
 * other frame is a request for the handler, whose answer goes back when the callback ID is not 0.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Lanlavel.Base;
using Lanlavel.Base.Errors;
using Lanlavel.Base.Interfaces;
using Lanlavel.Net.JavaScript;

namespace Lanlavel.Net
{
  /// <summary>
  /// A framed request and reply channel over one TLS stream: a constructor connects or accepts,
  /// Start launches the reader thread, Call sends requests whose results come back through
  /// callbacks matched by ID, and Reply answers incoming requests.
  /// </summary>
  public class StreamConnection : BaseConnection
  {
    /// <summary>
    /// Flags (4 bytes), callback ID (4 bytes) and the destination ObjectID; the 4-byte length
    /// prefix is not counted in it.
    /// </summary>
    private const int HEADER_LENGTH = 8 + ObjectID.BYTE_LENGTH;
    private static int lastContextID;

    private Stream stream;
    /// <summary>
    /// Call runs on callers' threads while replies go out from handler callbacks, so each whole
    /// frame is written under this lock and frames do not interleave on the stream.
    /// </summary>
    private readonly object writeLock = new object();

    /// <summary>
    /// Connects to a server at host:port.
    /// </summary>
    public StreamConnection(ILogger logger, IMessageHandler handler, string host, int port)
      : base(logger, handler)
    {
      var socket = new CheapSocket();
      try
      {
        socket.Connect(host, port);
        var ssl = new SslStream(socket.CreateStream(), false, Certificates.CreateServerValidator(logger), Certificates.ClientLicenseEmitter);
        // The empty collection offers no client certificate, only TLS 1.2 is allowed, and host is
        // passed as the target name of the server.
        ssl.AuthenticateAsClient(host, new X509CertificateCollection(), SslProtocols.Tls12, false);
        Start(ssl, (IPEndPoint)socket.RemoteEndPoint);
      }
      catch (System.Reflection.TargetInvocationException ex)
      {
        socket.Dispose();
        throw ex.InnerException;
      }
      catch
      {
        socket.Dispose();
        throw;
      }
    }

    /// <summary>
    /// Serves a client whose TCP stream a listener accepted.
    /// </summary>
    public StreamConnection(ILogger logger, IMessageHandler handler, Stream accepted, IPEndPoint origin, X509Certificate certificate)
      : base(logger, handler)
    {
      var ssl = new SslStream(accepted, false, Certificates.CreateClientValidator(logger));
      // Asks the client for a certificate, which CreateClientValidator judges, and allows only TLS
      // 1.2.
      ssl.AuthenticateAsServer(certificate, true, SslProtocols.Tls12, false);
      Start(ssl, origin);
    }

    private void Start(Stream ssl, IPEndPoint origin)
    {
      // Set before the reader thread starts, because Read and Send both use stream.
      stream = ssl;
      defaultContext = new MessageContext(this, Interlocked.Increment(ref lastContextID), origin, ObjectID.Null, ObjectID.Null, ObjectID.Null, null);
      new Thread(Read) { IsBackground = true, Name = "StreamConnection " + origin }.Start();
    }

    public override ConnectionType Type { get { return ConnectionType.Stream; } }

    public override void Call(ObjectID destination, ByteBuffer message, Action<ByteBuffer, IError> result, IContext context = null)
    {
      // The callback is registered before sending, so it is already known by its ID when the reply
      // is read; if Send throws, that callback gets the error instead of the caller getting an
      // exception.
      var callbackID = RegisterCallbackID(result);
      try
      {
        Send(new Message { Destination = destination, CallbackID = callbackID, Data = message });
      }
      catch (Exception ex)
      {
        Callback(callbackID, ex.ToError());
      }
    }

    private void Send(Message message)
    {
      var data = message.Data;
      var frame = new byte[4 + HEADER_LENGTH + data.Length];
      // The prefix counts everything after itself: with 10 data bytes it holds HEADER_LENGTH + 10,
      // and the whole frame is 4 bytes longer.
      BinaryUtils.ToBytes(frame.Length - 4, frame, 0);
      BinaryUtils.ToBytes((int)message.Flags, frame, 4);
      BinaryUtils.ToBytes(message.CallbackID, frame, 8);
      message.Destination.ToByteArray(frame, 12);
      if (data.Length > 0)
        Buffer.BlockCopy(data.Data, data.Offset, frame, 4 + HEADER_LENGTH, data.Length);
      lock (writeLock)
      {
        stream.Write(frame, 0, frame.Length);
        stream.Flush();
      }
    }

    private void Reply(uint callbackID, ByteBuffer result, IError error)
    {
      // Callback ID 0 marks a request that wants no answer, and nothing is written once the
      // connection is disposed.
      if (callbackID == 0 || status == ConnectionStatus.Disposed)
        return;
      var reply = new Message { Flags = MessageFlags.DataIsReply, CallbackID = callbackID, Data = result };
      if (error != null)
      {
        var exception = new JSONObject();
        exception.Set("name", error.Type.ToString());
        exception.Set("message", error.Message);
        if (error.Details != null)
          exception.Set("stack", error.Details);
        reply.Flags |= MessageFlags.DataIsSerializedException;
        reply.Data = new ByteBuffer(exception.ToJSONBytes());
      }
      // A reply that cannot be written is only logged, so a failing write does not throw into the
      // handler's callback or the reader loop.
      try
      {
        Send(reply);
      }
      catch (Exception ex)
      {
        logger.Warning(ObjectID.Null, "Reply {0} not sent: {1}", callbackID, ex.Message);
      }
    }

    private bool ReadFully(byte[] buffer)
    {
      // Stream.Read may return fewer bytes than asked, so this loops until the buffer is full; a
      // return of 0 means the stream ended and gives false.
      for (int read = 0, got; read < buffer.Length; read += got)
      {
        got = stream.Read(buffer, read, buffer.Length - read);
        if (got <= 0)
          return false;
      }
      return true;
    }

    private void Read()
    {
      try
      {
        var length = new byte[4];
        while (ReadFully(length))
        {
          var frame = new byte[BinaryUtils.Int32FromBytes(length, 0)];
          if (!ReadFully(frame))
            break;
          Dispatch(new Message
          {
            Flags = (MessageFlags)BinaryUtils.Int32FromBytes(frame, 0),
            CallbackID = BinaryUtils.UInt32FromBytes(frame, 4),
            Destination = new ObjectID(frame, 8),
            Data = new ByteBuffer(frame, HEADER_LENGTH, frame.Length - HEADER_LENGTH),
            Context = defaultContext,
          });
        }
      }
      catch (Exception ex)
      {
        if (status != ConnectionStatus.Disposed)
          logger.Info(ObjectID.Null, "Connection closed: {0}", ex.Message);
      }
      // Reached on end of stream, a truncated frame or a read error, so disposal follows whichever
      // ends the loop.
      CallDisposed();
    }

    private void Dispatch(Message message)
    {
      // Anything not flagged DataIsReply is a request; its callback ID is captured so the
      // handler's later answer, or an exception it throws at once, goes back under that ID.
      if ((message.Flags & MessageFlags.DataIsReply) == 0)
      {
        var callbackID = message.CallbackID;
        try
        {
          handler.Handle(message.Destination, message.Data, (result, error) => Reply(callbackID, result, error), message.Context);
        }
        catch (Exception ex)
        {
          Reply(callbackID, default(ByteBuffer), ex.ToError());
        }
      }
      else if ((message.Flags & MessageFlags.DataIsSerializedException) != 0)
      {
        // The error reply's bytes are read as UTF-8 JSON and handed to the caller's callback as an
        // InternalServerError.
        var exception = (JSONObject)JSON.Parse(System.Text.Encoding.UTF8.GetString(message.Data.ToStream().ToArray()));
        Callback(message.CallbackID, new BaseError("Server Error", ErrorType.InternalServerError, new ServerException(exception)));
      }
      else
      {
        Callback(message.CallbackID, message.Data);
      }
    }

    protected override void Dispose(bool disposing)
    {
      // stream is still null when the client constructor failed before Start.
      if (disposing && stream != null)
        stream.Dispose();
      base.Dispose(disposing);
    }
  }
}
