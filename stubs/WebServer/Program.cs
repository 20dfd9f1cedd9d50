// Stand-in for the analytics web service and the firmware server: the program's start.
using System;
using System.Threading;

namespace WebServer
{
    public static class Program
    {
        /// <summary>Usage: WebServer PORT [DATA_FOLDER]. Runs until Ctrl+C.</summary>
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: WebServer PORT [DATA_FOLDER]");
                return 2;
            }
            Server server = new Server();
            server.Start(port, args.Length > 1 ? args[1] : null);
            Console.Error.WriteLine("webserver: listening on http://127.0.0.1:" + port + "/, records in " + server.RecordsFile);
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
