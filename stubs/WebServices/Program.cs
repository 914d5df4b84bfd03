/*
 * Stand-in for the outside web services that the client calls: the bug tracker (HTTP, port 80 by
 * default) and the skin host (HTTPS, port 443 by default). Arguments: the bug tracker's port, the
 * skin host's port and the folder that keeps the bug reports (bugreports in the current folder by
 * default). The host names of the client's URLs must lead to this machine, which the README's
 * setup does with a hosts entry.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace WebServices
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var here = AppDomain.CurrentDomain.BaseDirectory;
            var bugPort = args.Length > 0 ? int.Parse(args[0]) : 80;
            var skinPort = args.Length > 1 ? int.Parse(args[1]) : 443;
            var reports = args.Length > 2 ? args[2] : "bugreports";
            using (var bugs = new BugTracker(bugPort, reports))
            using (var skins = new SkinHost(skinPort, Path.Combine(here, "skins"), new X509Certificate2(Path.Combine(here, "skinhost.pfx"), "")))
            {
                Console.WriteLine("Bug tracker stand-in on 127.0.0.1:{0}, reports in {1}", bugs.Port, Path.GetFullPath(reports));
                Console.WriteLine("Skin host stand-in on 127.0.0.1:{0}", skins.Port);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
