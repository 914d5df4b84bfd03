/*
 * Stand-in for the game server: starts it on 127.0.0.1. The port comes from the command line,
 * default 7443; the world from world.json beside the program, or from the second argument.
 */
using System;
using System.IO;
using System.Threading;

namespace SYNETOR.Actors
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 7443;
            var world = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "world.json");
            using (var server = new Server(port, world))
            {
                Console.WriteLine("Game server stand-in listening on 127.0.0.1:{0}", server.Port);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
