// Stand-in for the game's chat server: the console program. Usage: ChatServer [port] (default 8086).
// Runs until Ctrl+C or SIGTERM.
using System;
using System.Globalization;
using System.Threading;

namespace ChatServer
{
    public static class Program
    {
        public const int DefaultPort = 8086;

        public static int Main(string[] args)
        {
            var port = DefaultPort;
            if (args.Length > 0 && !int.TryParse(args[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out port))
            {
                Console.Error.WriteLine("usage: ChatServer [port]   (default " + DefaultPort + ")");
                return 2;
            }

            var server = new StandInChatServer();
            server.LogMessages = true;
            port = server.Start(port);
            Console.WriteLine("[ChatServer] listening on 127.0.0.1:" + port);

            var stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stopped.Set();
            };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => stopped.Set();
            stopped.WaitOne();

            server.Stop();
            Console.WriteLine("[ChatServer] stopped");
            return 0;
        }
    }
}
