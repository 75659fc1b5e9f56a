// Stand-in for the Places SDK (Google.Places) and its service: answers from the gazetteer places.txt beside Mono.Android.dll.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.Gms.Maps.Model;
using Android.Gms.Tasks;

namespace Google.Places
{
    /// <summary>Stand-in for the SDK's entry point (Places.initialize / createClient).</summary>
    public static class PlacesApi
    {
        public static bool IsInitialized { get; private set; }

        public static void Initialize(Context context, string apiKey)
        {
            if (string.IsNullOrEmpty(apiKey))
            {
                throw new ArgumentException("API Key must not be null or empty.");
            }
            IsInitialized = true;
        }

        public static IPlacesClient CreateClient(Context context)
        {
            if (!IsInitialized)
            {
                // The SDK throws IllegalStateException here; this stub throws a plain
                // Java.Lang.Exception with the same message.
                throw new Java.Lang.Exception("Places must be initialized first.");
            }
            return new GazetteerClient();
        }
    }

    /// <summary>Stand-in for com.google.android.libraries.places.api.net.PlacesClient.</summary>
    public interface IPlacesClient
    {
        Task FindAutocompletePredictions(FindAutocompletePredictionsRequest request);

        Task FetchPlace(FetchPlaceRequest request);
    }

    /// <summary>Stand-in for AutocompleteSessionToken.</summary>
    public sealed class AutocompleteSessionToken : Java.Lang.Object
    {
        readonly string _id = Guid.NewGuid().ToString();

        AutocompleteSessionToken()
        {
        }

        public static AutocompleteSessionToken NewInstance() => new AutocompleteSessionToken();

        public override string ToString() => "AutocompleteSessionToken{" + _id + "}";
    }

    /// <summary>Stand-in for RectangularBounds, the location restriction of a request.</summary>
    public sealed class RectangularBounds : Java.Lang.Object
    {
        RectangularBounds(LatLngBounds bounds)
        {
            Southwest = bounds.Southwest;
            Northeast = bounds.Northeast;
        }

        internal LatLng Southwest { get; }

        internal LatLng Northeast { get; }

        public static RectangularBounds NewInstance(LatLngBounds bounds) => new RectangularBounds(bounds);
    }

    /// <summary>Stand-in for FindAutocompletePredictionsRequest.</summary>
    public sealed class FindAutocompletePredictionsRequest : Java.Lang.Object
    {
        FindAutocompletePredictionsRequest(Builder builder)
        {
            Query = builder.Query;
            LocationRestriction = builder.LocationRestriction;
            CancellationToken = builder.CancellationToken;
        }

        internal string Query { get; }

        internal RectangularBounds LocationRestriction { get; }

        internal CancellationToken CancellationToken { get; }

        public static Builder InvokeBuilder() => new Builder();

        /// <summary>Stand-in for FindAutocompletePredictionsRequest.Builder.</summary>
        public sealed class Builder : Java.Lang.Object
        {
            internal string Query { get; private set; }

            internal RectangularBounds LocationRestriction { get; private set; }

            internal CancellationToken CancellationToken { get; private set; }

            public Builder SetQuery(string query)
            {
                Query = query;
                return this;
            }

            public Builder SetLocationRestriction(RectangularBounds locationRestriction)
            {
                LocationRestriction = locationRestriction;
                return this;
            }

            /// <summary>
            /// The country filter and the session token are ignored here, so neither one changes
            /// the results, unlike in the SDK.
            /// </summary>
            public Builder SetCountry(string country) => this;

            public Builder SetSessionToken(AutocompleteSessionToken sessionToken) => this;

            public Builder SetCancellationToken(CancellationToken cancellationToken)
            {
                CancellationToken = cancellationToken;
                return this;
            }

            public FindAutocompletePredictionsRequest Build() => new FindAutocompletePredictionsRequest(this);
        }
    }

    /// <summary>Stand-in for FindAutocompletePredictionsResponse.</summary>
    public sealed class FindAutocompletePredictionsResponse : Java.Lang.Object
    {
        internal FindAutocompletePredictionsResponse(IList<AutocompletePrediction> predictions)
        {
            AutocompletePredictions = predictions;
        }

        public IList<AutocompletePrediction> AutocompletePredictions { get; }
    }

    /// <summary>Stand-in for AutocompletePrediction: a gazetteer place's name and address.</summary>
    public sealed class AutocompletePrediction : Java.Lang.Object
    {
        readonly string _primary;
        readonly string _secondary;

        internal AutocompletePrediction(string placeId, string primary, string secondary)
        {
            PlaceId = placeId;
            _primary = primary;
            _secondary = secondary;
        }

        public string PlaceId { get; }

        /// <summary>
        /// The match style is ignored, and plain text comes back without the spans the SDK puts on
        /// the matched parts.
        /// </summary>
        public string GetPrimaryText(Java.Lang.Object matchStyle) => _primary;

        public string GetSecondaryText(Java.Lang.Object matchStyle) => _secondary;

        public string GetFullText(Java.Lang.Object matchStyle) => _primary + ", " + _secondary;
    }

    /// <summary>Stand-in for FetchPlaceRequest.</summary>
    public sealed class FetchPlaceRequest : Java.Lang.Object
    {
        FetchPlaceRequest(string placeId, IList<Place.Field> placeFields)
        {
            PlaceId = placeId;
            PlaceFields = placeFields.ToList();
        }

