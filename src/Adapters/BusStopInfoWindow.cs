using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Views;
using Android.Widget;
using BusArrivals.Activities;
using BusArrivals.Activities.Fragments;
using BusArrivals.ViewModel;
using Newtonsoft.Json;

namespace BusArrivals.Adapters
{
    /// <summary>
    /// The map's info window: the stop's name and its arrivals, read from the JSON in the marker's
    /// Tag. The tag holds a StopTupple for MatchedStop markers and a CachedMarkerStop for
    /// StopPoint markers; null Predictions means they are still loading. The soonest arrivals are
    /// shown first.
    /// </summary>
    public class BusStopInfoWindow : Java.Lang.Object, GoogleMap.IInfoWindowAdapter
    {
        private const int MaxArrivals = 6;

        private readonly Context _context;
        private readonly MarkerType _markerType;

        public BusStopInfoWindow(Context context, MarkerType markerType)
        {
            _context = context;
            _markerType = markerType;
        }

        public View GetInfoContents(Marker marker)
        {
            string name;
            List<PredictionItemView> predictions;
            if (_markerType == MarkerType.MatchedStop)
            {
                var stop = JsonConvert.DeserializeObject<StopTupple>(marker.Tag.ToString());
                name = stop.MatchedStop.Name;
                predictions = stop.Predictions;
            }
            else
            {
                var stop = JsonConvert.DeserializeObject<NearbyPlacesFragment.CachedMarkerStop>(marker.Tag.ToString());
                name = stop.StopPoint.CommonName;
                predictions = stop.Predictions;
            }

            var view = LayoutInflater.From(_context).Inflate(Resource.Layout.BusStopInfoWindow, null);
            view.FindViewById<TextView>(Resource.Id.infoWindowTitle).Text = name;

            var arrivals = view.FindViewById<TextView>(Resource.Id.infoWindowArrivals);
            if (predictions == null)
            {
                arrivals.Text = "Loading arrivals...";
            }
            else if (predictions.Count == 0)
            {
                arrivals.Text = "No arrivals";
            }
            else
            {
                arrivals.Text = string.Join("\n", predictions.OrderBy(x => x.ExpectedArrival).Take(MaxArrivals).Select(x => x.LineName + "  " + x.DestinationName + "  " + x.GetDue()));
            }
            return view;
        }

        /// <summary>
        /// Null keeps the default window frame around GetInfoContents.
        /// </summary>
        public View GetInfoWindow(Marker marker)
        {
            return null;
        }
    }
}
