/*
 * Wraps the Google Places SDK for two steps: PerformSearch asks for autocomplete predictions
 * limited to a fixed Greater London box, and GetPlaceData fetches a chosen place's id, position
 * and address. Both calls return SDK tasks whose success, failure and cancel callbacks go to one
 * of two nested listener objects. Those listeners call private methods on the helper, which raise
 * the public C# events. The session token, places client and listeners are made once in the
 * constructor and shared by every request on an instance, and each new search cancels the one
 * before it by replacing a cancellation source.
 */
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Gms.Tasks;
using Google.Places;
using Google.Places.Widget;
using Java.Lang;
using System;
using System.Collections.Generic;
using static Android.Gms.Tasks.Tasks;

namespace BusArrivals.Core
{
    public class GooglePlacesHelper
    {
        /// <summary>
        /// South-west corner 51.28,-0.489 and north-east corner 51.686,0.236; PerformSearch wraps
        /// it in RectangularBounds as a location restriction, so predictions outside this box are
        /// not returned.
        /// </summary>
        private static readonly LatLngBounds BOUNDS_GREATER_LONDON = new LatLngBounds(new LatLng(51.28, -0.489), new LatLng(51.686, 0.236));

        /// <summary>
        /// A token used when requesting autocomplete predictions and a subsequent place detail.
        /// 
        /// For usage and more details, please read https://developers.google.com/places/android-sdk/autocomplete#get_a_session_token
        /// </summary>
        private AutocompleteSessionToken _sessionToken;

        /// <summary>
        /// Replaced on every PerformSearch, and its token goes into that search's request, so
        /// cancelling it at the start of the next search targets the request still in flight.
        /// </summary>
        private CancellationTokenSource _androidCts;

        private Context _context;

        private AutocompleteListener _autocompleteListener;

        private PlaceDetailsListener _placeDetailsListener;

        private IPlacesClient _placesClient;

        public event EventHandler<AutocompletePredictionsEventArgs> AutocompleteSuccess;

        public event EventHandler<AutocompleteFailureEventArgs> AutocompleteFailure;

        public event EventHandler AutocompleteCancel;

        public event EventHandler<PlaceDetailsEventArgs> PlaceDetailsSuccess;

        public GooglePlacesHelper(Context context)
        {
            // The SDK is set up once per process; later helpers reuse that setup and skip the
            // initialise call.
            if (!PlacesApi.IsInitialized)
            {
                PlacesApi.Initialize(context, "YOUR_GOOGLE_PLACES_API_KEY");
            }
            _context = context;
            _androidCts = new CancellationTokenSource();
            _sessionToken = AutocompleteSessionToken.NewInstance();
            _placesClient = PlacesApi.CreateClient(_context);

            // One listener of each kind serves every request this instance makes.
            _autocompleteListener = new AutocompleteListener(this);
            _placeDetailsListener = new PlaceDetailsListener(this);
        }

        public void PerformSearch(string text)
        {
            RectangularBounds bounds = RectangularBounds.NewInstance(BOUNDS_GREATER_LONDON);
            // The previous source is cancelled and disposed before a fresh one is made; a
            // cancelled source stays cancelled, so reusing it would cancel the new request at
            // once.
            _androidCts.Cancel();
            _androidCts.Dispose();
            _androidCts = new CancellationTokenSource();

            // Country, London bounds and the shared session token are the same on every call; only
            // the query text changes.
            FindAutocompletePredictionsRequest request = FindAutocompletePredictionsRequest.InvokeBuilder()
                .SetLocationRestriction(bounds)
                .SetCountry("UK")
                .SetSessionToken(_sessionToken)
                .SetQuery(text)
                .SetCancellationToken(_androidCts.Token)
                .Build();

            // The same listener is registered for all three outcomes, and its methods raise
            // AutocompleteSuccess, AutocompleteFailure or AutocompleteCancel.
            _placesClient.FindAutocompletePredictions(request)
                .AddOnSuccessListener(_autocompleteListener)
                .AddOnFailureListener(_autocompleteListener)
                .AddOnCanceledListener(_autocompleteListener);
        }

        public void GetPlaceData(string placeId)
        {
            // Only these three fields are requested, so other Place properties on the returned
            // place are not filled.
            List<Place.Field> placeFields = new List<Place.Field>
            {
                Place.Field.Id,
                Place.Field.LatLng,
                Place.Field.Address
            };

            // No session token or cancellation token is passed here, unlike PerformSearch.
            FetchPlaceRequest fetchPlaceRequest = FetchPlaceRequest.NewInstance(placeId, placeFields);
            _placesClient.FetchPlace(fetchPlaceRequest)
                .AddOnSuccessListener(_placeDetailsListener)
                .AddOnFailureListener(_placeDetailsListener)
                .AddOnCanceledListener(_placeDetailsListener);
        }

