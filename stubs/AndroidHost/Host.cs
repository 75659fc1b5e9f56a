// Stand-in host program: boots the app on the Android stand-in, runs typed commands, prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Res = Android.Content.Res.Resources;

namespace AndroidHost
{
    /// <summary>Boots an app on the stand-in and drives it by commands, as a person would.</summary>
    public sealed class Host : IDisposable
    {
        const int QuietMs = 150;
        const int CapMs = 10000;
        readonly UiLoop _loop;
        readonly Delegate _appDomainHandlers;
        readonly FieldInfo _taskField;
        readonly object _taskHandlers;
        bool _disposed;

        /// <summary>Boots: data folder, HOME=&lt;data&gt;/files, loads the app, starts the MainLauncher activity.</summary>
        public Host(string appAssemblyPath, string dataDir)
        {
            var data = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(Path.Combine(data, "files"));
            Environment.SetEnvironmentVariable("HOME", Path.Combine(data, "files"));
            var appPath = Path.GetFullPath(appAssemblyPath);
            StandIn.Reset();
            StandIn.DataDir = data;
            StandIn.AppDir = Path.GetDirectoryName(appPath);
            StandIn.AppAssembly = Assembly.LoadFrom(appPath);
            ReadManifest();
            _appDomainHandlers = AppDomainField()?.GetValue(AppDomain.CurrentDomain) as Delegate;
            _taskField = typeof(TaskScheduler).GetFields(BindingFlags.Static | BindingFlags.NonPublic).FirstOrDefault(f => f.FieldType == typeof(EventHandler<UnobservedTaskExceptionEventArgs>));
            _taskHandlers = _taskField?.GetValue(null);
            _loop = new UiLoop();
            StandIn.Loop = _loop;
            var launcher = StandIn.AppAssembly.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException("No activity with MainLauncher = true");
            var busy = BusyWorkers();
            _loop.Invoke(() =>
            {
                Application.Context = new Application();
                Activity.Launch(new Intent(Application.Context, launcher));
            });
            Settle(busy);
        }

        static FieldInfo AppDomainField() => typeof(AppDomain).GetField("UnhandledException", BindingFlags.Instance | BindingFlags.NonPublic)
            ?? typeof(AppDomain).GetField("_unhandledException", BindingFlags.Instance | BindingFlags.NonPublic);

        static void ReadManifest()
        {
            var path = new[] { "AndroidManifest.xml", "Properties/AndroidManifest.xml" }.Select(p => Path.Combine(StandIn.AppDir, p)).FirstOrDefault(File.Exists);
            if (path == null)
            {
                return;
            }
            foreach (var e in XDocument.Load(path).Root.Elements().Where(x => x.Name.LocalName == "uses-permission"))
            {
                var name = e.Attributes().FirstOrDefault(a => a.Name.LocalName == "name")?.Value;
                if (name != null)
                {
                    StandIn.ManifestPermissions.Add(name);
                }
            }
        }

        /// <summary>Runs one command, waits for the UI to be idle, returns the screen text.</summary>
        public string Do(string command)
        {
            string error = null;
            var busy = BusyWorkers();
            command = (command ?? "").Trim();
            if (command.StartsWith("wait", StringComparison.OrdinalIgnoreCase))
            {
                var parts = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                System.Threading.Thread.Sleep(parts.Length > 1 && int.TryParse(parts[1], out var ms) ? ms : 1000);
            }
            else if (command.Length > 0 && command != "screen")
            {
                try
                {
                    _loop.Invoke(() => error = Commands.Run(command));
                }
                catch (Exception e)
                {
                    UiLoop.RaiseUnhandled(e);
                    error = "exception: " + e.GetType().Name + ": " + e.Message;
                }
            }
            Settle(busy);
            var screen = Screen();
            return error == null ? screen : "! " + error + "\n" + screen;
        }

        static int BusyWorkers()
        {
            System.Threading.ThreadPool.GetMaxThreads(out var max, out _);
            System.Threading.ThreadPool.GetAvailableThreads(out var free, out _);
            return max - free;
        }

        /// <summary>Waits until the UI loop is idle and the app's pool work (Task.Run, timers) begun since <paramref name="busy"/> was counted has ended.</summary>
        void Settle(int busy)
        {
            var start = DateTime.UtcNow;
            _loop.WaitIdle(QuietMs, CapMs);
            while (BusyWorkers() > busy && (DateTime.UtcNow - start).TotalMilliseconds < CapMs)
            {
                System.Threading.Thread.Sleep(20);
                _loop.WaitIdle(QuietMs, CapMs);
            }
        }

        /// <summary>The screen as a person sees it now.</summary>
        public string Screen()
        {
            string text = null;
            _loop.Invoke(() => text = Printer.Print());
            return text;
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            try
            {
                _loop.Invoke(() =>
                {
                    foreach (var a in StandIn.Activities.ToList())
                    {
                        a.Finish();
                    }
                });
                _loop.WaitIdle(50, 2000);
            }
            catch (Exception)
            {
            }
            _loop.Stop();
            AppDomainField()?.SetValue(AppDomain.CurrentDomain, _appDomainHandlers);
            _taskField?.SetValue(null, _taskHandlers);
            StandIn.Reset();
        }
    }
}
