/*
 * Sets up certificate-based TLS trust, along with a few supporting types. Certificates loads three
 * embedded authority certificates on first use. It builds validation callbacks that accept a peer
 * only when a chain rebuilt with the root and the matching intermediate ends at the embedded root,
 * and these callbacks log failures instead of throwing. CheapSocket creates and drives a TCP
 * socket through reflection over the assembly that defines IPAddress. ServerException rebuilds an
 * error from a JSON object's message, name and stack fields.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using Lanlavel.Base;
using Lanlavel.Base.Interfaces;
using Lanlavel.Base.Serialization;
using Lanlavel.Net.JavaScript;
using Lanlavel.Net.Security;

namespace Lanlavel.Net
{
  /// <summary>
  /// Carries no data: both the serialization constructor and GetObjectData leave the
  /// SerializationInfo untouched.
  /// </summary>
  [Serializable]
  public class CertificateAuthentificationToken : IAuthentificationToken, System.Runtime.Serialization.ISerializable
  {
    public CertificateAuthentificationToken()
    {
    }

    /// <summary>
    /// The constructor shape that ISerializable deserialization looks up.
    /// </summary>
    public CertificateAuthentificationToken(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
    }

    #region ISerializable Members

    public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
    }

    #endregion
  }
}

namespace Lanlavel.Net
{
  public class Certificates
  {
    #region Default Authority certificates

    /// <summary>
    /// Looks up the resource in the assembly of the method that called this overload, which here is
    /// the Certificates getters.
    /// </summary>
    static byte[] ReadAll(string resName)
    {
      return ReadAll(System.Reflection.Assembly.GetCallingAssembly(), resName);
    }

    /// <summary>
    /// Sizes the buffer to the resource stream's Length and fills it with a single Read call.
    /// </summary>
    public static byte[] ReadAll(System.Reflection.Assembly assembly, string resName)
    {
      using (var resourceStream = assembly.GetManifestResourceStream(resName))
      {
        byte[] buffer = new byte[resourceStream.Length];
        resourceStream.Read(buffer, 0, buffer.Length);
        return buffer;
      }
    }

    /// <summary>
    /// Cached certificates, null until their getter first runs.
    /// </summary>
    static X509Certificate2 rootAuthority,
                            serverAuthority,
                            clientAuthority;

    public static X509Certificate2 RootAuthority
    {
      get
      {
        // Double-checked locking on the Certificates type: concurrent first readers load the file
        // once, and later reads skip the lock.
        if (rootAuthority == null)
          lock (typeof(Certificates))
            if (rootAuthority == null)
            {
              rootAuthority = new X509Certificate2(ReadAll("Lanlavel.Net.Resources.ca.crt"));
            }

        return rootAuthority;
      }
    }

    public static X509Certificate2 ServerAuthority
    {
      get
      {
        if (serverAuthority == null)
          lock (typeof(Certificates))
            if (serverAuthority == null)
            {
              serverAuthority = new X509Certificate2(ReadAll("Lanlavel.Net.Resources.serverau.crt"));
            }

        return serverAuthority;
      }
    }

    public static X509Certificate2 ClientAuthority
    {
      get
      {
        if (clientAuthority == null)
          lock (typeof(Certificates))
            if (clientAuthority == null)
            {
              clientAuthority = new X509Certificate2(ReadAll("Lanlavel.Net.Resources.clientau.crt"));
            }

        return clientAuthority;
      }
    }

    #endregion

    /// <summary>
    /// A client certificate selection callback that returns the first local certificate whatever
    /// the target host or acceptable issuers are. Returning null when there is none means no client
    /// certificate is offered.
    /// </summary>
    public static X509Certificate ClientLicenseEmitter(object sender, string targetHost, X509CertificateCollection localCertificates, X509Certificate remoteCertificate, string[] acceptableIssuers)
    {
      if (localCertificates.Count == 0)
        return null;
      
      return localCertificates[0];
    }

    /// <summary>
    /// Accepts only when the chain's last element has the embedded root's thumbprint and every
    /// status is exactly NoError or UntrustedRoot. UntrustedRoot is the status a chain gets when
    /// its root comes only from ExtraStore. An empty chain, or a status that combines flags, fails.
    /// </summary>
    private static bool IsAnchoredChain(X509Chain chainX)
    {
      if (chainX.ChainElements.Count == 0 ||
          chainX.ChainElements[chainX.ChainElements.Count - 1].Certificate.Thumbprint != RootAuthority.Thumbprint)
        return false;
      foreach (var status in chainX.ChainStatus)
        if (status.Status != X509ChainStatusFlags.NoError &&
            status.Status != X509ChainStatusFlags.UntrustedRoot)
          return false;
      return true;
    }

    public static RemoteCertificateValidationCallback CreateClientValidator(ILogger logger)
    {
      // sslPolicyErrors is ignored here; trust depends only on the rebuilt chain.
      return (sender,
              certificate,
              chain,
              sslPolicyErrors) =>
      {
        try
        {
          if (certificate == null)
            return true; // disables sending certificate. Server will fail if client certificate are needed.
          // A new chain is built instead of using the supplied one, so that the embedded root and
          // client authority are available as extra certificates.
          var chainX = new X509Chain();
          chainX.ChainPolicy.ExtraStore.Add(RootAuthority);
          chainX.ChainPolicy.ExtraStore.Add(ClientAuthority);
          chainX.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;
          chainX.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
          chainX.Build(new X509Certificate2(certificate));
          if (IsAnchoredChain(chainX))
            return true;

          // On rejection, logs each chain status followed by each element's issuer name.
          System.Text.StringBuilder desc = new System.Text.StringBuilder();
          foreach (var status in chainX.ChainStatus)
          {
            desc.Append("\n  ");
            desc.Append(status);
          }
          foreach (X509ChainElement element in chainX.ChainElements)
          {
            desc.Append("\n  ");
            desc.Append(element.Certificate.IssuerName);
          }
          logger.Error(ObjectID.Null, "Failed to check client's identity: {0}", desc.ToString());
        }
        catch (Exception ex)
        {
          // Any exception is logged and falls through to rejection.
          logger.Error(ObjectID.Null, "Exception during client identity check: {0}", ex);
        }
        return false;
      };
    }

    public static RemoteCertificateValidationCallback CreateServerValidator(ILogger logger)
    {
      return (sender,
              certificate,
              chain,
              sslPolicyErrors) =>
      {
        try
        {
          // Only name mismatch and a missing certificate are rejected from the platform's verdict.
          // Chain errors are left to the rebuilt chain, so a server certificate issued under
          // ServerAuthority passes even when the machine does not trust the root.
          if ((sslPolicyErrors & (SslPolicyErrors.RemoteCertificateNameMismatch | SslPolicyErrors.RemoteCertificateNotAvailable)) != 0)
          {
            logger.Error(ObjectID.Null, "Failed to check server's identity: {0}", sslPolicyErrors);
            return false;
          }
          var chainX = new X509Chain();
          chainX.ChainPolicy.ExtraStore.Add(RootAuthority);
          chainX.ChainPolicy.ExtraStore.Add(ServerAuthority);
          chainX.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;
          chainX.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
          chainX.Build(new X509Certificate2(certificate));
          if (IsAnchoredChain(chainX))
            return true;

          System.Text.StringBuilder desc = new System.Text.StringBuilder();
          foreach (var status in chainX.ChainStatus)
          {
            desc.Append("\n  ");
            desc.Append(status);
          }
          foreach (X509ChainElement element in chainX.ChainElements)
          {
            desc.Append("\n  ");
            desc.Append(element.Certificate.IssuerName);
          }
          logger.Error(ObjectID.Null, "Failed to check server's identity: {0}", desc.ToString());
        }
        catch (Exception ex)
        {
          logger.Error(ObjectID.Null, "Exception during server identity check: {0}", ex);
        }
        return false;
      };
    }
  }
}

namespace Lanlavel.Net
{
  public class CheapSocket : IDisposable
  {
    IDisposable socket;

    /// <summary>
    /// Concatenated with "s.Socket" or "s.NetworkStream" to form the full type names looked up
    /// below.
    /// </summary>
    static string ns = "System.Net.Socket";
    /// <summary>
    /// Resolved once, on the first construction, and shared by all instances.
    /// </summary>
    static Type socketType, streamType;

    public CheapSocket()
    {
      if (socketType == null)
        socketType = typeof(IPAddress).Assembly.GetType(ns + "s.Socket");
      if (streamType == null)
        streamType = typeof(IPAddress).Assembly.GetType(ns + "s.NetworkStream");
      // AF_INET, SOCK_STREAM, TCP
      foreach (var cons in socketType.GetConstructors())
      {
        var parameters = cons.GetParameters();
        // Takes the first constructor with three parameters whose type names are AddressFamily,
        // SocketType and ProtocolType.
        if (parameters.Length != 3)
          continue;
        if (parameters[0].ParameterType.Name != "AddressFamily" ||
            parameters[1].ParameterType.Name != "SocketType" ||
            parameters[2].ParameterType.Name != "ProtocolType")
          continue;
        socket = (IDisposable)cons.Invoke(new object[] { 2, 1, 6 });
        break;
      }
      if (socket == null)
        throw new Exception("Unhandled to allocate socket");
    }

    public void Connect(string host, int port)
    {
      // The method is looked up by name and parameter types on every call; the string overload
      // lets the socket resolve the host name.
      var connect = socketType.GetMethod("Connect", new[] { typeof(string), typeof(int) });
      connect.Invoke(socket, new object[] { host, port });
    }

    public void Connect(IPAddress address, int port)
    {
      var connect = socketType.GetMethod("Connect", new[] { typeof(IPAddress), typeof(int) });
      connect.Invoke(socket, new object[] { address, port });
    }

    public IAsyncResult BeginConnect(IPAddress address, int port, AsyncCallback callback, object state)
    {
      var connect = socketType.GetMethod("BeginConnect", new[] { typeof(IPAddress), typeof(int), typeof(AsyncCallback), typeof(object) });
      return (IAsyncResult)connect.Invoke(socket, new object[] { address, port, callback, state });
    }

    public IAsyncResult BeginConnect(string host, int port, AsyncCallback callback, object state)
    {
      var connect = socketType.GetMethod("BeginConnect", new[] { typeof(string), typeof(int), typeof(AsyncCallback), typeof(object) });
      return (IAsyncResult)connect.Invoke(socket, new object[] { host, port, callback, state });
    }

    public void EndConnect(IAsyncResult result)
    {
      var connect = socketType.GetMethod("EndConnect", new[] { typeof(IAsyncResult) });
      connect.Invoke(socket, new object[] { result });
    }

    public Stream CreateStream(bool ownsSocket = true)
    {
      // Builds a NetworkStream over the socket; with ownsSocket true, disposing the stream also
      // closes the socket.
      return (Stream)Activator.CreateInstance(streamType, socket, ownsSocket);
    }

    public Stream CreateStream(FileAccess access, bool ownsSocket = true)
    {
      return (Stream)Activator.CreateInstance(streamType, socket, access, ownsSocket);
    }

    public System.Net.EndPoint RemoteEndPoint {
      get {
        // Reads the property from the socket's runtime type, not from the cached socketType.
        return (EndPoint)socket.GetType().GetProperty("RemoteEndPoint").GetValue(socket, null);
      }
    }

    public void Dispose()
    {
      // Clearing the field makes a second Dispose do nothing.
      if (socket != null)
      {
        socket.Dispose();
        socket = null;
      }
    }
  }
}

namespace Lanlavel.Net
{
  public class ServerConflictException : Exception
  {
    public ServerConflictException()
    {
    }

    /// <summary>
    /// Takes its message from the inner exception.
    /// </summary>
    public ServerConflictException(Exception inner) : base(inner.Message, inner)
    {
    }
  }
}

namespace Lanlavel.Net
{
  public class ServerException : Exception
  {
    public string name, stack;
    
    /// <summary>
    /// The message, name and stack fields are read with null as the fallback value.
    /// </summary>
    public ServerException(Lanlavel.Net.JavaScript.JSONObject exception) : base(exception.GetString("message", null))
    {
      name = exception.GetString("name", null);
      stack = exception.GetString("stack", null);
    }

    public ServerException(Lanlavel.Net.JavaScript.JSONObject exception, Exception inner) : base(exception.GetString("message", null), inner)
    {
      name = exception.GetString("name", null);
      stack = exception.GetString("stack", null);
    }

    public override string ToString()
    {
      // With a stack this gives "[name] message: stack"; without one, "[name] message".
      if (stack != null)
        return string.Format("[{0}] {1}: {2}", name, Message, stack);
      else
        return string.Format("[{0}] {1}", name, Message);
    }

  }
}
