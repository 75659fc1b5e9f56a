/*
 * Shows one planned journey. NewInstance stores the Journey as JSON in the arguments, and
 * OnCreateView rebuilds it, lists its legs, fills the address, duration and time texts and
 * requests the map. Once the map is ready, each leg's path is drawn as a coloured polyline and the
 * camera fits every point. Tapping a leg zooms to that leg. Paths arrive as bracketed coordinate
 * strings that LineStringToLatLng turns into points, and leg clicks are ignored while the map
 * field is still null.
 */
namespace BusArrivals.Activities.Fragments
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Android.OS;
    using Android.Runtime;
    using Android.Support.V4.App;
    using Android.Support.V7.App;
    using Android.Support.V7.Widget;
    using Android.Support.Design.Widget;
    using Android.Views;
    using Android.Widget;
    using Android.Content;
    using Android.Gms.Maps;
    using Android.Gms.Maps.Model;
    using BusArrivals.Core.Tfl.Api.JourneyPlanner;
    using Newtonsoft.Json;
    using BusArrivals.Adapters;

    public class JourneyPlannerDetailsFragment : Android.Support.V4.App.Fragment, IOnMapReadyCallback
    {
        private JourneyLegsAdapter journeyLegsAdapter;
        private RecyclerView recyclerView;

        private Journey _journey;
        /// <summary>
        /// Null until OnMapReady; DrawMap and ZoomMapToLeg both dereference it.
        /// </summary>
        private GoogleMap _googleMap;

        /// <summary>
        /// The Journey is serialised under "JourneyStr" and deserialised in OnCreateView, so it
        /// must round-trip through JsonConvert.
        /// </summary>
        public static JourneyPlannerDetailsFragment NewInstance(Journey journey, string addressFrom, string addressTo)
        {
            var jsonStr = JsonConvert.SerializeObject(journey);

            var args = new Bundle();
            args.PutString("JourneyStr", jsonStr);
            args.PutString("journey_from", addressFrom);
            args.PutString("journey_to", addressTo);

            var fragment = new JourneyPlannerDetailsFragment();
            fragment.Arguments = args;
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            // Clearing after the base call removes any items already in the menu, so this screen
            // shows no toolbar actions.
            menu.Clear();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            ((BaseActivity)this.Activity).SetSupportActionBarTitle("Journey Details", "");
            var view = inflater.Inflate(Resource.Layout.JourneyPlanner_DetailsFragment, container, false);

            var mapView = view.FindViewById<MapView>(Resource.Id.JourneyPlanner_DetailsFragment_MapView);
            // The MapView's lifecycle calls are forwarded here before GetMapAsync, which later
            // calls OnMapReady with the map.
            mapView.OnCreate(savedInstanceState);
            mapView.OnResume();
            mapView.GetMapAsync(this);

            // The adapter must exist before SetItems is called below, so the list is set up first.
            this.SetupRecyclerList(view);

            var journeyJson = this.Arguments.GetString("JourneyStr");
            this._journey = JsonConvert.DeserializeObject<Journey>(journeyJson);
            this.journeyLegsAdapter.SetItems(this._journey.Legs);

            var journeyFrom = this.Arguments.GetString("journey_from");
            var journeyTo = this.Arguments.GetString("journey_to");
            var textViewAddresses = view.FindViewById<TextView>(Resource.Id.JourneyPlanner_DetailsFragment_TextView_Addresses);
            textViewAddresses.Text = journeyFrom + " - " + journeyTo;
            
            var textViewDuration = view.FindViewById<TextView>(Resource.Id.JourneyPlanner_DetailsFragment_TextView_Duration);
            textViewDuration.Text = this._journey.Duration.ToString();

            var textViewRouteTimes = view.FindViewById<TextView>(Resource.Id.JourneyPlanner_DetailsFragment_TextView_RouteTimes);
            // Start and arrival times are shown on a 24-hour clock, for example "08:15 - 09:02".
            textViewRouteTimes.Text = this._journey.StartDateTime.ToString("HH:mm") + " - " + this._journey.ArrivalDateTime.ToString("HH:mm");

            return view;
        }

        private void DrawMap()
        {
            // Collects every point of every leg so the final camera fits the whole journey.
            var bounds = new List<LatLng>();

            foreach (var item in _journey.Legs)
            {   
                var points = LineStringToLatLng(item.Path.LineString);
                bounds.AddRange(points);

                // The line id of the first route option picks the colour; if any link in the chain
                // is missing, the id is empty.
                var line = item.RouteOptions?.FirstOrDefault()?.LineIdentifier?.Id ?? string.Empty;
                string transportMode = item.Mode.Id;

                // A resource id of 0 means no mapped colour, so the leg stays dark gray. Bus legs
                // are then set to red whatever the mapping returned.
                int resourceColorId = Core.Model.TubeResourceMappings.GetColorRescourceId(line);
                Android.Graphics.Color color = Android.Graphics.Color.DarkGray;
                if (resourceColorId != 0)
                {
                    color = new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(this.Activity, resourceColorId));
                }

                if (transportMode == "bus")
                {
                    color = Android.Graphics.Color.Red;
                }

                var lineOption = new PolylineOptions()
                .InvokeColor(color)
                .InvokeWidth(10);

                for (int i = 0; i < points.Count; i++)
                {
                    lineOption.Add(points[i]);
                }

                var polyline = _googleMap.AddPolyline(lineOption);
                polyline.JointType = JointType.Round;
                polyline.EndCap = new ButtCap();

                // Walking legs are drawn as dots with 5-pixel gaps instead of a solid line.
                if(item.Mode.Id == "walking")
                {
                    polyline.Pattern = new PatternItem[]
                    {
                        new Dot(),
                        new Gap(5)
                    };
                }
            }

            LatLngBounds.Builder builder = new LatLngBounds.Builder();
            foreach (var point in bounds)
            {
                builder.Include(point);
            }
            LatLngBounds bounds2 = builder.Build();
            // With no padding, the whole journey fills the map edge to edge; the camera animates
            // over 1000 ms.
            int padding = 0;
            CameraUpdate cameraUpdate = CameraUpdateFactory.NewLatLngBounds(bounds2, padding);
            _googleMap.AnimateCamera(cameraUpdate, 1000, null);
        }

        private void ZoomMapToLeg(int legIndex)
        {
            // legIndex is the index passed by the adapter's click, so it matches the order of Legs
            // set on the adapter.
            var points = LineStringToLatLng(this._journey.Legs[legIndex].Path.LineString);

            LatLngBounds.Builder builder = new LatLngBounds.Builder();
            foreach (var point in points)
            {
                builder.Include(point);
            }
            LatLngBounds bounds2 = builder.Build();
            int padding = 40; // offset from edges of the map in pixels
            CameraUpdate cameraUpdate = CameraUpdateFactory.NewLatLngBounds(bounds2, padding);
            this._googleMap.AnimateCamera(cameraUpdate, 1000, null);
        }

        /// <summary>
        /// Removes all square brackets, splits on commas and pairs consecutive numbers as latitude
        /// and longitude. For example, "[[51.5,-0.12],[51.6,-0.13]]" yields four values and two
        /// points, and an odd trailing value is dropped by the integer division.
        /// </summary>
        public static List<LatLng> LineStringToLatLng(string line)
        {
            var pos = line
            .Replace("[", "")
            .Replace("]", "")
            .Split(',');

            var points = new List<LatLng>();
            for(int i = 0; i < pos.Length / 2; i ++)
            {
                // InvariantCulture makes the decimal point parse the same on any device locale.
                points.Add(new LatLng(double.Parse(pos[i * 2], System.Globalization.CultureInfo.InvariantCulture), double.Parse(pos[i * 2 + 1], System.Globalization.CultureInfo.InvariantCulture)));
            }

            return points;
        }

        public void OnMapReady(GoogleMap googleMap)
        {
            this._googleMap = googleMap;
            this.DrawMap();
        }

        private void SetupRecyclerList(Android.Views.View view)
        {
            this.journeyLegsAdapter = new JourneyLegsAdapter();

            this.recyclerView = view.FindViewById<RecyclerView>(Resource.Id.JourneyPlanner_DetailsFragment_RecyclerView_Legs);
            this.recyclerView.SetLayoutManager(new LinearLayoutManager(this.Activity));
            this.recyclerView.AddItemDecoration(new DividerItemDecoration(this.Activity, DividerItemDecoration.Vertical));
            this.recyclerView.SetAdapter(this.journeyLegsAdapter);
            this.recyclerView.NestedScrollingEnabled = false;

            this.journeyLegsAdapter.ItemClick += (o, e) =>
            {
                // e is the leg index; the click does nothing until the map is ready.
                if (this._googleMap != null)
                    this.ZoomMapToLeg(e);
            };
        }
    }
}
