// Replacement of TfL's Unified API for local runs and tests: starts the loopback server.
using System;
using System.Threading;

namespace TflApi
{
    public static class Program
    {
        /// <summary>
        /// Usage: TflApi.exe &lt;port&gt; [dataDir]. Serves http://127.0.0.1:&lt;port&gt;/ until Ctrl+C or the process is ended.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out var port))
            {
                Console.Error.WriteLine("usage: TflApi.exe <port> [dataDir]");
                return 2;
            }
            var server = new TflServer(port, args.Length > 1 ? args[1] : null);
            server.Start();
            Console.WriteLine("TfL replacement listening on " + server.BaseUrl);
            var done = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            done.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
