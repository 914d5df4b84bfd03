/*
 * Stand-in for outside web services: a small HTTP/1.1 server on 127.0.0.1, plain or over TLS with
 * a certificate, that reads one request a connection (its form fields when it posts a form) and
 * answers it through a handler, closing the connection after the answer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace WebServices
{
    public class HttpRequest
    {
        public string Method;
        public string Path;
        public Dictionary<string, string> Form = new Dictionary<string, string>();
    }

    public class HttpAnswer
    {
        public int Status = 200;
        public string ContentType = "text/plain; charset=utf-8";
        public byte[] Body = new byte[0];

        public static HttpAnswer Text(string text, int status = 200)
        {
            return new HttpAnswer { Status = status, Body = Encoding.UTF8.GetBytes(text) };
        }
    }

    public class HttpStandIn : IDisposable
    {
        private readonly TcpListener listener;
        private readonly X509Certificate2 certificate;
        private readonly Func<HttpRequest, HttpAnswer> handler;

        public HttpStandIn(int port, X509Certificate2 certificate, Func<HttpRequest, HttpAnswer> handler)
        {
            this.certificate = certificate;
            this.handler = handler;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true, Name = "HTTP " + port }.Start();
        }

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(state => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    Stream stream = client.GetStream();
                    if (certificate != null)
                    {
                        var tls = new SslStream(stream);
                        tls.AuthenticateAsServer(certificate, false, SslProtocols.Tls12, false);
                        stream = tls;
                    }
                    using (stream)
                    {
                        var answer = handler(Read(stream));
                        var head = Encoding.ASCII.GetBytes("HTTP/1.1 " + answer.Status + " " + (answer.Status == 200 ? "OK" : "Not Found") +
                            "\r\nContent-Type: " + answer.ContentType + "\r\nContent-Length: " + answer.Body.Length + "\r\nConnection: close\r\n\r\n");
                        stream.Write(head, 0, head.Length);
                        stream.Write(answer.Body, 0, answer.Body.Length);
                        stream.Flush();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Request failed: " + ex.Message);
            }
        }

        private static string ReadLine(Stream stream)
        {
            var line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
                if (b != '\r')
                    line.Append((char)b);
            return line.ToString();
        }

        private static HttpRequest Read(Stream stream)
        {
            var start = ReadLine(stream).Split(' ');
            var request = new HttpRequest { Method = start[0], Path = Uri.UnescapeDataString(start.Length > 1 ? start[1] : "/") };
            var length = 0;
            for (var line = ReadLine(stream); line.Length > 0; line = ReadLine(stream))
                if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                    length = int.Parse(line.Substring(15).Trim());
            var body = new byte[length];
            for (int read = 0, got; read < length; read += got)
                if ((got = stream.Read(body, read, length - read)) <= 0)
                    break;
            foreach (var pair in Encoding.UTF8.GetString(body).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                request.Form[WebUtility.UrlDecode(parts[0])] = parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : "";
            }
            return request;
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
