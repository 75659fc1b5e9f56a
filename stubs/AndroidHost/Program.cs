// Stand-in host program: AndroidHost.exe <app.dll> [--data DIR]; one command a line on stdin.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace AndroidHost
{
    /// <summary>Boots the app and prints the screen after each typed command.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: AndroidHost.exe <app.dll> [--data DIR]");
                return 2;
            }
            var data = Environment.GetEnvironmentVariable("ANDROID_DATA_DIR");
            for (var i = 1; i < args.Length - 1; i++)
            {
                if (args[i] == "--data")
                {
                    data = args[i + 1];
                }
            }
            data = Path.GetFullPath(string.IsNullOrEmpty(data) ? Path.Combine(Directory.GetCurrentDirectory(), "data") : data);
            var files = Path.Combine(data, "files");
            if (Environment.GetFolderPath(Environment.SpecialFolder.Personal) != files && Environment.GetEnvironmentVariable("ANDROID_HOST_CHILD") == null)
            {
                // Mono reads HOME once at start, so the app's files folder needs a fresh process.
                Directory.CreateDirectory(files);
                var start = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName, "\"" + Assembly.GetExecutingAssembly().Location + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
                {
                    UseShellExecute = false
                };
                start.EnvironmentVariables["HOME"] = files;
                start.EnvironmentVariables["ANDROID_DATA_DIR"] = data;
                start.EnvironmentVariables["ANDROID_HOST_CHILD"] = "1";
                using (var child = Process.Start(start))
                {
                    child.WaitForExit();
                    return child.ExitCode;
                }
            }
            using (var host = new Host(args[0], data))
            {
                Console.WriteLine(host.Screen());
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    if (line.Trim() == "quit")
                    {
                        break;
                    }
                    Console.WriteLine("> " + line);
                    Console.WriteLine(host.Do(line));
                }
            }
            return 0;
        }
    }
}
