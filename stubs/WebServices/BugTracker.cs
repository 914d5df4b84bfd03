/*
 * Stand-in for the bug tracker that the bug reporter posts to: it takes the form of
 * /redmine_reporter.php (Title, Content, Watcher and, when a screenshot is sent, Attachment as
 * Base64), keeps each report as a text file in its folder, with the screenshot beside it as a PNG,
 * and answers "true"; a report with no watcher is refused with "false".
 */
using System;
using System.IO;
using System.Threading;

namespace WebServices
{
    public class BugTracker : IDisposable
    {
        private readonly HttpStandIn http;
        private readonly string folder;
        private int count;

        public BugTracker(int port, string folder)
        {
            this.folder = folder;
            Directory.CreateDirectory(folder);
            http = new HttpStandIn(port, null, Answer);
        }

        public int Port { get { return http.Port; } }

        private HttpAnswer Answer(HttpRequest request)
        {
            if (request.Method != "POST" || request.Path != "/redmine_reporter.php")
                return HttpAnswer.Text("Not found", 404);
            string title, content, watcher, attachment;
            request.Form.TryGetValue("Title", out title);
            request.Form.TryGetValue("Content", out content);
            if (!request.Form.TryGetValue("Watcher", out watcher) || watcher.Length == 0)
                return HttpAnswer.Text("false");
            var name = Path.Combine(folder, "report-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + "-" + Interlocked.Increment(ref count));
            File.WriteAllText(name + ".txt", "Title: " + title + "\nWatcher: " + watcher + "\n\n" + content + "\n");
            if (request.Form.TryGetValue("Attachment", out attachment))
                File.WriteAllBytes(name + ".png", Convert.FromBase64String(attachment));
            Console.WriteLine("Bug report kept in " + name + ".txt");
            return HttpAnswer.Text("true");
        }

        public void Dispose()
        {
            http.Dispose();
        }
    }
}