        /// <summary>
        /// Like the other private On methods, this does nothing when no handler is subscribed.
        /// </summary>
        private void OnFindAutocompeteSuccess(IList<AutocompletePrediction> autocompletePredictions)
        {
            AutocompleteSuccess?.Invoke(this, new AutocompletePredictionsEventArgs(autocompletePredictions));
        }

        private void OnPlaceDatailsSuccess(FetchPlaceResponse fetchPlaceResponse)
        {
            PlaceDetailsSuccess?.Invoke(this, new PlaceDetailsEventArgs(fetchPlaceResponse));
        }

        private void OnFindAutocompeteFailure(Java.Lang.Exception exception)
        {
            AutocompleteFailure?.Invoke(this, new AutocompleteFailureEventArgs(exception));
        }

        private void OnFindAutocompeteCancel()
        {
            AutocompleteCancel?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Bridges the Java task callbacks back to the owning helper; it extends Java.Lang.Object
        /// so the SDK can hold it as a Java listener.
        /// </summary>
        private class AutocompleteListener : Java.Lang.Object, IOnSuccessListener, IOnFailureListener, IOnCanceledListener
        {
            private GooglePlacesHelper _GooglePlacesHelper;

            public AutocompleteListener(GooglePlacesHelper googlePlacesHelper)
            {
                _GooglePlacesHelper = googlePlacesHelper;
            }

            public void OnCanceled()
            {
                _GooglePlacesHelper.OnFindAutocompeteCancel();
            }

            public void OnFailure(Java.Lang.Exception e)
            {
                _GooglePlacesHelper.OnFindAutocompeteFailure(e);
            }

            public void OnSuccess(Java.Lang.Object result)
            {
                // The result arrives as a plain Java object and is cast to the autocomplete
                // response before its prediction list is passed on.
                FindAutocompletePredictionsResponse response = result as FindAutocompletePredictionsResponse;
                _GooglePlacesHelper.OnFindAutocompeteSuccess(response.AutocompletePredictions);
            }
        }

        private class PlaceDetailsListener : Java.Lang.Object, IOnSuccessListener, IOnFailureListener, IOnCanceledListener
        {
            private GooglePlacesHelper _GooglePlacesHelper;

            public PlaceDetailsListener(GooglePlacesHelper googlePlacesHelper)
            {
                _GooglePlacesHelper = googlePlacesHelper;
            }

            /// <summary>
            /// Place-detail cancels and failures are routed to the autocomplete handlers, so they
            /// surface through AutocompleteCancel and AutocompleteFailure; there is no separate
            /// detail failure event.
            /// </summary>
            public void OnCanceled()
            {
                _GooglePlacesHelper.OnFindAutocompeteCancel();
            }

            public void OnFailure(Java.Lang.Exception e)
            {
                _GooglePlacesHelper.OnFindAutocompeteFailure(e);
            }

            public void OnSuccess(Java.Lang.Object result)
            {
                FetchPlaceResponse fetchPlaceResponse = result as FetchPlaceResponse;
                _GooglePlacesHelper.OnPlaceDatailsSuccess(fetchPlaceResponse);
            }
        }
    }

    /// <summary>
    /// Carries the prediction list from a successful search; the setter is private, so handlers can
    /// only read it.
    /// </summary>
    public class AutocompletePredictionsEventArgs : EventArgs
    {
        public AutocompletePredictionsEventArgs(IList<AutocompletePrediction> autocompletePredictions)
        {
            AutocompletePredictions = autocompletePredictions;
        }

        public IList<AutocompletePrediction> AutocompletePredictions { get; private set; }
    }

    public class AutocompleteFailureEventArgs : EventArgs
    {
        public AutocompleteFailureEventArgs(Java.Lang.Exception exception)
        {
            Exception = exception;
        }

        public Java.Lang.Exception Exception { get; private set; }
    }

    public class PlaceDetailsEventArgs : EventArgs
    {
        public PlaceDetailsEventArgs(FetchPlaceResponse placeDetails)
        {
            PlaceDetails = placeDetails;
        }

        public FetchPlaceResponse PlaceDetails { get; private set; }
    }
}
