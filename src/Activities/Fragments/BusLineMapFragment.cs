/*
 * Shows one direction of a transit line as a stop list and as map markers with route polylines.
 * OnCreateView reads the line id, name and direction from the arguments, starts the map loading
 * and starts FetchItems. The fetched RouteSequence fills a spinner of route variants, and
 * SetMarkers turns the selected variant into the list and, once the map exists, into markers and
 * lines. The route fetch and OnMapReady can finish in either order, so both end by calling
 * SetMarkers, which returns early for whichever half is not ready yet. Row or info-window taps
 * open BusStopPredictionsFragment, and marker taps load arrivals into the info window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.Content.PM;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using BusArrivals.Adapters;
using BusArrivals.Core.Model;
using BusArrivals.Core.Search;
using BusArrivals.Core.Tfl;
using BusArrivals.Core.Tfl.Api;
using BusArrivals.Infrastructure;
using BusArrivals.ViewModel;
using Java.Interop;
using Newtonsoft.Json;

namespace BusArrivals.Activities.Fragments
{
    public class BusLineMapFragment : Android.Support.V4.App.Fragment, IOnMapReadyCallback
    {

        #region Private Fields			

        /// <summary>
        /// Set while a route request is in flight, so a second FetchItems call returns instead of
        /// starting another request.
        /// </summary>
        bool loading; 
        private string lineId;
        private string lineName;
        private string direction;
        /// <summary>
        /// Null until OnMapReady stores it; SetMarkers skips all map work while it is null.
        /// </summary>
        GoogleMap gglMap;
        private Spinner spinnerRoutes;
        BusStopsAdapter mAdapter;
        private RecyclerView mRecyclerView;
        ImageView imageRefresh; 
        /// <summary>
        /// Null until the first successful fetch; its OrderedLineRoutes share their indices with
        /// the spinner items.
        /// </summary>
        RouteSequence routeSequence; 
        #endregion

        #region Public Methods

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.recycler_and_map, container, false);
            SetupRecyclerList(view);
            spinnerRoutes = view.FindViewById<Spinner>(Resource.Id.spinnerRoutes);
            // Each variant chosen in the spinner rebuilds the list and the map for that variant.
            spinnerRoutes.ItemSelected += (o, e) =>
            {

                SetMarkers();

            };
            lineId = Arguments.GetString("LineId");
            lineName = Arguments.GetString("LineName");
            direction = Arguments.GetString("Direction");

            MapView mapView = view.FindViewById<MapView>(Resource.Id.mapView);
            // MapView needs lifecycle calls forwarded from its host; here it gets OnCreate with
            // the saved state and then OnResume so it draws straight away.
            mapView.OnCreate(savedInstanceState);
            mapView.OnResume();

            mapView.GetMapAsync(this);

            // Started without awaiting, so the view returns at once and the list fills when the
            // route arrives.
            FetchItems();




            return view;

        }
        #endregion

        #region Private Methods

        private void SetupRecyclerList(View view)
        {
            mAdapter = new BusStopsAdapter();
            mRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.recycler);
            mRecyclerView.AddItemDecoration(new DividerItemDecoration(Activity, DividerItemDecoration.Vertical));

            var layoutManager = new LinearLayoutManager(Activity);
            mRecyclerView.SetLayoutManager(layoutManager);
            mRecyclerView.SetAdapter(mAdapter);

            mAdapter.ItemClick += ItemClick;
            mAdapter.ItemImageClick += ItemImageClick;
        }




        private void RefreshRecyclerList(List<MatchedStop> matchedStops)
        {

            mAdapter.SetItems(matchedStops);

            mRecyclerView.RequestLayout();

        }


        /// <summary>
        /// The int is the tapped row's position in the adapter; the stop is saved as a favourite,
        /// flagged, and that one row rebound so it shows the new state.
        /// </summary>
        private void ItemImageClick(object sender, int e)
        {
            var matchedStop = mAdapter.Items[e];
            FavouritesManager.AddMatchedStop(matchedStop);
            matchedStop.IsFavourite = true;
            mAdapter.UpdateItem(matchedStop, e);

            Toast.MakeText(LayoutInflater.Context, "Station Added to favourites", ToastLength.Short).Show();
        }

        private void ItemClick(object sender, int e)
        {
            var matchedStop = mAdapter.Items[e];


            // The parent fragment's manager is used, and the container the parent sits in is
            // replaced, so the arrivals screen takes the parent's whole place and Back restores it
            // from the back stack.
            Android.Support.V4.App.FragmentTransaction transaction = ParentFragment.FragmentManager.BeginTransaction();

            var newFragment = new BusStopPredictionsFragment();
            newFragment.SetArguments(matchedStop.Id, matchedStop.Name, matchedStop.StopLetter, null);

            transaction.Replace(ParentFragment.Id, newFragment);
            transaction.AddToBackStack(null);
            transaction.Commit();
        }

        public async Task FetchItems()
        {
            if (loading)
                return;

            loading = true;


            var result = await TflArrivals.GetBusRoute(lineId, direction);
            // Cleared right after the await, whatever the outcome, so a failed request can be
            // retried.
            loading = false;

            // The fragment may have been removed while waiting, leaving no Activity and no live
            // views to fill.
            if (!IsAdded)
                return;

            if (result.IsSuccess)
            {
                this.routeSequence = result.Success;

                // Spinner positions match OrderedLineRoutes indices, which SetMarkers relies on
                // when it reads SelectedItemPosition.
                var names = routeSequence.OrderedLineRoutes.Select(x => Utilities.FromHtml(x.Name).ToString()).ToArray();
                spinnerRoutes.Adapter = new ArrayAdapter<string>(Activity, Android.Resource.Layout.SimpleSpinnerDropDownItem, names);
                // Called directly so the list and map are built as soon as the data is in.
                SetMarkers();


            }
            else
            {
                Toast.MakeText(Activity, "An error happened", ToastLength.Short).Show();

            }
        }

        public void SetMarkers()
        {
            if (Activity == null)
                return;


            // Before FetchItems gives the spinner an adapter the position is -1, so this also
            // stops the method before routeSequence is read while still null.
            var selectedPos = spinnerRoutes.SelectedItemPosition;
            if (selectedPos < 0)
                return;
            var naptans = routeSequence.OrderedLineRoutes[selectedPos].NaptanIds;
            var stopstoAdd = new List<MatchedStop>();
            // Walks the variant's stop ids in route order. For each id the sequences are searched
            // in order and the first stop with that id is taken, so an id adds at most one stop,
            // and an id found in no sequence is left out. Example: ids A and B, with A in both
            // sequences and B in none, yield only A, taken from the first sequence.
            foreach (var s in naptans)
            {
                foreach (var seq in routeSequence.StopPointSequences)
                {
                    var closest = seq.StopPoint.FirstOrDefault(x => x.Id == s);
                    if (closest != null)
                    {
                        stopstoAdd.Add(closest);
                        break;
                    }
                }
            }

            // Favourite ids are checked per stop so each row's favourite flag matches what is
            // saved.
            stopstoAdd.ForEach(x => x.IsFavourite = FavouritesManager.GetFavIds().Contains(x.Id));
            // The list is refreshed before the map check, so it shows even while the map is not
            // ready.
            RefreshRecyclerList(stopstoAdd);

            if (gglMap == null)
                return;

            // Removes the previous variant's markers and polylines before this variant is drawn.
            gglMap.Clear();

            // A variant none of whose stops matched a sequence has nothing to frame or mark.
            if (stopstoAdd.Count == 0)
                return;

            var latlngBoundsBuilder = new LatLngBounds.Builder();


            foreach (var stopsToAdd in stopstoAdd)
            {
                latlngBoundsBuilder.Include(new LatLng(stopsToAdd.Lat, stopsToAdd.Lon));
            }


            var bounds = latlngBoundsBuilder.Build();

            var padding = 0; // offset from edges of the map in pixels

            // Built here but applied only after the markers and lines are added.
            var cu = CameraUpdateFactory.NewLatLngBounds(bounds, padding);

            foreach (var stopsToAdd in stopstoAdd)
            {
                var markerOptions = new MarkerOptions();
                markerOptions.SetPosition(new LatLng(stopsToAdd.Lat, stopsToAdd.Lon)).SetTitle(stopsToAdd.Name);
                // The stop type picks the icon: bus stops get a bus icon with their stop letter
                // drawn on it, metro and rail stations get fixed images, and any other type keeps
                // the default marker.
                if (stopsToAdd.StopType == "NaptanPublicBusCoachTram")
                    markerOptions.SetIcon(BitmapDescriptorFactory.FromBitmap(Utilities.WriteOnDrawable(Context, Resource.Drawable.bus_icon, stopsToAdd.StopLetter).Bitmap));
                else if (stopsToAdd.StopType == "NaptanMetroStation")
                    markerOptions.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.Roundel_blue));
                else if (stopsToAdd.StopType == "NaptanRailStation")
                    markerOptions.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.train_icon_text));
                var marker = gglMap.AddMarker(markerOptions);
                // The tag carries the stop as JSON; its predictions stay null until the marker is
                // tapped.
                marker.Tag = JsonConvert.SerializeObject(new StopTupple
                {
                    MatchedStop = stopsToAdd
                });
            }
            // Polylines come from every line string of the route sequence, whichever variant is
            // selected.
            DrawLineSequences();
            gglMap.AnimateCamera(cu, 1000, null);

        }

        private void DrawLineSequences()
        {

            // One polyline per line string, all in the same colour and 5 pixels wide.
            for (int j = 0; j < routeSequence.LineStrings.Length; j++)
            {
                var LineStrings = routeSequence.LineStrings[j];
                var positions = LineStringToLatLng(LineStrings);

                var resId = TubeResourceMappings.GetColorRescourceId(lineId);
                // A colour resource mapped to this line id is used when one exists; a 0 from the
                // lookup leaves the line red.
                int colour = Android.Graphics.Color.Red;
                if (resId != 0)
                    colour = ContextCompat.GetColor(Activity, resId);
                var polylineOptions = new PolylineOptions().InvokeColor(colour).InvokeWidth(5);
                for (int z = 0; z < positions.Count; z++)
                {
                    polylineOptions.Add(positions[z]);
                }


                gglMap.AddPolyline(polylineOptions);
            }


        }

        /// <summary>
        /// Turns a coordinate string into points, reading each pair as longitude then latitude.
        /// Example: "[[-0.1,51.5],[-0.2,51.6]]" loses its brackets and splits into four numbers,
        /// giving LatLng(51.5,-0.1) and LatLng(51.6,-0.2). An odd trailing number is dropped by the
        /// halved count.
        /// </summary>
        public static List<LatLng> LineStringToLatLng(string line)
        {
            var pointArray = line.Replace("[", "").Replace("]", "").Split(',');

            var result = new List<LatLng>();

            for (int i = 0; i < pointArray.Length / 2; i++)
            {
                // Invariant culture keeps '.' as the decimal mark whatever the device locale.
                result.Add(new LatLng(
                    double.Parse(pointArray[i * 2 + 1], System.Globalization.CultureInfo.InvariantCulture),
                    double.Parse(pointArray[i * 2], System.Globalization.CultureInfo.InvariantCulture)));
            }
            return result;
        }

        public void OnMapReady(GoogleMap googleMap)
        {

            // The map can arrive after the fragment was removed, and then nothing is set up.
            if (!IsAdded)
                return;

            gglMap = googleMap;
            googleMap.UiSettings.MyLocationButtonEnabled = true;

            googleMap.UiSettings.ZoomControlsEnabled = true;

            googleMap.MarkerClick += GglMap_MarkerClick;
            googleMap.InfoWindowClick += GglMap_InfoWindowClick;
            // Marker info windows are drawn by BusStopInfoWindow instead of the default title
            // window.
            var customInfoWindow = new BusStopInfoWindow(Context, MarkerType.MatchedStop);
            googleMap.SetInfoWindowAdapter(customInfoWindow);
            const int PERMISSION_REQUEST_LOCATION = 123;

            var fineLocationPermission = ContextCompat.CheckSelfPermission(Activity, Manifest.Permission.AccessFineLocation);
            var coarseLocationPermission = ContextCompat.CheckSelfPermission(Activity, Manifest.Permission.AccessCoarseLocation);

            // Permissions are requested only when neither is granted; in that case the location
            // layer and opening camera are skipped, but markers are still drawn.
            if (fineLocationPermission != Permission.Granted && coarseLocationPermission != Permission.Granted)
            {
                //google map will complain if the app has no permissions
                ActivityCompat.RequestPermissions(Activity, new string[] { Manifest.Permission.AccessFineLocation, Manifest.Permission.AccessCoarseLocation }, PERMISSION_REQUEST_LOCATION);
                SetMarkers();
                return;
            }
            else
            {
                googleMap.MyLocationEnabled = true;
            }
            // Opening camera position. The markers drawn next, once the route is fetched, replace it
            // with their bounds animation.
            var location = new LatLng(51.51085565399692, -0.11149439960718155);
            CameraPosition.Builder builder = CameraPosition.InvokeBuilder();
            builder.Target(location); //set the camera to where you want it to land after the animation finished
            builder.Zoom(14);
            CameraPosition build = builder.Build();

            //this is the animation
            CameraUpdate cu = CameraUpdateFactory.NewCameraPosition(build);
            googleMap?.AnimateCamera(cu, 1000, null);
            // Covers a route fetch that finished before the map was ready, when the earlier
            // SetMarkers call could fill only the list.
            SetMarkers();
        }

        /// <summary>
        /// Ids starting with "910" go to the rail arrivals lookup instead of the TfL one.
        /// </summary>
        private bool IsRail(string naptan)
        {
            return naptan.StartsWith("910");
        }

        private async void GglMap_MarkerClick(object sender, GoogleMap.MarkerClickEventArgs e)
        {
            // Leaving the click unhandled lets the map also run its default marker behaviour of
            // moving the camera and opening the info window.
            e.Handled = false;
            var stopTupple = JsonConvert.DeserializeObject<StopTupple>(e.Marker.Tag.ToString());

            var favItem = stopTupple.MatchedStop;

            List<PredictionItemView> predictionItemViews = null;
            // Any failure in either lookup is swallowed, leaving predictions null, and the info
            // window is still shown.
            try
            {
                if (IsRail(favItem.Id))
                {
                    // Rail stops need a CRS code, looked up from the stop id with the app's
                    // assets, before the arrivals call.
                    var crs = await Searcher.GetCrsFromNaptan(favItem.Id, Activity.Assets);
                    var darwinResult = await DarwinApi.GetDarwinArrivalsDeparturesAsync(crs);
                    predictionItemViews = darwinResult.Predictions.Select(x => PredictionItemView.FromDarwin(x)).ToList();
                }
                else
                {
                    var tflResult = await TflArrivals.GetPredictionAtStop(favItem.Id);
                    predictionItemViews = tflResult.Success.Select(x => PredictionItemView.FromTfl(x)).ToList();
                }

            }
            catch { }

            // The fragment may have gone while waiting; without an Activity the marker is left as
            // it was.
            if (Activity == null)
                return;
            // The tag is rewritten with the predictions and the window shown again, so it opens
            // with the arrivals as well as the stop.
            e.Marker.Tag = JsonConvert.SerializeObject(new StopTupple
            {
                MatchedStop = favItem,
                Predictions = predictionItemViews
            });
            e.Marker.ShowInfoWindow();
        }

        private void GglMap_InfoWindowClick(object sender, GoogleMap.InfoWindowClickEventArgs e)
        {
            // The stop is read back from the JSON tag written in SetMarkers or by a marker click.
            var stopTupple = JsonConvert.DeserializeObject<StopTupple>(e.Marker.Tag.ToString());

            var matchedStop = stopTupple.MatchedStop;


            Android.Support.V4.App.FragmentTransaction transaction = ParentFragment.FragmentManager.BeginTransaction();

            var newFragment = new BusStopPredictionsFragment();
            newFragment.SetArguments(matchedStop.Id, matchedStop.Name, matchedStop.StopLetter, null);

            transaction.Replace(ParentFragment.Id, newFragment);
            transaction.AddToBackStack(null);
            transaction.Commit();
        }


        #endregion




    }

    /// <summary>
    /// Pairs a stop with its arrivals so both fit in a marker's tag as one JSON string; Predictions
    /// is null until a marker click loads them, and stays null if that load fails.
    /// </summary>
    public class StopTupple
    {
        public MatchedStop MatchedStop { get; set; }
        public List<PredictionItemView> Predictions { get; set; }
    }
}
