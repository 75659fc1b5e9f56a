/*
 * Checks National Rail support in two ways. UI tests open a station's live board, a service's
 * calling points and the related Route, Map and Nearby views. Direct calls to DarwinApi check the
 * merged arrivals and departures board, service details and failures. Some tests set
 * DARWIN_LDB_URL to a loopback port that refuses connections and restore it in a finally block, so
 * later tests use the real service again. WaitFor polls against a wall-clock limit.
 * OpenVauxhallBoard is the shared way onto one station's board.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using BusArrivals.Core.Model;
using BusArrivals.Core.Tfl;
using Xunit;

namespace BusArrivals.Tests
{
    /// <summary>Rail station boards and rail services (live departure board).</summary>
    public class RailTests
    {
        /// <summary>
        /// The Waterloo to Wimbledon calling points in calling order, joined by '|'. It is used
        /// both by the screen test and by the API theory.
        /// </summary>
        const string WaterlooToWimbledon = "London Waterloo|Vauxhall|Clapham Junction|Wimbledon";

        /// <summary>Lets time pass until the screen shows the text (network answers come off the UI loop).</summary>
        static string WaitFor(AppSession app, string text, bool gone = false, string shown = null)
        {
            // The limit is 15 seconds of real time, not a count of waits. With gone set, it waits
            // for the text to disappear instead.
            var clock = Stopwatch.StartNew();
            // shown takes the dump a command has already returned, so text that only appears
            // briefly, such as a toast, is checked before any waiting.
            var screen = shown ?? app.Screen();
            while (screen.Contains(text) == gone && clock.ElapsedMilliseconds < 15000)
                screen = app.Do("wait 100");
            // Fails unless the text ended up present or, with gone set, absent.
            Assert.NotEqual(gone, screen.Contains(text));
            return screen;
        }

        static string OpenVauxhallBoard(AppSession app)
        {
            app.Do("menu Search");
            app.Do("type action_search vauxhall");
            WaitFor(app, "\"Vauxhall Rail Station\"");
            app.Do("tap recList 0");
            // Waits until rail rows are drawn, which shows the board has loaded.
            return WaitFor(app, "txtLaneRail");
        }

        [Fact]
        public void RailBoardMergesArrivalsAndDepartures()
        {
            using (var app = new AppSession())
            {
                var screen = OpenVauxhallBoard(app);
                Assert.Contains("title: Vauxhall Rail Station", screen);
                Assert.DoesNotContain("action_timetable", screen);
                // The operator filter offers South Western Railway, unticked.
                Assert.Contains("CheckBox [ ] \"South Western Railway", screen);
                // A through service is on both boards: one row with its arrival and departure time.
                var row = screen.Substring(screen.IndexOf("[1 child 0.0]"));
                // Group 2 captures the hh:mm due time. The \2 backreference requires the estimated
                // time to show the same value.
                Assert.Matches("txtLaneRail TextView \"South Western Railway\"\\s+txtDestinationRail TextView \"(Wimbledon|London Waterloo)\"\\s+"
                    + "txtPlatRail TextView \"[23]\"\\s+txtDueRail TextView \"(\\d\\d:\\d\\d)\"\\s+txtEstRail TextView \"\\2\"", row);
                app.Do("refresh swipe_container");
                // Waits for "[refreshing]" to disappear, then checks that the platform 2 row is
                // back.
                Assert.Contains("txtPlatRail TextView \"2\"", WaitFor(app, "[refreshing]", true));
            }
        }

        [Fact]
        public void RailServiceOpensItsCallingPoints()
        {
            using (var app = new AppSession())
            {
                var screen = OpenVauxhallBoard(app);
                var wimbledon = screen.Substring(0, screen.IndexOf("txtDestinationRail TextView \"Wimbledon\""));
                // Takes the text before the Wimbledon destination and finds the last "child 0."
                // marker, which is 8 characters. What follows up to ']' is the row index, so "[4
                // child 0.3]" gives "3". The tap goes to one past that index.
                var row = wimbledon.Substring(wimbledon.LastIndexOf("child 0.") + 8).Split(']')[0];
                app.Do("tap listView " + (int.Parse(row) + 1));
                screen = WaitFor(app, "TextView_Name TextView \"Wimbledon\"");
                Assert.Contains("title: South Western Railway", screen);
                Assert.Contains("TextView_Info TextView \" Towards: Wimbledon\"", screen);
                // Picks the quoted name out of every TextView_Name line and compares the names
                // with the expected calling order.
                Assert.Equal(WaterlooToWimbledon, string.Join("|", screen.Split('\n').Where(l => l.Contains("TextView_Name")).Select(l => l.Split('"')[1])));
                // Waterloo is behind the train (grey), Vauxhall is where it is asked about (black).
                Assert.Matches("BottomTimeLine View bg=#ff888888[^\\[]*\"London Waterloo\"[^\\[]*\\[1\\][^\\[]*BottomTimeLine View bg=#ff000000", screen);

                // The Info menu opens a warning dialog, which "button positive" closes.
                screen = app.Do("menu Info");
                Assert.Contains("title: National Rail Warning", screen);
                Assert.Contains("ROUTE and MAP data are provided by TfL", screen);
                app.Do("button positive");

                app.Do("tab Route");
                screen = WaitFor(app, "firstline TextView \"Clapham Junction Rail Station\"");
                // The Route tab shows the TfL route between the service's end stations.
                Assert.Contains("London Waterloo Rail Station → Wimbledon Rail Station", screen);
                app.Do("tab Map");
                WaitFor(app, "marker 1: Vauxhall Rail Station");
                app.Do("marker 1");
                WaitFor(app, "infoWindowArrivals TextView \"South Western Railway  ");
                app.Do("tab Estimated");

                // Calling point 2 is Clapham Junction. Tapping it opens that station's board,
                // which shows Southern services.
                app.Do("tap BusLine_EstimatedFragment_ListView 2");
                screen = WaitFor(app, "txtLaneRail TextView \"Southern\"");
                Assert.Contains("title: Clapham Junction", screen);
            }
        }

        [Fact]
        public void NearbyRailMarkerShowsItsBoard()
        {
            using (var app = new AppSession())
            {
                app.Do("menu Nearby");
                // Centres the camera on Vauxhall at zoom 17, so its rail station marker is shown.
                app.Do("camera 51.48619 -0.12291 17");
                WaitFor(app, "marker 0: Vauxhall Rail Station");
                app.Do("marker 0");
                var screen = WaitFor(app, "infoWindowArrivals TextView \"South Western Railway  ");
                Assert.Matches("South Western Railway  (Wimbledon|London Waterloo)  ", screen);
                app.Do("infowindow");
                screen = WaitFor(app, "txtLaneRail");
                Assert.Contains("title: Vauxhall Rail Station", screen);
            }
        }

        [Fact]
        public void UnknownStationOrRefusingServerShowsTheErrorToast()
        {
            using (var app = new AppSession())
            {
                // Adds a favourite whose station id the board service does not know. Tapping it
                // must show the error toast.
                FavouritesManager.AddCachedStopPoint(new CachedStopPoint { NaptanId = "910GNOWHERE", CommonName = "Nowhere Rail Station", StopType = "NaptanRailStation", Lines = "" });
                app.Do("menu nav_search");
                app.Do("menu nav_favourites");
                WaitFor(app, "toast: Could not get info for the selected station", shown: app.Do("tap recyclerView 0"));

                var url = Environment.GetEnvironmentVariable("DARWIN_LDB_URL");
                // Nothing listens on port 9 of the loopback address, so the connection is refused
                // and the error toast appears.
                Environment.SetEnvironmentVariable("DARWIN_LDB_URL", "http://127.0.0.1:9/OpenLDBWS/ldb11.asmx");
                try
                {
                    app.Do("back");
                    app.Do("menu Search");
                    app.Do("type action_search vauxhall");
                    WaitFor(app, "\"Vauxhall Rail Station\"");
                    WaitFor(app, "toast: An error happened. Retry again.", shown: app.Do("tap recList 0"));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("DARWIN_LDB_URL", url);
                }
                // With the address restored, a refresh on the same screen loads the board.
                app.Do("refresh swipe_container");
                Assert.Contains("title: Vauxhall Rail Station", WaitFor(app, "txtLaneRail"));
            }
        }

        /// <summary>
        /// The merged board holds each service once; a service's arrival time is there unless it
        /// starts here and its departure time unless it ends here, so a through service's blank
        /// departure fields were filled from the departure board; arrivals come first.
        /// </summary>
        [Theory]
        [InlineData("VXH")]
        [InlineData("WAT")]
        [InlineData("CLJ")]
        [InlineData("WIM")]
        public async Task MergedBoardHoldsEachServiceOnce(string crs)
        {
            // These tests call the configured Darwin service directly, without the UI.
            Assert.NotNull(AppSession.Darwin);
            var board = await DarwinApi.GetDarwinArrivalsDeparturesAsync(crs);
            Assert.Equal(crs, board.Crs);
            var items = board.Predictions;
            Assert.NotEmpty(items);
            // No ServiceID appears twice.
            Assert.Equal(items.Count, items.Select(x => x.ServiceID).Distinct().Count());
            foreach (var p in items)
            {
                // Sta is empty only when the service starts here, and Std only when it ends here.
                // Etd is present exactly when Std is.
                Assert.Equal(p.Origin.Crs != crs, !string.IsNullOrEmpty(p.Sta));
                Assert.Equal(p.Destination.Crs != crs, !string.IsNullOrEmpty(p.Std));
                Assert.Equal(!string.IsNullOrEmpty(p.Std), !string.IsNullOrEmpty(p.Etd));
            }
            // Once a row without Sta appears, every later row lacks it too, so arrivals come
            // first. When all rows have Sta, FindIndex gives -1 and the check passes.
            var firstDepartureOnly = items.FindIndex(x => string.IsNullOrEmpty(x.Sta));
            Assert.True(firstDepartureOnly < 0 || items.Skip(firstDepartureOnly).All(x => string.IsNullOrEmpty(x.Sta)));
            Assert.Contains(items, x => x.Operator == "South Western Railway" && x.OperatorCode == "SW" && !string.IsNullOrEmpty(x.Platform));
        }

        /// <summary>
        /// A service's calling points: the stops before the asked station marked Previous, the
        /// station itself with its arrival time (none where the service starts), then the later
        /// stops, in calling order.
        /// </summary>
        [Theory]
        [InlineData("VXH", "WIM", WaterlooToWimbledon, 1)]
        [InlineData("WAT", "WIM", WaterlooToWimbledon, 0)]
        [InlineData("WIM", "WIM", WaterlooToWimbledon, 3)]
        [InlineData("CLJ", "VIC", "Clapham Junction|London Victoria", 0)]
        public async Task ServiceDetailsListCallingPoints(string crs, string destination, string names, int previous)
        {
            Assert.NotNull(AppSession.Darwin);
            // Takes the first service on the board to the given destination.
            var service = (await DarwinApi.GetDarwinArrivalsDeparturesAsync(crs)).Predictions.First(x => x.Destination.Crs == destination);
            var result = await DarwinApi.GetServiceDetailsAsync(service.ServiceID);
            Assert.True(result.IsSuccess);
            var stops = result.Success;
            Assert.Equal(names, string.Join("|", stops.Select(x => x.Name)));
            // Exactly the first "previous" stops are marked Previous. For "WIM", 3 stops come
            // before Wimbledon, so stops[3] is the asked station.
            Assert.Equal(previous, stops.Count(x => x.Previous));
            Assert.All(stops.Take(previous), x => Assert.True(x.Previous));
            Assert.Equal(crs, stops[previous].Crs);
            // The asked station's time equals the board's Sta. At an origin such as WAT, both are
            // empty.
            Assert.Equal(service.Sta, stops[previous].Time);
            Assert.All(stops.Where((x, i) => i != previous), x => Assert.Matches("^\\d\\d:\\d\\d$", x.Time));
            // Non-null times compared as strings must already be in order, which holds for hh:mm
            // within one day.
            Assert.Equal(stops.Where(x => x.Time != null).Select(x => x.Time), stops.Where(x => x.Time != null).Select(x => x.Time).OrderBy(x => x));
        }

        /// <summary>
        /// A SOAP fault (unknown CRS or service id) or a refused connection: the board is null and
        /// the service details carry the fault's message.
        /// </summary>
        [Fact]
        public async Task RefusedRequestsGiveNoBoardOrAFailedResult()
        {
            Assert.NotNull(AppSession.Darwin);
            // An unknown CRS code gives a null board, not an exception.
            Assert.Null(await DarwinApi.GetDarwinArrivalsDeparturesAsync("ZZZ"));
            var details = await DarwinApi.GetServiceDetailsAsync("NOSUCHSERVICE");
            Assert.False(details.IsSuccess);
            // The fault type is compared by name only.
            Assert.Equal("SoapException", details.Exception.GetType().Name);
            Assert.Contains("Unknown service id", details.ErrorMessage);

            var url = Environment.GetEnvironmentVariable("DARWIN_LDB_URL");
            Environment.SetEnvironmentVariable("DARWIN_LDB_URL", "http://127.0.0.1:9/OpenLDBWS/ldb11.asmx");
            try
            {
                Assert.Null(await DarwinApi.GetDarwinArrivalsDeparturesAsync("VXH"));
                // With the connection refused, the board is null and the details carry a
                // WebException.
                Assert.IsType<System.Net.WebException>((await DarwinApi.GetServiceDetailsAsync("NOSUCHSERVICE")).Exception);
            }
            finally
            {
                Environment.SetEnvironmentVariable("DARWIN_LDB_URL", url);
            }
        }
    }
}