        internal string PlaceId { get; }

        internal IList<Place.Field> PlaceFields { get; }

        public static FetchPlaceRequest NewInstance(string placeId, IList<Place.Field> placeFields) => new FetchPlaceRequest(placeId, placeFields);
    }

    /// <summary>Stand-in for FetchPlaceResponse.</summary>
    public sealed class FetchPlaceResponse : Java.Lang.Object
    {
        internal FetchPlaceResponse(Place place)
        {
            Place = place;
        }

        public Place Place { get; }
    }

    /// <summary>Stand-in for Place: only the fields the request asked for are filled, the others are null.</summary>
    public sealed class Place : Java.Lang.Object
    {
        internal Place(string id, string name, string address, LatLng latLng)
        {
            Id = id;
            Name = name;
            Address = address;
            LatLng = latLng;
        }

        public string Id { get; }

        public string Name { get; }

        public string Address { get; }

        public LatLng LatLng { get; }

        /// <summary>Stand-in for Place.Field (a Java enum bound as a class).</summary>
        public sealed class Field : Java.Lang.Object
        {
            readonly string _name;

            Field(string name)
            {
                _name = name;
            }

            public static Field Id { get; } = new Field("ID");

            public static Field Name { get; } = new Field("NAME");

            public static Field Address { get; } = new Field("ADDRESS");

            public static Field LatLng { get; } = new Field("LAT_LNG");

            public override string ToString() => _name;
        }
    }

    /// <summary>The replaced Places service: a lookup over the gazetteer file, one place a line "id|name|address|latitude|longitude".</summary>
    internal sealed class GazetteerClient : IPlacesClient
    {
        sealed class Entry
        {
            public string Id, Name, Address;
            public double Latitude, Longitude;
        }

        static List<Entry> ReadGazetteer()
        {
            var path = Path.Combine(Path.GetDirectoryName(new Uri(typeof(GazetteerClient).Assembly.CodeBase).LocalPath), "places.txt");
            return File.ReadAllLines(path)
                .Where(line => !line.StartsWith("#"))
                .Select(line => line.Split('|'))
                .Where(f => f.Length == 5)
                .Select(f => new Entry
                {
                    Id = f[0],
                    Name = f[1],
                    Address = f[2],
                    Latitude = double.Parse(f[3], CultureInfo.InvariantCulture),
                    Longitude = double.Parse(f[4], CultureInfo.InvariantCulture)
                })
                .ToList();
        }

        public Task FindAutocompletePredictions(FindAutocompletePredictionsRequest request)
        {
            var task = new Task();
            request.CancellationToken?.Register(() => task.TrySetCanceled());
            var query = (request.Query ?? "").Trim();
            var bounds = request.LocationRestriction == null ? null : new LatLngBounds(request.LocationRestriction.Southwest, request.LocationRestriction.Northeast);
            var found = new List<AutocompletePrediction>();
            Java.Lang.Exception error = null;
            try
            {
                // Matching is a case-insensitive substring test on name or address, limited by the
                // bounds, instead of the service's ranked predictions; the file is read again on
                // every call, and an empty query gives no results.
                found = ReadGazetteer()
                    .Where(p => query.Length > 0
                        && (p.Name.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0 || p.Address.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0)
                        && (bounds == null || bounds.Contains(p.Latitude, p.Longitude)))
                    .Select(p => new AutocompletePrediction(p.Id, p.Name, p.Address))
                    .ToList();
            }
            catch (IOException e)
            {
                // Only an IOException, such as a missing places.txt, turns into a failed task; a
                // malformed number in the file throws FormatException straight out of this call.
                error = new ApiException(7, "NETWORK_ERROR: " + e.Message);
            }
            // The lookup runs on the calling thread, and only the task's completion is posted to
            // the UI thread.
            UiThread.Post(() =>
            {
                if (error != null)
                {
                    task.TrySetException(error);
                }
                else
                {
                    task.TrySetResult(new FindAutocompletePredictionsResponse(found));
                }
            });
            return task;
        }

        public Task FetchPlace(FetchPlaceRequest request)
        {
            var task = new Task();
            var fields = request.PlaceFields;
            Entry entry = null;
            Java.Lang.Exception error = null;
            try
            {
                entry = ReadGazetteer().FirstOrDefault(p => p.Id == request.PlaceId);
                if (entry == null)
                {
                    error = new ApiException(13, "NOT_FOUND: no place with id " + request.PlaceId);
                }
            }
            catch (IOException e)
            {
                error = new ApiException(7, "NETWORK_ERROR: " + e.Message);
            }
            UiThread.Post(() =>
            {
                if (error != null)
                {
                    task.TrySetException(error);
                    return;
                }
                task.TrySetResult(new FetchPlaceResponse(new Place(
                    fields.Contains(Place.Field.Id) ? entry.Id : null,
                    fields.Contains(Place.Field.Name) ? entry.Name : null,
                    fields.Contains(Place.Field.Address) ? entry.Address : null,
                    fields.Contains(Place.Field.LatLng) ? new LatLng(entry.Latitude, entry.Longitude) : null)));
            });
            return task;
        }
    }
}

namespace Google.Places.Widget
{
    /// <summary>Stand-in for the SDK's ready-made autocomplete screen; the app imports the namespace but opens its own search screen.</summary>
    public static class Autocomplete
    {
    }
}
