/*
 * Shows a map and a list of the stops inside its visible area. Once GetMapAsync delivers the map,
 * OnMapReady wires the map events and moves the camera to the best last known location or a fixed
 * default. Each camera stop at zoom 15 or more runs FetchItems, which reads stops for the visible
 * bounds from the app assets, flags favourites, refills the list and adds any new markers. Each
 * marker's Tag carries its stop as JSON. Tapping a marker fetches live arrivals into that Tag, and
 * tapping a row or an info window opens the predictions fragment for that stop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Runtime;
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
using Newtonsoft.Json;


namespace BusArrivals.Activities.Fragments
{
    public class NearbyPlacesFragment : Android.Support.V4.App.Fragment, IOnMapReadyCallback
    {
        private RadarStopPointAdapter mAdapter;
        private RecyclerView mRecyclerView;

        public class MarkerStop
        {
            public StopPoint StopPoint { get; set; }
            public List<Prediction> Predictions { get; set; }
        }

        /// <summary>
        /// Shape serialized as JSON into each Marker.Tag. SetMarkers fills only StopPoint, and
        /// GglMap_MarkerClick rewrites it with Predictions, which stay null if the arrival fetch
        /// threw.
        /// </summary>
        public class CachedMarkerStop
        {
            public List<PredictionItemView> Predictions { get; set; }
            public CachedStopPoint StopPoint { get; set; }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            ((BaseActivity)Activity).SetSupportActionBarTitle("Nearby Places", "");

            var view = inflater.Inflate(Resource.Layout.nearby_places_fragment, container, false);

            var mapv = view.FindViewById<MapView>(Resource.Id.map_view);
            // A MapView must be driven through its lifecycle, so here it is created and resumed at
            // once; GetMapAsync later calls OnMapReady on this fragment.
            mapv.OnCreate(savedInstanceState);
            mapv.OnResume();
            mapv.GetMapAsync(this);

            SetupRecyclerList(view);

            return view;
        }

        private void SetupRecyclerList(View view)
        {
            mAdapter = new RadarStopPointAdapter();

            mRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerView);
            mRecyclerView.AddItemDecoration(new DividerItemDecoration(Activity, DividerItemDecoration.Vertical));

            LinearLayoutManager linearLayoutManager = new LinearLayoutManager(Activity);
            mRecyclerView.SetLayoutManager(linearLayoutManager);
            mRecyclerView.SetAdapter(mAdapter);

            mAdapter.ItemClick += ItemClick;
            mAdapter.ItemImageClick += ItemImageClick;
        }

        /// <summary>
        /// e is the row position, so the stored stop, its favourite flag and the redrawn row all
        /// refer to the same adapter item.
        /// </summary>
        private void ItemImageClick(object sender, int e)
        {
            var obj = mAdapter.Items[e];
            FavouritesManager.AddCachedStopPoint(obj);
            obj.IsFavourite = true;
            mAdapter.UpdateItem(obj, e);
            Toast.MakeText(LayoutInflater.Context, "Station Added to favourites", ToastLength.Short).Show();
        }

        /// <summary>
        /// Add stacks the predictions screen over this fragment in content_main rather than
        /// replacing it, and the back stack entry lets Back return to the map and list.
        /// </summary>
        private void ItemClick(object sender, int e)
        {
            var obj = mAdapter.Items[e];

            FragmentTransaction ft = FragmentManager.BeginTransaction();
            var busStopPredictions = new BusStopPredictionsFragment
            {
            };
            busStopPredictions.SetArguments(obj.NaptanId, obj.CommonName, obj.StopLetter, null);
            ft.Add(Resource.Id.content_main, busStopPredictions);
            ft.AddToBackStack(null);
            ft.Commit();
        }

        private void SetChecked(string[] lines)
        {
        }

        private void CheckBoxAll_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
        }


        #region GoogleMap

        private readonly string[] PermissionsLocation =
        {
            Android.Manifest.Permission.AccessCoarseLocation,
            Android.Manifest.Permission.AccessFineLocation
        };

        

        private GoogleMap _GoogleMap = null;

        /// <summary>
        /// Holds "lat|lon" keys of stops that already have a marker, so repeated fetches over the
        /// same area add no duplicates; it is never cleared while the fragment lives.
        /// </summary>
        HashSet<string> cacheMarkers = new HashSet<string>();
        public void OnMapReady(GoogleMap googleMap)
        {
            // The map arrives asynchronously; if the fragment is detached by then, Context is null
            // and nothing is set up.
            if (Context == null)
                return;
            _GoogleMap = googleMap;

            googleMap.UiSettings.MyLocationButtonEnabled = true;


            // Only the coarse permission (index 0) is checked, while the request asks for both; a
            // denied check leaves the my-location layer off until OnRequestPermissionsResult.
            var locationPermission = ContextCompat.CheckSelfPermission(Context, PermissionsLocation[0]);

            if (locationPermission == Permission.Granted)
                googleMap.MyLocationEnabled = true;
            else
                RequestPermissions(PermissionsLocation, RequestLocationId);


            googleMap.MarkerClick += GglMap_MarkerClick;
            googleMap.SetInfoWindowAdapter(new BusStopInfoWindow(Context, MarkerType.StopPoint));
            googleMap.CameraIdle += GglMap_CameraIdle;
            googleMap.InfoWindowClick += GglMap_InfoWindowClick;

            // Default camera target, used until location is granted or when no provider has a
            // last known location.
            LatLng initPosition = new LatLng(51.51085565399692, -0.11149439960718155);
            var location = locationPermission == Permission.Granted ? GetBestLocation() : null;
            if(location != null)
                initPosition = new LatLng(location.Latitude, location.Longitude);

            SetPosition(initPosition);
        }

        /// <summary>
        /// Animates over 1000 ms to zoom 16, tilt 30 and bearing -30. Zoom 16 is above the
        /// threshold of 15 in GglMap_CameraIdle, so the idle event after the animation loads stops
        /// for the new view.
        /// </summary>
        public void SetPosition(LatLng location)
        {
            CameraPosition.Builder builder = CameraPosition.InvokeBuilder();
            builder.Tilt(30f);
            builder.Bearing(-30f);
            builder.Target(location);
            builder.Zoom(16f);
            CameraPosition cameraPosition = builder.Build();
            CameraUpdate cameraUpdate = CameraUpdateFactory.NewCameraPosition(cameraPosition);
            _GoogleMap?.AnimateCamera(cameraUpdate, 1000, null);
        }

        /// <summary>
        /// Checks every provider, enabled or not, and keeps the last known fix with the smallest
        /// Accuracy radius. For example, gps at 12 and network at 40 yields the gps fix; if no
        /// provider has a fix, the result is null.
        /// </summary>
        public Android.Locations.Location GetBestLocation()
        {
            Android.Locations.Location bestResult = null;
            var locationManager = (Android.Locations.LocationManager)Activity.GetSystemService(Context.LocationService);
            var matchingProviders = locationManager.GetProviders(false);
            foreach (var provider in matchingProviders)
            {
                var location = locationManager.GetLastKnownLocation(provider);
                if (location == null)
                    continue;
                if (bestResult == null || location.Accuracy < bestResult.Accuracy)
                {
                    bestResult = location;
                }
            }

            return bestResult;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            if (requestCode == RequestLocationId)
            {
                // Only the first grant result is examined.
                if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                {
                    var location = GetBestLocation();
                    if (location != null)
                    {
                        SetPosition(new LatLng(location.Latitude, location.Longitude));
                    }
                    _GoogleMap.MyLocationEnabled = true;
                }
            }
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Searches the assets for the box between sw and ne, passing north-east first. The
        /// Activity check after the await drops results for a detached fragment, and an empty
        /// result leaves the current list and markers unchanged.
        /// </summary>
        public async Task FetchItems(LatLng sw, LatLng ne)
        {
            var items = await Searcher.GetNearStopsOffline(Activity.Assets, ne.Latitude, ne.Longitude, sw.Latitude, sw.Longitude);


            if (items.Count == 0 || Activity == null)
                return;

            items.ForEach(x => x.IsFavourite = FavouritesManager.GetFavIds().Contains(x.NaptanId));

            mAdapter.SetItems(items);
            mRecyclerView.RequestLayout();

            SetMarkers(items);

        }


        /// <summary>
        /// Picks each marker's icon by StopType: bus stops get the busstop drawable with the stop
        /// letter written on it, metro and rail stations their own icons, and any other type the
        /// default marker.
        /// </summary>
        public void SetMarkers(List<CachedStopPoint> stopPoints)
        {
            foreach (var stop in stopPoints)
            {
                // Both coordinates are formatted as text in the current culture, for example
                // "51.5|-0.12", so two stops at identical coordinates share one marker, the first
                // one seen.
                var stoppintKey = stop.Lat.ToString() + "|" + stop.Lon.ToString();

                if (cacheMarkers.Contains(stoppintKey))
                    continue;

                MarkerOptions markerOptions = new MarkerOptions();
                markerOptions.SetPosition(new LatLng(stop.Lat, stop.Lon)).SetTitle(stop.CommonName);

                if (stop.StopType == "NaptanPublicBusCoachTram")
                    markerOptions.SetIcon(BitmapDescriptorFactory.FromBitmap(Utilities.WriteOnDrawable(Context, Resource.Drawable.busstop, stop.StopLetter).Bitmap));
                else if (stop.StopType == "NaptanMetroStation")
                    markerOptions.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.ic_tube));
                else if (stop.StopType == "NaptanRailStation")
                    markerOptions.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.ic_train));
                Marker marker = _GoogleMap.AddMarker(markerOptions);
                
                marker.Tag = JsonConvert.SerializeObject(new CachedMarkerStop { StopPoint = stop });
                cacheMarkers.Add(stoppintKey);
            }
        }

        void GglMap_CameraIdle(object sender, EventArgs e)
        {
            var gg = (GoogleMap)sender;
            var bounds = gg.Projection.VisibleRegion.LatLngBounds;

            // Below zoom 15 nothing is loaded, so zooming out keeps the last list and markers.
            if (gg.CameraPosition.Zoom < 15)
                return;

            // The task is not awaited, so the handler returns at once and the view updates when
            // the search completes.
            FetchItems(bounds.Southwest, bounds.Northeast);
        }

        void GglMap_InfoWindowClick(object sender, GoogleMap.InfoWindowClickEventArgs e)
        {
            var favItem = JsonConvert.DeserializeObject<CachedMarkerStop>(e.Marker.Tag.ToString()).StopPoint;

            FragmentTransaction ft = FragmentManager.BeginTransaction();
            var busStopPredictions = new BusStopPredictionsFragment
            {
            };
            busStopPredictions.SetArguments(favItem.NaptanId, favItem.CommonName, favItem.StopLetter, null);
            ft.Add(Resource.Id.content_main, busStopPredictions);
            ft.AddToBackStack(null);
            ft.Commit();
        }

        /// <summary>
        /// NaptanIds beginning with "910" take the rail path in GglMap_MarkerClick; all others use
        /// the TfL call.
        /// </summary>
        bool IsRail(string naptan) 
        {
            return naptan.StartsWith("910");
        }

        /// <summary>
        /// Being async void, the handler returns at the first await with Handled already false, so
        /// the map's default marker behaviour runs. When arrivals come back, the Tag is rewritten
        /// and the info window is shown again so it can draw them.
        /// </summary>
        async void GglMap_MarkerClick(object sender, GoogleMap.MarkerClickEventArgs e)
        {
            e.Handled = false;

            var favItem = JsonConvert.DeserializeObject<CachedMarkerStop>(e.Marker.Tag.ToString()).StopPoint;

            List<PredictionItemView> predictionItemViews = null;

            try
            {
                

                if (IsRail(favItem.NaptanId))
                {
                    // The NaptanId is mapped to a CRS code from the assets, and the Darwin
                    // arrivals and departures for that code become PredictionItemViews.
                    var crs = await Searcher.GetCrsFromNaptan(favItem.NaptanId, Activity.Assets);

                    var results = await DarwinApi.GetDarwinArrivalsDeparturesAsync(crs);
                    predictionItemViews = results.Predictions.Select(x => PredictionItemView.FromDarwin(x)).ToList();
                }
                else
                {
                    var predictions = await TflArrivals.GetPredictionAtStop(favItem.NaptanId);
                    predictionItemViews = predictions.Success.Select(x => PredictionItemView.FromTfl(x)).ToList();
                }
            }
            catch
            {

            }

            // An exception above leaves predictionItemViews null, and the Tag is still rewritten,
            // just with null predictions.
            if (Activity == null)
                return;
            //First time, insert into tag
            e.Marker.Tag = JsonConvert.SerializeObject(new CachedMarkerStop { StopPoint = favItem, Predictions = predictionItemViews });
            e.Marker.ShowInfoWindow();
        }
        #endregion

        /// <summary>
        /// Matched in OnRequestPermissionsResult to recognise the answer to the location request.
        /// </summary>
        private const int RequestLocationId = 0;

    }
}
