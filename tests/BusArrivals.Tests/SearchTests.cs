/*
 * Checks stop search and the About screen. The UI tests cover offline search with mode filters and
 * favourites, and online search with its error handling, child stops and recent searches that
 * survive a restart. Direct calls to Searcher.Search cover route number filters, SMS codes and
 * ranking. The About test derives the stop count and file size from Assets/all.dat itself. A short
 * trace checks LimitedSizeStack. WaitFor polls for text the server sends later.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Android.Content.Res;
using BusArrivals.Activities.Fragments;
using BusArrivals.Components;
using BusArrivals.Core.Search;
using Xunit;

namespace BusArrivals.Tests
{
    public class SearchTests
    {
        /// <summary>Lets time pass until the screen shows the text (the server answers on its own time).</summary>
        static string WaitFor(AppSession app, string text, string shown = null)
        {
            var screen = shown ?? app.Screen();
            // Makes up to 30 waits of 200 ms, then asserts that the text is present.
            for (var i = 0; i < 30 && !screen.Contains(text); i++)
            {
                screen = app.Do("wait 200");
            }
            Assert.Contains(text, screen);
            return screen;
        }

        [Fact]
        public void OfflineSearchFiltersStarsAndOpensAStop()
        {
            using (var app = new AppSession())
            {
                app.Do("menu nav_search");
                app.Do("type action_search w");
                // A single letter lists no stops.
                Assert.Contains("recList RecyclerView 0 rows", app.Do("wait 500"));
                // "77" acts as a route filter, so only the four matching bus stops are kept and no
                // Underground station is.
                app.Do("type action_search 77 waterloo");
                var screen = app.Do("wait 500");
                Assert.Contains("recList RecyclerView 4 rows", screen);
                Assert.DoesNotContain("Underground", screen);
                app.Do("type action_search waterloo");
                screen = app.Do("wait 500");
                // Each mode checkbox shows its label followed by its count: 6 bus, 2 tube and 2
                // rail stops.
                Assert.Contains("checkBus CheckBox [ ] \"BUS6\"", screen);
                Assert.Contains("checkTube CheckBox [ ] \"TUBE2\"", screen);
                Assert.Contains("checkRail CheckBox [ ] \"RAIL2\"", screen);
                // Ticking the tube filter leaves only its 2 stops.
                screen = app.Do("check checkTube");
                Assert.Contains("recList RecyclerView 2 rows", screen);
                Assert.Contains("\"Westminster Underground Station\"", screen);
                // The starred stop, Waterloo Underground Station, is the only favourite checked at
                // the end of this test.
                Assert.Contains("toast: Station Added to favourites", app.Do("tap recList 0 imgFav"));
                Assert.Contains("title: Waterloo Underground Station", app.Do("tap recList 0"));
                Assert.Contains("title: Search Places", app.Do("back"));
                // A five-digit SMS code finds exactly one stop.
                app.Do("type action_search 47732");
                screen = app.Do("wait 500");
                Assert.Contains("recList RecyclerView 1 rows", screen);
                Assert.Contains("\"Towards: York Road\"", screen);
                screen = app.Do("menu nav_favourites");
                Assert.Contains("recyclerView RecyclerView 1 rows", screen);
                Assert.Contains("\"Waterloo Underground Station\"", screen);
            }
        }

        [Fact]
        public void AboutShowsDatabaseSizeAndStopCount()
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Assets", "all.dat");
            int stops;
            using (var reader = new StreamReader(new GZipStream(File.OpenRead(file), CompressionMode.Decompress)))
            {
                // Each non-empty line of the decompressed file counts as one stop.
                stops = reader.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Length;
            }
            using (var app = new AppSession())
            {
                // The About text shows the compressed file's size in bytes and the stop count,
                // separated by two spaces.
                Assert.Contains($"AboutFragment_TextView TextView \"{new FileInfo(file).Length}  {stops}\"", app.Do("menu nav_about"));
            }
        }

        [Fact]
        public void OnlineSearchListsChildStopsAndKeepsRecentSearches()
        {
            using (var app = new AppSession())
            {
                app.Do("menu nav_search");
                // Switches to the older search fragment, which gives online suggestions.
                Assert.Contains("title: Search Places", app.Do("fragment SearchPlacesFragment_Old content_frame"));
                app.Do("type action_search tenison");
                WaitFor(app, "text1 TextView \"Waterloo Station / Tenison Way\"");
                var url = Environment.GetEnvironmentVariable("TFL_API_URL");
                // Port 9 refuses connections. Both a suggestion tap and a new query must show the
                // error toast and leave no progress bar.
                Environment.SetEnvironmentVariable("TFL_API_URL", "http://127.0.0.1:9");
                try
                {
                    Assert.DoesNotContain("progressBar", WaitFor(app, "toast: An error happened", app.Do("tap lvSuggestions 0")));
                    Assert.DoesNotContain("progressBar", WaitFor(app, "toast: An error happened", app.Do("type action_search tenison way")));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("TFL_API_URL", url);
                }
                // With the address restored, the same search now lists the suggestion's 2 child
                // stops.
                app.Do("type action_search tenison");
                WaitFor(app, "text1 TextView \"Waterloo Station / Tenison Way\"");
                app.Do("tap lvSuggestions 0");
                var screen = WaitFor(app, "recList RecyclerView 2 rows");
                Assert.Contains("\"Towards: Lambeth Palace\"", screen);
                // Stars the second child stop, the one towards York Road that favourites shows
                // after the restart.
                Assert.Contains("imgFav ImageView bg=btn_star_big_on", app.Do("tap recList 1 imgFav"));
                Assert.Contains("title: Waterloo Station / Tenison Way | E", app.Do("tap recList 0"));
                app.Do("back");
                // After a restart, the recent searches list holds the one suggestion opened, and
                // the star is still there.
                app.Restart();
                app.Do("menu nav_search");
                screen = app.Do("fragment SearchPlacesFragment_Old");
                Assert.Contains("lvSuggestions ListView 1 rows", screen);
                Assert.Contains("\"Waterloo Station / Tenison Way\"", screen);
                Assert.Contains("\"Towards: York Road\"", app.Do("menu nav_favourites"));
            }
            var recent = new LimitedSizeStack<SearchItem>(20);
            for (var i = 0; i < 22; i++)
            {
                // Makes 22 pushes of ids i % 21, so push 21 adds "id0" again. The newest comes
                // first, giving id0, id20, id19, and a capacity of 20 keeps Count at 20.
                recent.Push(new SearchItem { NaptanId = "id" + i % 21, Name = "stop" + i % 21 });
            }
            Assert.Equal(20, recent.Count);
            Assert.Equal(new[] { "id0", "id20", "id19" }, recent.Take(3).Select(x => x.NaptanId));
        }

        [Theory]
        [InlineData("77 344", "490000245V 490000245S 490000048N 490000048P")]
        [InlineData("344 Vauxhall", "490000245V 490000245S 490000114H 490000114G")]
        [InlineData("77 waterloo", "490000254E 490000254F 490000247A 490000247B")]
        [InlineData("47731", "490000254E")]
        [InlineData("lambeth 47732", "490000254F")]
        [InlineData("99999", "")]
        public void SearcherTakesRouteNumbersAsFiltersAndSmsCodesFirst(string query, string naptans)
        {
            using (new AppSession())
            {
                // Ids must come in the expected order. An SMS code is matched on its own or next
                // to words, and an unknown code finds nothing.
                Assert.Equal(naptans, string.Join(" ", Searcher.Search(query, AssetManager.Instance).Select(x => x.NaptanId)));
                // 12 of the results for "77" serve route 77.
                Assert.Equal(12, Searcher.Search("77", AssetManager.Instance).Count(x => x.GetLineNames().Contains("77")));
            }
        }

        [Theory]
        [InlineData("waterloo", "910GWATRLMN 940GZZLUWLO 490000254E 490000254F")]
        [InlineData("lambeth palace", "490000128K 490000128J 940GZZLULBN")]
        [InlineData("Elephant", "490000071X 490000071Y")]
        public void SearcherRanksByTrigramsShared(string query, string firstNaptans)
        {
            using (new AppSession())
            {
                var found = Searcher.Search(query, AssetManager.Instance).Select(x => x.NaptanId).ToList();
                // Compares only the top results, as many as the expected list has ids.
                Assert.Equal(firstNaptans, string.Join(" ", found.Take(firstNaptans.Split(' ').Length)));
            }
        }
    }
}
