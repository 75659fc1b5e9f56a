/*
 * Checks the Nearby screen and the offline query for stops inside a map area. In the UI test,
 * camera, sheet and location commands move the map, the list of visible stops and markers follows,
 * and starred stops appear in favourites. It polls with LineTests.Until through a static import.
 * The theory calls Searcher.GetNearStopsOffline directly with area corners.
 */
using System.Linq;
using System.Text.RegularExpressions;
using BusArrivals.Core.Search;
using Xunit;
using static BusArrivals.Tests.LineTests;

namespace BusArrivals.Tests
{
    public class NearbyTests
    {
        [Fact]
        public void NearbyListsTheVisibleStops()
        {
            using (var app = new AppSession())
            {
                var screen = Until(app, "menu nav_nearby", "my location");
                // At zoom 14.9 the list is empty. At zoom 16 on the same centre it fills with 8
                // stops.
                Assert.Contains("recyclerView RecyclerView 0 rows", app.Do("camera 51.5005 -0.1185 14.9"));
                screen = Until(app, "camera 51.5005 -0.1185 16", "recyclerView RecyclerView 8 rows");
                Assert.Contains("marker 7: St Thomas' Hospital / County Hall", screen);
                // Moving the centre slightly leaves 7 stops, with no marker numbered 8.
                screen = Until(app, "camera 51.5010 -0.1180 16", "recyclerView RecyclerView 7 rows");
                Assert.DoesNotContain("marker 8:", screen);
                // Waterloo Underground Station must be listed only once.
                Assert.Single(Regex.Matches(screen, "stopName TextView \"Waterloo Underground Station\""));
                // The stop starred in row 4 shows up in favourites at the end of the test by its
                // "Towards: York Road" line.
                Assert.Contains("toast: Station Added to favourites", app.Do("tap recyclerView 4 imgFav"));
                Until(app, "tap recyclerView 3", "title: Waterloo Station / Tenison Way | E");
                Until(app, "back", "map_view MapView");

                Until(app, "marker Lambeth North Underground Station", "Bakerloo  Embankment Underground Station");
                Until(app, "infowindow", "title: Lambeth North Underground Station");
                Until(app, "back", "map_view MapView");

                // The sheet's default peek is 9/16 of 1920 px: the map follows a sheet top below
                // 1080 by half the distance to the bottom, and stays put above it.
                Assert.Contains("map_container FrameLayout translationY=-360", app.Do("sheet bottom_sheet 1200"));
                // A sheet top of 1200 gives -(1920 - 1200) / 2 = -360. A top of 600, above 1080,
                // leaves that offset as it was.
                Assert.Contains("map_container FrameLayout translationY=-360", app.Do("sheet bottom_sheet 600"));

                // After a location change, reopening Nearby centres the camera on that location at
                // zoom 16.
                app.Do("location 51.4860 -0.1235");
                screen = Until(app, "menu nav_nearby", "stopName TextView \"Vauxhall Bus Station\"");
                Assert.Contains("camera 51.486,-0.1235 zoom 16", screen);
                Until(app, "menu nav_favourites", "thirdline TextView \"Towards: York Road\"");
            }
        }

        /// <summary>
        /// The visible-area query takes the corners in either order and keeps stops on an edge.
        /// </summary>
        [Theory]
        [InlineData(51.5054, -0.11172, 51.4956, -0.12528, "490000019M 490000019N 490000254E 490000254F 910GWATRLMN 940GZZLULBN 940GZZLUWLO 940GZZLUWSM")]
        [InlineData(51.4956, -0.12528, 51.5054, -0.11172, "490000019M 490000019N 490000254E 490000254F 910GWATRLMN 940GZZLULBN 940GZZLUWLO 940GZZLUWSM")]
        [InlineData(51.49541, -0.11983, 51.49541, -0.11983, "490000128K")]
        [InlineData(51.6, -0.3, 51.55, -0.2, "")]
        public void StopsInArea(double neLat, double neLon, double swLat, double swLon, string expected)
        {
            // The session is held open around the query, but the query uses only
            // AssetManager.Instance.
            using (new AppSession())
            {
                // Blocks on the query's task with .Result.
                var stops = Searcher.GetNearStopsOffline(Android.Content.Res.AssetManager.Instance, neLat, neLon, swLat, swLon).Result;
                // Sorting the ids in ordinal order makes the check independent of the order the
                // query returns them in.
                Assert.Equal(expected, string.Join(" ", stops.Select(x => x.NaptanId).OrderBy(x => x, System.StringComparer.Ordinal)));
            }
        }
    }
}
