/*
 * Each test drives the app through an AppSession that takes text commands, such as "menu", "type",
 * "tap" and "wait", and returns a text dump of the screen, which the tests search with substrings
 * and regular expressions. OpenStop searches for a stop and opens one result, and Settled waits
 * until the arrivals fetch ends. DueMinutes turns the dumped arrival rows into numbers so their
 * count and order can be checked. The remaining tests call PrefManager, PredictionItemView,
 * Utilities and the StopPoint model directly, and the clock test swaps AppSession.Tfl.UtcNow and
 * puts it back afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using BusArrivals.Core.Tfl.Api;
using BusArrivals.Infrastructure;
using BusArrivals.ViewModel;
using Newtonsoft.Json;
using Xunit;

namespace BusArrivals.Tests
{
    public class ArrivalsTests
    {
        /// <summary>
        /// Runs the search flow from the navigation menu. The 500 ms wait gives the result list
        /// time to fill before row `row` is tapped, and the returned screen comes from Settled, so
        /// callers see arrivals rather than the loading state.
        /// </summary>
        static string OpenStop(AppSession app, string query, int row)
        {
            app.Do("menu nav_search");
            app.Do("type action_search " + query);
            app.Do("wait 500");
            app.Do("tap recList " + row);
            return Settled(app);
        }

        /// <summary>Waits until the arrivals have been fetched (the first fetch of a run is slow).</summary>
        static string Settled(AppSession app)
        {
            // Polls up to 30 more times at 100 ms while the "[refreshing]" marker shows, so it
            // waits about 3.2 s at most. If the marker is still there after the last try, the
            // screen is returned as it is and the caller's assertions decide.
            var screen = app.Do("wait 200");
            for (var i = 0; i < 30 && screen.Contains("[refreshing]"); i++)
                screen = app.Do("wait 100");
            return screen;
        }

        /// <summary>
        /// Reads every arrival time row in screen order and maps "due" to 0 and "N min" to N. For
        /// example, rows "due", "3 min" and "12 min" give [0, 3, 12].
        /// </summary>
        static int[] DueMinutes(string screen) =>
            Regex.Matches(screen, "txtTime TextView \"(due|\\d+) ?(min)?\"").Cast<Match>().Select(m => m.Groups[1].Value == "due" ? 0 : int.Parse(m.Groups[1].Value)).ToArray();

        [Fact]
        public void StopArrivals_BusAndTube()
        {
            using (var app = new AppSession())
            {
                // Lambeth Palace stop K: line 77 towards Clapham Junction, the stop's disruption.
                var screen = OpenStop(app, "Lambeth Palace", 0);
                Assert.Contains("title: Lambeth Palace | K", screen);
                Assert.Contains("closed for utility works", screen);
                Assert.Matches("CheckBox \\[ \\] \"77[3-4]\"", screen);
                var due = DueMinutes(screen);
                Assert.InRange(due.Length, 3, 4);
                // Comparing against a sorted copy shows the rows are listed soonest first.
                Assert.Equal(due.OrderBy(x => x), due);
                Assert.Matches("txtLocation TextView \"Estimated \\d\\d:\\d\\d\"", screen);
                // The toast may appear on the menu's screen or only after the wait, so both dumps
                // are joined before searching.
                Assert.Contains("toast: Station Lambeth Palace Added", app.Do("menu action_fav") + app.Do("wait 300"));
                Assert.Contains("icon=star_big_on", app.Screen());
                Assert.Contains("toast: Station Lambeth Palace Removed", app.Do("menu action_fav"));
                Assert.Contains("icon=star_big_off", app.Screen());
                Assert.Contains("Timetable", app.Do("refresh swipe_container"));
                Assert.Contains("txtTime TextView", app.Screen());
                // Picks refresh option 2 and confirms it. The restarted session later shows "(*)
                // 2: 30 seconds" in this dialog, which shows the choice outlives a restart.
                app.Do("menu action_settings");
                app.Do("choose 2");
                app.Do("button positive");
                Assert.Contains("textLineName TextView \"77\"", app.Do("menu action_timetable"));
                app.Do("button positive");
                // A row opens the line screen of that vehicle.
                screen = app.Do("tap listView 1");
                Assert.Contains("Clapham Junction", app.Do("wait 300"));
                // The stop screen's ExpandableListView is gone, so the tap left the stop screen
                // rather than expanding a group.
                Assert.DoesNotContain("listView ExpandableListView", app.Screen());

                app.Restart();
                screen = OpenStop(app, "Waterloo Underground", 0);
                Assert.Contains("(*) 2: 30 seconds", app.Do("menu action_settings"));
                app.Do("button negative");
                foreach (var platform in new[] { "Northbound - Platform 1", "Southbound - Platform 2", "Westbound - Platform 3", "Eastbound - Platform 4" })
                    Assert.Contains("list_header TextView \"" + platform + "\"", screen);
                // Finds the Jubilee line checkbox by its label, a line name followed by digits.
                // The first check narrows the arrivals to Jubilee only, and checking it again
                // brings Bakerloo back.
                var jubilee = Regex.Match(screen, "\"(Jubilee\\d+)\"").Groups[1].Value;
                screen = app.Do("check " + jubilee);
                Assert.Contains("serviceinfo TextView \"Jubilee\"", screen);
                Assert.DoesNotContain("serviceinfo TextView \"Bakerloo\"", screen);
                Assert.Contains("Bakerloo", app.Do("check " + jubilee));
            }
        }

        [Fact]
        public void StopArrivals_LineWithNoArrivalOffersItsRoute()
        {
            // Thursday 00:30 in London: the last 344 has passed Vauxhall, the 77 still runs.
            AppSession.Tfl.UtcNow = () => AppSession.ServiceNoonUtc.AddHours(12.5);
            // The clock is restored in finally, so a failed assertion cannot leave later tests
            // running at the shifted time.
            try
            {
                using (var app = new AppSession())
                {
                    var screen = OpenStop(app, "Vauxhall Bus Station", 0);
                    Assert.Contains("title: Vauxhall Bus Station | V", screen);
                    Assert.Contains("CheckBox [ ] \"344\"", screen);
                    Assert.DoesNotContain("serviceinfo TextView \"344\"", screen);
                    // Tapping a line that has no arrivals opens a dialog titled with the line, and
                    // its View Route button opens the route screen, which has no line checkboxes.
                    screen = app.Do("tap 344");
                    Assert.Contains("title: No Arrivals '344'", screen);
                    Assert.Contains("CheckBox [ ] \"344\"", screen);
                    app.Do("button View Route");
                    Assert.Contains("344", app.Do("wait 300"));
                    Assert.DoesNotContain("linearLayoutCheckboxes", app.Screen());
                }
            }
            finally
            {
                AppSession.Tfl.UtcNow = AppSession.ServiceClock;
            }
        }

        [Fact]
        public void Timetable_TimesMinutesToStopsAndArrivals()
        {
            using (var app = new AppSession())
            {
                OpenStop(app, "Lambeth Palace", 0);
                app.Do("menu action_timetable");
                app.Do("tap recyclerView 0");
                var screen = app.Do("wait 300");
                Assert.Contains("textSubtitle TextView \"77\"", screen);
                Assert.Contains("textListitemgroup TextView \"Monday - Friday\"", screen);
                Assert.Contains("textListitemgroup TextView \"Sunday\"", screen);
                // Row [1] is the first time under the weekday header, 05:06.
                Assert.Matches("\\[1\\]\\s+- LinearLayout\\s+textListitem TextView \"05:06\"", screen);
                // Tapping a departure lists the later stops with their minutes from this stop: 5
                // min and 20 min.
                screen = app.Do("tap recyclerView 1");
                Assert.Matches("textStopName TextView \"Vauxhall Bus Station\"\\s+textMinutes TextView \"5 min\"", screen);
                Assert.Matches("textStopName TextView \"Clapham Junction Station\"\\s+textMinutes TextView \"20 min\"", screen);
                // The third row's timetable starts 20 minutes later than the first: 05:06 + 20 min
                // = 05:26.
                app.Do("tap recyclerView 2");
                screen = app.Do("wait 300");
                Assert.Contains("textTitle TextView \"Clapham Junction Station\"", screen);
                Assert.Matches("\\[1\\]\\s+- LinearLayout\\s+textListitem TextView \"05:26\"", screen);
                app.Do("menu action_details");
                screen = Settled(app);
                Assert.Contains("title: Clapham Junction Station", screen);
                Assert.Contains("txtTime TextView", screen);

                // Tube: the dialog's direction picker chooses the timetable's direction.
                app.Do("menu nav_search");
                OpenStop(app, "Waterloo Underground", 0);
                screen = app.Do("menu action_timetable");
                Assert.Contains("spinnerDirection Spinner selected=0 \"Inbound\"", screen);
                app.Do("select spinnerDirection 1");
                // The row index comes from the dialog dump taken before the spinner change.
                // IndexOf returns -1 if Bakerloo is not listed.
                var row = Regex.Matches(screen, "textLineName TextView \"(\\w+)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToList().IndexOf("Bakerloo");
                app.Do("tap recyclerView " + row);
                app.Do("wait 300");
                screen = app.Do("tap recyclerView 1");
                // With direction 1 selected, Embankment is 2 minutes away and Lambeth North is not
                // listed, so only stops in the chosen direction appear.
                Assert.Matches("textStopName TextView \"Embankment Underground Station\"\\s+textMinutes TextView \"2 min\"", screen);
                Assert.DoesNotContain("Lambeth North", screen);
            }
        }

        [Fact]
        public void PrefManager_RefreshIntervalByChoice()
        {
            using (var app = new AppSession())
            {
                // With no choice stored, the interval is 0.
                Assert.Equal(0, new PrefManager(Application.Context).GetBusRefreshtMilisecondsInterval());
                // Indexes 0 to 4 map to 0, 15 s, 30 s, 60 s and 120 s. Index 5, and -1 (set when i
                // is 6), both give 0. A new PrefManager is made for each read, so the choice must
                // come from storage and not from the instance.
                var expected = new[] { 0, 15000, 30000, 60000, 120000, 0, 0 };
                for (var i = 0; i < expected.Length; i++)
                {
                    new PrefManager(Application.Context).BusRefreshRateIndex = i == 6 ? -1 : i;
                    Assert.Equal(expected[i], new PrefManager(Application.Context).GetBusRefreshtMilisecondsInterval());
                }
            }
        }

        [Fact]
        public void PredictionItemView_DueEstimatedAndJsonRoundTrip()
        {
            var soon = DateTime.UtcNow.AddSeconds(30);
            // 7 min 30 s ahead, which matches TimeToStation "450" seconds. Either source gives 7.5
            // minutes, which is shown as "7 min".
            var later = DateTime.UtcNow.AddSeconds(7 * 60 + 30);
            var item = PredictionItemView.FromTfl(new Prediction { LineName = "77", ModeName = "bus", TimeToStation = "450", ExpectedArrival = later.ToString("o") });
            Assert.Equal("7 min", item.GetDue());
            Assert.Equal(later.ToLocalTime().ToString("HH:mm"), item.GetEstimated());
            Assert.Equal(TransportMode.Bus, item.TransportMode);
            // A JSON round trip must keep enough state to show the same due text and estimated
            // time.
            var back = JsonConvert.DeserializeObject<PredictionItemView>(JsonConvert.SerializeObject(item));
            Assert.Equal("7 min", back.GetDue());
            Assert.Equal(item.GetEstimated(), back.GetEstimated());
            // Each field alone is enough. An arrival 30 s away, or TimeToStation 20, shows as
            // "due".
            Assert.Equal("due", PredictionItemView.FromTfl(new Prediction { ExpectedArrival = soon.ToString("o") }).GetDue());
            Assert.Equal("due", PredictionItemView.FromTfl(new Prediction { TimeToStation = "20" }).GetDue());
        }

        [Theory]
        [InlineData("77", "77")]
        [InlineData("N5", "n5")]
        [InlineData("Hammersmith & City", "hammersmith-city")]
        [InlineData("Waterloo & City", "waterloo-city")]
        [InlineData("London Overground", "london-overground")]
        public void Utilities_LineIdFromName(string name, string id)
        {
            // The id is the name in lower case, with " & " and spaces turned into single hyphens.
            // For example, "Hammersmith & City" becomes "hammersmith-city".
            Assert.Equal(id, Utilities.LineNameToLineId(name));
        }

        [Fact]
        public void TflModels_LineNamesAndTowards()
        {
            var groups = new List<LineModeGroup>
            {
                new LineModeGroup { ModeName = "bus", LineIdentifier = new List<string> { "77", "344" } },
                new LineModeGroup { ModeName = "tube", LineIdentifier = new List<string> { "jubilee" } }
            };
            var lines = new List<Identifier> { new Identifier { Id = "jubilee", Name = "Jubilee" }, new Identifier { Id = "344", Name = "344" }, new Identifier { Id = "77", Name = "77" } };
            var bus = new StopPoint { StopType = StopTypes.NaptanPublicBusCoachTram, LineModeGroups = groups, Lines = lines };
            // Bus stops take the bus group's ids and map them to names through Lines. The result
            // comes out as 344 then 77, not in the group's 77, 344 order.
            Assert.Equal(new[] { "344", "77" }, bus.GetLineNames());
            Assert.Equal(new[] { "Jubilee" }, new StopPoint { StopType = StopTypes.NaptanMetroStation, LineModeGroups = groups, Lines = lines }.GetLineNames());
            // Rail stations, unknown stop types and stops without LineModeGroups all give no
            // names.
            Assert.Empty(new StopPoint { StopType = StopTypes.NaptanRailStation, LineModeGroups = groups, Lines = lines }.GetLineNames());
            Assert.Empty(new StopPoint { StopType = "Other", LineModeGroups = groups, Lines = lines }.GetLineNames());
            Assert.Empty(new StopPoint { StopType = StopTypes.NaptanPublicBusCoachTram, Lines = lines }.GetLineNames());

            // Without AdditionalProperties there is no direction.
            Assert.Null(bus.GetTowardsDirection());
            bus.AdditionalProperties = new List<AdditionalProperties>
            {
                new AdditionalProperties { Category = "Direction", Key = "CompassPoint", Value = "S" },
                new AdditionalProperties { Category = "direction", Key = "Towards", Value = "Nowhere" },
                new AdditionalProperties { Category = "Direction", Key = "Towards", Value = "Vauxhall" }
            };
            // Only the entry whose Category matches "Direction" exactly and whose Key is "Towards"
            // is used, so the lower-case "direction" entry is skipped.
            Assert.Equal("Vauxhall", bus.GetTowardsDirection());
        }
    }
}
