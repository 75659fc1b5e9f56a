/*
 * Checks the line status screen end to end through an AppSession. The session takes text commands
 * and returns a text dump of the screen. The first test works through the Now, Weekend and custom
 * date choices of the status date spinner, a search filter, pull to refresh and opening a line. It
 * uses Until to poll the dump and Row to compare where labels appear in it. The other two tests
 * check the date spinner's selection events on their own and how transport modes map to status
 * groups.
 */
using System;
using System.Collections.Generic;
using Android.Widget;
using BusArrivals.Components;
using BusArrivals.Core.Tfl;
using Xunit;

namespace BusArrivals.Tests
{
    public class LineStatusTests
    {
        static string Until(AppSession app, string text)
        {
            // Polls up to 50 times with "wait 100" until the text shows. It returns the last dump
            // without asserting, so each caller checks the result itself.
            var screen = app.Screen();
            for (var i = 0; i < 50 && !screen.Contains(text); i++)
                screen = app.Do("wait 100");
            return screen;
        }

        /// <summary>
        /// Gives the position of the quoted label in the dump, or -1 when the label is absent.
        /// Comparing two positions tells which row is drawn first.
        /// </summary>
        static int Row(string screen, string line) => screen.IndexOf("\"" + line + "\"", StringComparison.Ordinal);

        [Fact]
        public void NowWeekendDateSearchRefreshAndOpenALine()
        {
            using (var app = new AppSession())
            {
                app.Do("menu nav_line_status");
                var now = Until(app, "BUS  (2 LINES)");
                Assert.Contains("TUBE  (3 LINES)", now);
                Assert.Contains("NATIONAL-RAIL  (2 LINES)", now);
                // The groups must come in the order Tube, then National Rail, then Bus.
                Assert.True(Row(now, "TUBE  (3 LINES)") < Row(now, "NATIONAL-RAIL  (2 LINES)") && Row(now, "NATIONAL-RAIL  (2 LINES)") < Row(now, "BUS  (2 LINES)"));
                Assert.True(Row(now, "Minor Delays") < Row(now, "Bakerloo") && Row(now, "Bakerloo") < Row(now, "Victoria"));

                app.Do("wait 600");
                // Position 1 of the spinner is the Weekend choice.
                app.Do("select spinnerStatusDate 1");
                var weekend = Until(app, "Planned Closure");
                Assert.True(Row(weekend, "Bakerloo") < Row(weekend, "Jubilee"));
                Assert.Contains("Reduced Service", weekend);
                app.Do("refresh swipe_refresh_layout");
                Assert.Contains("Planned Closure", Until(app, "Planned Closure"));

                // Gives the first Tuesday strictly after today. If today is Monday, tomorrow is
                // Tuesday: (2 - 2 + 7) % 7 = 0, so the result is today + 1. If today is Tuesday,
                // tomorrow is Wednesday: (2 - 3 + 7) % 7 = 6, so the result is today + 7.
                var tuesday = DateTime.Now.Date.AddDays(1 + ((int)DayOfWeek.Tuesday - (int)DateTime.Now.AddDays(1).DayOfWeek + 7) % 7);
                app.Do("wait 600");
                // Position 2 is the Date choice; the next two commands pick the date in its dialog
                // and confirm it.
                app.Do("select spinnerStatusDate 2");
                app.Do("date " + tuesday.ToString("yyyy-MM-dd"));
                app.Do("button positive");
                var date = Until(app, "Reduced Service");
                Assert.True(Row(date, "Southern") < Row(date, "South Western Railway"));
                Assert.DoesNotContain("Planned Closure", date);

                // The filter applies at once, so no polling is needed here. Only Victoria is left
                // under the Tube header.
                var search = app.Do("type searchView vic");
                Assert.Contains("TUBE  (1 LINES)", search);
                Assert.DoesNotContain("Jubilee", search);
                // The refresh must keep the "vic" filter, so Victoria is still listed afterwards.
                app.Do("refresh swipe_refresh_layout");
                Assert.Contains("\"Victoria\"", Until(app, "Good Service"));

                // Taps the second row, which is Victoria under the filter, to open that line's
                // screen.
                var line = app.Do("tap expandableListView 1");
                Assert.Contains("title: Victoria", line);
                Assert.Contains("Pimlico Underground Station", Until(app, "Pimlico"));
                Assert.Contains("title: Status", app.Do("back"));
            }
        }

        [Fact]
        public void DateSpinnerReportsAChangeOnceAndAReselectionToo()
        {
            var spinner = new NdSpinner(new Android.App.Application());
            var selected = new List<int>();
            // Records the position carried by each ItemSelected event.
            spinner.ItemSelected += (o, e) => selected.Add(e.Position);
            spinner.Adapter = new ArrayAdapter<string>(spinner.Context, Android.Resource.Layout.SimpleSpinnerDropDownItem, new[] { "Now", "Weekend", "Date" });
            // Selecting position 2 twice must give two events: one for the change and one for the
            // reselection. Setting the adapter gives none.
            spinner.SetSelection(2);
            spinner.SetSelection(2);
            Assert.Equal(new[] { 2, 2 }, selected);
        }

        [Theory]
        [InlineData("tube", LineStatusGroup.Tube)]
        [InlineData("dlr", LineStatusGroup.Tube)]
        [InlineData("overground", LineStatusGroup.Tube)]
        [InlineData("tflrail", LineStatusGroup.Tube)]
        [InlineData("national-rail", LineStatusGroup.NationalRail)]
        [InlineData("bus", LineStatusGroup.Bus)]
        [InlineData("river-bus", LineStatusGroup.Unknown)]
        public void ModesGroupAsTubeRailBusInThatOrder(string mode, LineStatusGroup group)
        {
            // DLR, Overground and TfL Rail all go in the Tube group, and any mode not handled maps
            // to Unknown.
            Assert.Equal(group, new Line { ModeName = mode }.LineStatusGroup);
            // The enum order matches the order of the groups on screen checked in the first test.
            Assert.True(LineStatusGroup.Tube < LineStatusGroup.NationalRail && LineStatusGroup.NationalRail < LineStatusGroup.Bus);
        }
    }
}
