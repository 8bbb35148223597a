// Stand-in for the game's server: the console program. Usage: GameServer [port] (default 8085).
// Runs until Ctrl+C or SIGTERM.
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public const int DefaultPort = 8085;

        public static int Main(string[] args)
        {
            var port = DefaultPort;
            if (args.Length > 0 && !int.TryParse(args[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out port))
            {
                Console.Error.WriteLine("usage: GameServer [port]   (default " + DefaultPort + ")");
                return 2;
            }

            var server = new StandInServer();
            server.LogRequests = true;
            server.Start(port);
            Console.WriteLine("[GameServer] listening on " + server.BaseUrl);

            var stopped = new ManualResetEvent(false);
            Action<PosixSignalContext> onSignal = context =>
            {
                context.Cancel = true;
                stopped.Set();
            };
            using (PosixSignalRegistration.Create(PosixSignal.SIGINT, onSignal))
            using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, onSignal))
            {
                stopped.WaitOne();
            }

            server.Stop();
            Console.WriteLine("[GameServer] stopped");
            return 0;
        }
    }
}
