/*
 * The journey planner is tested end to end through the UI, covering place picking, swapping the
 * ends, details, mode settings, and whether these survive a restart. The planner is also called
 * directly through TflArrivals.GetJourneyPlanner with the modes string from
 * JourneySettingsFragment.GetJourneyModes, to check how the allowed modes shape the journeys. The
 * adapter test binds one holder to several rows in turn, as scrolling does, and checks that the
 * holder keeps nothing from its earlier rows. The last test plans to a point far from any line.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using BusArrivals.Activities.Fragments;
using BusArrivals.Adapters;
using BusArrivals.Core.Tfl;
using BusArrivals.Core.Tfl.Api.JourneyPlanner;
using Newtonsoft.Json;
using Xunit;

namespace BusArrivals.Tests
{
    public class JourneyTests
    {
        /// <summary>
        /// The start and end coordinates shared by the direct planner calls.
        /// </summary>
        const double TateLat = 51.490983, TateLon = -0.127343, EyeLat = 51.503324, EyeLon = -0.119543;

        /// <summary>
        /// Polls up to 50 times at 100 ms until `text` shows. It returns the last screen whether or
        /// not the text was found.
        /// </summary>
        static string Until(AppSession app, string text)
        {
            var screen = app.Screen();
            for (var i = 0; i < 50 && !screen.Contains(text); i++)
                screen = app.Do("wait 100");
            return screen;
        }

        [Fact]
        public void PickPlacesPlanSwapSettingsAndDetails()
        {
            using (var app = new AppSession())
            {
                app.Do("menu nav_journey_planner");
                app.Do("type editTextFrom tate");
                Assert.Contains("Tate Modern", Until(app, "Tate Modern"));
                app.Do("tap recyclerView 0");
                app.Do("type editTextTo london eye");
                Until(app, "\"London Eye\"");
                app.Do("tap recyclerView 0");
                var list = Until(app, "Total Time:");
                Assert.Contains("textViewFrom TextView \"Tate Britain\"", list);
                Assert.Contains("textViewTo TextView \"London Eye\"", list);
                Assert.Contains("\"77\" icon=ic_bus_24", list);
                Assert.Contains("src=jubilee", list);
                Assert.Contains("bg=person_walking", list);

                // Swaps the two ends. The refresh then plans the reversed journey before the first
                // result is opened.
                app.Do("tap imgBtnSwitch");
                Assert.Contains("textViewFrom TextView \"London Eye\"", app.Do("wait 500"));
                app.Do("refresh swipeRefreshLayout");
                app.Do("tap recyclerView 0");
                var details = Until(app, "Journey Details");
                Assert.Contains("\"London Eye - Tate Britain\"", details);
                // The walking leg is drawn as a dotted grey polyline with 2 points.
                Assert.Contains("polyline 0: 2 points, colour #ff444444, pattern dot", details);
                Assert.Contains("leg_description TextView \"Walk to", details);
                var expanded = app.Do("tap JourneyPlanner_DetailsFragment_RecyclerView_Legs 1 leg_duration");
                Assert.Contains("leg_stops TextView \"•", expanded);
                // Takes 40 characters from the same offset of both dumps. After the leg row is
                // tapped, the map camera text has changed.
                var camera = expanded.Substring(expanded.IndexOf("camera"), 40);
                Assert.NotEqual(camera, app.Do("tap JourneyPlanner_DetailsFragment_RecyclerView_Legs 1").Substring(expanded.IndexOf("camera"), 40));
                app.Do("back");

                app.Do("menu action_settings");
                app.Do("check journey_settings_checkbox");
                app.Do("tap recyclerView 3");
                var settings = app.Do("tap recyclerView 6 journey_settings_checkbox");
                // After the three toggles, three mode checkboxes are unchecked.
                Assert.Equal(3, settings.Split('\n').Count(x => x.Contains("CheckBox [ ]")));
                app.Do("back");
                // On returning, the plan is redone with the reduced modes and gives one journey
                // with no 77 bus.
                var walking = Until(app, "1 rows");
                Assert.DoesNotContain("\"77\"", walking);

                app.Restart();
                app.Do("menu nav_journey_planner");
                // After the restart, the last place is offered again, and the mode settings still
                // give a single journey.
                Assert.Contains("Tate Britain", app.Screen());
                app.Do("tap recyclerView 0");
                var again = app.Do("tap recyclerView 1");
                Assert.Contains("textViewTo TextView \"Tate Britain\"", again);
                Assert.Contains("1 rows", Until(app, "Total Time:"));
                // Tapping the destination clears its field.
                Assert.Contains("editTextTo EditText \"\"", app.Do("tap textViewTo"));
            }
        }

        [Theory]
        [InlineData(null, "bus national-rail tube", "London Waterloo Rail Station|St Thomas' Hospital / County Hall|Waterloo Underground Station")]
        [InlineData("bus", "bus", "St Thomas' Hospital / County Hall")]
        [InlineData("cable-car,dlr", "", "")]
        [InlineData("walking", "", "")]
        public void PlansOverAllowedModesToNearestStopsElseWalks(string saved, string rides, string alightAt)
        {
            using (new AppSession())
            {
                var context = Android.App.Application.Context;
                if (saved != null)
                    context.GetSharedPreferences("journey_settings", Android.Content.FileCreationMode.Private).Edit().PutString("Modes", saved).Commit();
                var modes = JourneySettingsFragment.GetJourneyModes(context);
                Assert.Equal(saved ?? "bus,cable-car,dlr,national-rail,overground,tflrail,tube", modes);

                var result = TflArrivals.GetJourneyPlanner(TateLat, TateLon, EyeLat, EyeLon, modes).Result;
                Assert.True(result.IsSuccess);
                var journeys = result.Success.Journeys;
                // Journeys come back sorted by duration, shortest first.
                Assert.Equal(journeys.OrderBy(x => x.Duration).Select(x => x.Duration), journeys.Select(x => x.Duration));
                var ridden = journeys.SelectMany(x => x.Legs).Where(x => x.Mode.Id != "walking").ToList();
                // The distinct ridden modes and alighting stops are sorted and joined, so each
                // case is one string compare.
                Assert.Equal(rides, string.Join(" ", ridden.Select(x => x.Mode.Id).Distinct().OrderBy(x => x)));
                Assert.Equal(alightAt, string.Join("|", ridden.Select(x => x.Path.StopPoints.Last().Name).Distinct().OrderBy(x => x)));
                // Every journey starts on foot. When no mode may be ridden, there is exactly one
                // journey with a single walking leg.
                Assert.All(journeys, j => Assert.Equal("walking", j.Legs[0].Mode.Id));
                if (rides == "")
                    Assert.Single(Assert.Single(journeys).Legs);
            }
        }

        /// <summary>
        /// Builds a minimal leg in JSON with single quotes, which Json.NET accepts. The mode fills
        /// the id, the name and the summary.
        /// </summary>
        static string Leg(string mode) =>
            "{'departureTime':'2026-01-07T12:00:00','mode':{'id':'" + mode + "','name':'" + mode + "'},'instruction':{'summary':'" + mode + "'},'departurePoint':{'commonName':'A'},'path':{'stopPoints':[{'name':'B'}]}}";

        /// <summary>A holder bound again, as a scrolled list rebinds it, keeps only its last row's toggle and state.</summary>
        [Fact]
        public void ReboundRowsToggleOnceAndKeepNothingOfTheirLastRow()
        {
            using (new AppSession())
            {
                var list = new RecyclerView(Android.App.Application.Context);
                var settings = new JourneySettingsAdapter();
                var modes = new List<JourneySettingsItem> { new JourneySettingsItem { Name = "Bus" }, new JourneySettingsItem { Name = "Tube" } };
                settings.SetItems(modes);
                var row = settings.OnCreateViewHolder(list, 0);
                settings.OnBindViewHolder(row, 0);
                settings.OnBindViewHolder(row, 1);
                row.ItemView.FindViewById<LinearLayout>(Resource.Id.journey_settings_item).PerformClick();
                // Only the row bound last, Tube, is toggled. The click handler from the first bind
                // does not fire as well.
                Assert.Equal(new[] { false, true }, modes.Select(x => x.Checked));

                var legs = new JourneyLegsAdapter();
                legs.SetItems(JsonConvert.DeserializeObject<List<Leg>>("[" + Leg("bus") + "," + Leg("tube") + "," + Leg("walking") + "]"));
                var leg = legs.OnCreateViewHolder(list, 0);
                var duration = leg.ItemView.FindViewById<TextView>(Resource.Id.leg_duration);
                var stops = leg.ItemView.FindViewById<TextView>(Resource.Id.leg_stops);
                legs.OnBindViewHolder(leg, 0);
                legs.OnBindViewHolder(leg, 1);
                duration.PerformClick();
                // After the rebind to leg 1, a click shows its stops.
                Assert.Equal(ViewStates.Visible, stops.Visibility);
                legs.OnBindViewHolder(leg, 2);
                duration.PerformClick();
                // For the walking leg, a click leaves the stops hidden, so the shown state of leg
                // 1 is not carried over.
                Assert.Equal(ViewStates.Gone, stops.Visibility);

                var journeys = new JourneysAdapter();
                list.SetAdapter(journeys);
                var lines = string.Join(",", new[] { "bakerloo", "central", "district", "jubilee", "northern", "victoria" }.Select(x => "{'lineIdentifier':{'id':'" + x + "'}}"));
                // A single tube leg with six route options still binds as one journey row.
                journeys.SetItems(JsonConvert.DeserializeObject<List<Journey>>("[{'legs':[{'mode':{'id':'tube'},'routeOptions':[" + lines + "]}]}]"));
                Assert.Equal(1, list.ChildCount);
            }
        }

        [Fact]
        public void NoLineNearTheDestinationGivesOneWalk()
        {
            // Touching the static Tfl member runs AppSession's static setup without opening a
            // session.
            AppSession.Tfl.ToString();
            // Plans a bus and tube journey to a point far to the north-west. The only result is a
            // single walk.
            var journeys = TflArrivals.GetJourneyPlanner(TateLat, TateLon, 51.556, -0.2796, "bus,tube").Result.Success.Journeys;
            Assert.Equal("walking", Assert.Single(Assert.Single(journeys).Legs).Mode.Id);
        }
    }
}
