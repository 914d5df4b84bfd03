/*
 * Stand-in for the Unity engine: WWW and WWWForm, which really fetch and post over HTTP in the
 * background; a coroutine that yields a WWW resumes once it is done.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

        public void AddField(string fieldName, int value) { AddField(fieldName, value.ToString()); }

        public byte[] data
        {
            get
            {
                var body = new StringBuilder();
                foreach (var field in fields)
                {
                    if (body.Length > 0)
                        body.Append('&');
                    body.Append(Uri.EscapeDataString(field.Key)).Append('=').Append(WWW.EscapeURL(field.Value));
                }
                return Encoding.UTF8.GetBytes(body.ToString());
            }
        }
    }

    public class WWW : IDisposable
    {
        private volatile bool finished;

        public WWW(string url) : this(url, (WWWForm)null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            var body = form == null ? null : form.data;
            new Thread(() => Fetch(body)) { IsBackground = true }.Start();
        }

        public string url { get; private set; }
        public bool isDone { get { return finished; } }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }

        public Texture2D texture
        {
            get
            {
                // Named after the file it came from, so that what shows it can tell it apart.
                var t = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(new Uri(url).AbsolutePath) };
                if (bytes != null)
                    t.LoadImage(bytes);
                return t;
            }
        }

        private void Fetch(byte[] body)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                if (body != null)
                {
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    using (var stream = request.GetRequestStream())
                        stream.Write(body, 0, body.Length);
                }
                using (var response = request.GetResponse())
                using (var stream = response.GetResponseStream())
                using (var memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    bytes = memory.ToArray();
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            finished = true;
        }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

        public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }

        /// <summary>
        /// Does nothing, so a running fetch goes on, where Unity's Dispose aborts a download still
        /// in progress.
        /// </summary>
        public void Dispose() { }
    }
}
