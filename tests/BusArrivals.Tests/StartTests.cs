/*
 * Checks startup. It covers the launcher screen and navigation, the rate prompt and the error
 * dialogs raised by unobserved task exceptions and by exceptions on the UI thread. The rate tests
 * seed shared_prefs/apprater.xml in a fresh data folder with WithRater, start an AppSession on it
 * and read the counters back with Rater.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xunit;

namespace BusArrivals.Tests
{
    public class StartTests
    {
        [Fact]
        public void LauncherOpensFavouritesWithNavigationAndCountsTheLaunch()
        {
            using (var app = new AppSession())
            {
                var screen = app.Screen();
                Assert.Contains("== MainActivity ==", screen);
                Assert.Contains("title: Favourites", screen);
                Assert.Contains("buttonnearby", screen);
                // A first launch in a fresh data folder counts 1.
                Assert.Equal("1", Rater(app.DataDir, "launch_count"));
                foreach (var (item, title) in new[] { ("nav_search", "Search Places"), ("nav_nearby", "Nearby Places"), ("nav_line_status", "Status"),
                    ("nav_about", "About"), ("nav_favourites", "Favourites"), ("nav_journey_planner", "Journey Planner") })
                {
                    Assert.Contains("title: " + title, app.Do("menu " + item));
                }
                // After the last menu item the top activity is SearchActivity, and back returns to
                // MainActivity.
                Assert.Contains("== SearchActivity ==", app.Screen());
                Assert.Contains("== MainActivity ==", app.Do("back"));
            }
        }

        [Theory]
        [InlineData(9, 8, true)]
        [InlineData(9, 6, false)]
        [InlineData(8, 8, false)]
        public void RatePromptNeedsTenLaunchesAndSevenDays(int earlierLaunches, int daysSinceFirst, bool prompt)
        {
            var dir = WithRater(earlierLaunches, daysSinceFirst);
            using (var app = new AppSession(dir))
            {
                Assert.Equal(prompt, app.Screen().Contains("title: Rate this app"));
                // The launch is counted whether or not the prompt shows.
                Assert.Equal((earlierLaunches + 1).ToString(), Rater(dir, "launch_count"));
            }
        }

        [Theory]
        [InlineData("Remind me Later", "1", null)]
        [InlineData("No Thanks", "10", "true")]
        [InlineData("Rate Now", "10", "true")]
        public void RatePromptButtons(string button, string countAfterNextLaunch, string stopped)
        {
            var dir = WithRater(9, 8);
            using (var app = new AppSession(dir))
            {
                var screen = app.Screen();
                Assert.Contains("button positive: Rate Now", screen);
                Assert.Contains("button negative: No Thanks", screen);
                Assert.Contains("button neutral: Remind me Later", screen);
                Assert.DoesNotContain("-- dialog --", app.Do("button " + button));
                app.Restart();
                Assert.DoesNotContain("Rate this app", app.Screen());
                Assert.Equal(countAfterNextLaunch, Rater(dir, "launch_count"));
                Assert.Equal(stopped, Rater(dir, "dont_show_again"));
            }
        }

        [Fact]
        public void UnobservedTaskAndUnhandledExceptionsShowTheirDialogOnce()
        {
            using (var app = new AppSession())
            {
                app.Restart();
                // The faulted task is created and dropped on another thread, so nothing there
                // observes its exception.
                var dropper = new Thread(DropFaultedTask);
                dropper.Start();
                dropper.Join();
                var screen = "";
                for (var i = 0; i < 20 && !screen.Contains("task error"); i++)
                {
                    // Collecting and running finalizers lets the dropped faulted task be
                    // finalized, which raises TaskScheduler.UnobservedTaskException. This is
                    // retried up to 20 times.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    screen = app.Do("screen");
                }
                Assert.Contains("title: task error", screen);
                Assert.Contains("unobserved boom", screen);
                Assert.DoesNotContain("-- dialog --", app.Do("back"));

                // An exception thrown in a callback posted to the UI context must show the domain
                // error dialog.
                Android.App.Application.SynchronizationContext.Post(_ => throw new InvalidOperationException("ui boom"), null);
                screen = app.Do("wait 100");
                Assert.Contains("title: domain error", screen);
                Assert.Contains("ui boom", screen);
                Assert.DoesNotContain("-- dialog --", app.Do("back"));
            }
        }

        /// <summary>
        /// NoInlining keeps the task in this method's own frame, so it becomes unreachable once the
        /// method returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DropFaultedTask()
        {
            // Waiting on the handle lets the task fault without observing its exception, as Wait()
            // would do.
            var task = Task.Run(() => throw new InvalidOperationException("unobserved boom"));
            ((IAsyncResult)task).AsyncWaitHandle.WaitOne();
        }

        /// <summary>A data folder whose rate counter holds earlier launches, the first some days ago.</summary>
        static string WithRater(int launches, int days)
        {
            // A unique temporary folder, so each test starts with its own counters.
            var dir = Path.Combine(Path.GetTempPath(), "busarrivals-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "shared_prefs"));
            // Writes the counters as "long" entries: the launch count, and the first launch time
            // as UTC ticks from "days" ago.
            new XElement("map",
                new XElement("long", new XAttribute("name", "launch_count"), new XAttribute("value", launches)),
                new XElement("long", new XAttribute("name", "date_firstlaunch"), new XAttribute("value", DateTime.UtcNow.AddDays(-days).Ticks)))
                .Save(Path.Combine(dir, "shared_prefs", "apprater.xml"));
            return dir;
        }

        /// <summary>
        /// Reads the value attribute of the named entry, or null when there is no such entry, as
        /// with dont_show_again before any button is pressed.
        /// </summary>
        static string Rater(string dir, string name) =>
            XDocument.Load(Path.Combine(dir, "shared_prefs", "apprater.xml")).Root.Elements().FirstOrDefault(e => (string)e.Attribute("name") == name)?.Attribute("value")?.Value;
    }
}
