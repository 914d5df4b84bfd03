/*
 * Stand-in for the skin host, over HTTPS: it serves the images of its folder by their path, and
 * answers a post to /as3m/as3d.php, whose URL field names an image of the folder, with a link to
 * that image; an image it does not have gets an error.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace WebServices
{
    public class SkinHost : IDisposable
    {
        public const string Host = "www.skinhost.example";

        private readonly HttpStandIn https;
        private readonly string folder;

        public SkinHost(int port, string folder, X509Certificate2 certificate)
        {
            this.folder = Path.GetFullPath(folder);
            https = new HttpStandIn(port, certificate, Answer);
        }

        public int Port { get { return https.Port; } }

        private string FileOf(string path)
        {
            var file = Path.GetFullPath(Path.Combine(folder, path.TrimStart('/')));
            return file.StartsWith(folder) && File.Exists(file) ? file : null;
        }

        private HttpAnswer Answer(HttpRequest request)
        {
            if (request.Method == "POST" && request.Path == "/as3m/as3d.php")
            {
                string url;
                if (!request.Form.TryGetValue("URL", out url) || FileOf(url) == null)
                    return HttpAnswer.Text("No such image", 404);
                return HttpAnswer.Text("https://" + Host + "/" + url.TrimStart('/'));
            }
            var file = FileOf(request.Path);
            if (request.Method != "GET" || file == null)
                return HttpAnswer.Text("Not found", 404);
            return new HttpAnswer { ContentType = "image/png", Body = File.ReadAllBytes(file) };
        }

        public void Dispose()
        {
            https.Dispose();
        }
    }
}
