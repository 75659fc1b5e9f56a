/*
 * Checks the line screens. It opens a bus line from a stop's arrivals and a Tube line from the
 * status list, then steps through each line's Estimated, Route and Map tabs. Until runs a command
 * and waits for the expected text. NearbyTests imports it by a static using. A theory checks the
 * parser that turns route line strings into map points.
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using BusArrivals.Activities.Fragments;
using Xunit;

namespace BusArrivals.Tests
{
    public class LineTests
    {
        /// <summary>
        /// Runs the command, then lets time pass until the screen shows the text (answers of the
        /// servers arrive on other threads).
        /// </summary>
        internal static string Until(AppSession app, string command, string text)
        {
            // It allows up to 100 further "wait 50" steps, then asserts that the text is present,
            // so a timeout fails right here.
            var screen = app.Do(command);
            for (var i = 0; i < 100 && !screen.Contains(text); i++)
                screen = app.Do("wait 50");
            Assert.Contains(text, screen);
            return screen;
        }

        [Fact]
        public void BusLineFromAnArrival()
        {
            using (var app = new AppSession())
            {
                app.Do("menu nav_search");
                Until(app, "type action_search Lambeth Palace", "stopName TextView \"Lambeth Palace\"");
                // Opening the first search result shows the stop's arrivals, with route 77 in
                // them.
                Until(app, "tap recList 0", "prefdepart_txtview_number TextView \"77\"");
                // The vehicle feed sends no letter for V and A: they come from the offline data.
                var screen = Until(app, "tap listView 1", "BusLetter TextView \"A\"");
                Assert.Contains("title: 77", screen);
                // The stops must come in the order K Lambeth Palace, then V Vauxhall Bus Station
                // at row [1], then A at row [2]. Each [^\[]+ keeps a step of the match from
                // running past the next bracketed row marker.
                Assert.Matches("\"K\"\\s+\\S+ TextView \"Lambeth Palace\"[^\\[]+\\[1\\][^\"]+\"V\"\\s+\\S+ TextView \"Vauxhall Bus Station\"[^\\[]+\\[2\\][^\"]+\"A\"", screen);
                // Tapping row 1 opens Vauxhall Bus Station, with its stop letter in the title.
                Until(app, "tap BusLine_EstimatedFragment_ListView 1", "title: Vauxhall Bus Station | V");
                Until(app, "back", "title: 77");

                screen = Until(app, "tab Route", "firstline TextView \"Clapham Junction Station\"");
                Assert.Contains("of 1 (Waterloo Station / Tenison Way → Clapham Junction Station)", screen);
                // Newlines are replaced because '.' in the pattern does not match them, and the
                // route stops span several lines of the dump.
                Assert.Matches("\"Waterloo Station / Tenison Way\".+\"St Thomas' Hospital / County Hall\".+\"Lambeth Palace\".+\"Vauxhall Bus Station\".+\"Wandsworth Road Station\"", screen.Replace("\n", " "));
                // Stars the first stop on the route, Waterloo Station / Tenison Way. The
                // favourites check at the end of this test looks for it.
                Assert.Contains("toast: Station Added to favourites", app.Do("tap recycler 0 avatar_icon"));

                // The route's polyline has 6 points; marker 5 is the terminus, at latitude then
                // longitude.
                screen = Until(app, "tab Map", "polyline 0: 6 points");
                Assert.Contains("marker 5: Clapham Junction Station @51.46461,-0.16921", screen);
                // Marker 3 is Vauxhall Bus Station. Its info window lists arrivals for both 344
                // and 77.
                screen = Until(app, "marker 3", "344  Clapham Junction Station");
                Assert.Contains("info window: Vauxhall Bus Station", screen);
                Assert.Contains("77  Clapham Junction Station", screen);
                Until(app, "infowindow", "title: Vauxhall Bus Station | V");
                Until(app, "back", "title: 77");
                Until(app, "menu nav_favourites", "firstline TextView \"Waterloo Station / Tenison Way\"");
            }
        }

        [Fact]
        public void TubeLineFromLineStatus()
        {
            using (var app = new AppSession())
            {
                Until(app, "menu nav_line_status", "base_view TextView \"Jubilee\"");
                var screen = Until(app, "tap expandableListView 1", "firstline TextView \"Westminster Underground Station\"");
                Assert.Contains("title: Jubilee", screen);
                Assert.Contains("TabLayout <Route> Map", screen);
                // A Tube line has two routes, one for each direction, named in the route count
                // text.
                Assert.Contains("of 2 (Southwark Underground Station → Westminster Underground Station, Westminster Underground Station → Southwark Underground Station)", screen);
                Assert.Matches("\"Southwark Underground Station\".+\"Waterloo Underground Station\".+\"Westminster Underground Station\"", screen.Replace("\n", " "));
                // Choosing the second route lists the same stations in reverse order.
                screen = app.Do("select spinnerRoutes 1");
                Assert.Matches("\"Westminster Underground Station\".+\"Waterloo Underground Station\".+\"Southwark Underground Station\"", screen.Replace("\n", " "));

                screen = Until(app, "tab Map", "polyline 0: 3 points");
                Assert.Contains("marker 2: Westminster Underground Station", screen);
                // A marker can be chosen by its title as well as by its index.
                Until(app, "marker Waterloo Underground Station", "Jubilee  Westminster Underground Station");
                Until(app, "infowindow", "title: Waterloo Underground Station");
                Until(app, "back", "title: Jubilee");
            }
        }

        /// <summary>
        /// Route line strings are "[[[lon,lat],...]]": longitude first, decimal points whatever
        /// the culture, an odd trailing number dropped.
        /// </summary>
        [Theory]
        [InlineData("[[[-0.11262,51.50402],[-0.16921,51.46461]]]", "51.50402,-0.11262 51.46461,-0.16921")]
        [InlineData("[[-0.1,51.5],[-0.2,51.6],[-0.3]]", "51.5,-0.1 51.6,-0.2")]
        [InlineData("[[]]", "")]
        public void LineStringToPoints(string line, string expected)
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes decimals with a comma. Parsing must still read the points as written,
            // which proves it does not depend on the thread culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var points = BusLineMapFragment.LineStringToLatLng(line);
                // Each point is printed as latitude,longitude with a decimal point, the reverse of
                // the input order.
                Assert.Equal(expected, string.Join(" ", points.Select(p => p.Latitude.ToString(CultureInfo.InvariantCulture) + "," + p.Longitude.ToString(CultureInfo.InvariantCulture))));
            }
            finally
            {
                // Puts the culture back even when the assertion fails, so later tests on this
                // thread are not affected.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
