// Replacement of the live departure board service for local runs and tests: the console program.
// Usage: Darwin.exe <port> [dataDir]  (serves http://127.0.0.1:<port>/OpenLDBWS/ldb11.asmx)
using System;
using System.Threading;

namespace Darwin
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out var port))
            {
                Console.Error.WriteLine("usage: Darwin.exe <port> [dataDir]");
                return 2;
            }
            var server = new DarwinServer(port, args.Length > 1 ? args[1] : AppDomain.CurrentDomain.BaseDirectory);
            server.Start();
            Console.WriteLine("Live departure board replacement at " + server.Url);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
