using System;
using System.IO;
using System.Reflection;
using AndroidHost;
using BusArrivals.Core.Model;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BusArrivals.Tests
{
    /// <summary>
    /// The replacement servers, started once for the test process, and the app booted through the
    /// host with a fresh data folder and no favourites.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        static readonly Lazy<(TflApi.TflServer Tfl, Darwin.DarwinServer Darwin)> Servers = new Lazy<(TflApi.TflServer, Darwin.DarwinServer)>(() =>
        {
            var tfl = new TflApi.TflServer(TflApi.TflServer.FreePort()) { UtcNow = ServiceClock };
            tfl.Start();
            var darwin = new Darwin.DarwinServer(TflApi.TflServer.FreePort(), AppContext.BaseDirectory)
            {
                Clock = () => TimeZoneInfo.ConvertTimeFromUtc(ServiceClock(), London)
            };
            darwin.Start();
            Environment.SetEnvironmentVariable("TFL_API_URL", tfl.BaseUrl.TrimEnd('/'));
            Environment.SetEnvironmentVariable("DARWIN_LDB_URL", darwin.Url);
            return (tfl, darwin);
        });

        static readonly TimeZoneInfo London = TimeZoneInfo.FindSystemTimeZoneById("Europe/London");
        static readonly DateTime Started = DateTime.UtcNow;

        /// <summary>
        /// The servers' clock: next week's Wednesday at noon in London, going on with real time, so
        /// that every line runs whenever the tests are run.
        /// </summary>
        public static readonly DateTime ServiceNoonUtc = TimeZoneInfo.ConvertTimeToUtc(
            TimeZoneInfo.ConvertTimeFromUtc(Started, London).Date.AddDays(7 + ((int)DayOfWeek.Wednesday - (int)TimeZoneInfo.ConvertTimeFromUtc(Started, London).DayOfWeek + 7) % 7).AddHours(12), London);

        public static DateTime ServiceClock() => ServiceNoonUtc + (DateTime.UtcNow - Started);

        public static TflApi.TflServer Tfl => Servers.Value.Tfl;
        public static Darwin.DarwinServer Darwin => Servers.Value.Darwin;

        public readonly string DataDir;
        Host _host;

        public AppSession(string dataDir = null, bool keepFavourites = false)
        {
            _ = Servers.Value;
            DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "busarrivals-test-" + Guid.NewGuid().ToString("N"));
            UseFavouritesFile(Path.Combine(DataDir, "files", "favourites"), keepFavourites);
            _host = new Host(Path.Combine(AppContext.BaseDirectory, "BusArrivals.dll"), DataDir);
        }

        public string Do(string command) => _host.Do(command);

        public string Screen() => _host.Screen();

        /// <summary>
        /// Ends this run of the app and boots it again on the same data folder.
        /// </summary>
        public void Restart()
        {
            _host.Dispose();
            UseFavouritesFile(Path.Combine(DataDir, "files", "favourites"), true);
            _host = new Host(Path.Combine(AppContext.BaseDirectory, "BusArrivals.dll"), DataDir);
        }

        public void Dispose() => _host.Dispose();

        /// <summary>
        /// FavouritesManager keeps its file path and cache in statics, fixed once per process on
        /// Mono (HOME is read at start), so each booted app is pointed at its own files folder.
        /// </summary>
        static void UseFavouritesFile(string path, bool keep)
        {
            const BindingFlags Statics = BindingFlags.Static | BindingFlags.NonPublic;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if (!keep)
                File.Delete(path);
            typeof(FavouritesManager).GetField("path", Statics).SetValue(null, path);
            foreach (var name in new[] { "cachedFavorites", "favouritesIds", "lastRemoved" })
                typeof(FavouritesManager).GetField(name, Statics).SetValue(null, null);
        }
    }
}
