// Stand-in for Play services' map model types (Android.Gms.Maps.Model): plain values, nothing drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Android.Gms.Maps.Model
{
    /// <summary>Stand-in for com.google.android.gms.maps.model.LatLng.</summary>
    public sealed class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            Latitude = Math.Max(-90, Math.Min(90, latitude));
            Longitude = longitude >= -180 && longitude < 180 ? longitude : ((longitude - 180) % 360 + 360) % 360 - 180;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "lat/lng: ({0},{1})", Latitude, Longitude);

        internal string Short => string.Format(CultureInfo.InvariantCulture, "{0:0.#####},{1:0.#####}", Latitude, Longitude);
    }

    /// <summary>Stand-in for com.google.android.gms.maps.model.LatLngBounds.</summary>
    public sealed class LatLngBounds : Java.Lang.Object
    {
        public LatLngBounds(LatLng southwest, LatLng northeast)
        {
            if (northeast.Latitude < southwest.Latitude)
            {
                throw new ArgumentException("southern latitude exceeds northern latitude (" + southwest.Latitude + " > " + northeast.Latitude + ")");
            }
            Southwest = southwest;
            Northeast = northeast;
        }

        public LatLng Southwest { get; }

        public LatLng Northeast { get; }

        internal bool Contains(double latitude, double longitude) =>
            latitude >= Southwest.Latitude && latitude <= Northeast.Latitude &&
            (Southwest.Longitude <= Northeast.Longitude
                ? longitude >= Southwest.Longitude && longitude <= Northeast.Longitude
                : longitude >= Southwest.Longitude || longitude <= Northeast.Longitude);

        /// <summary>Stand-in for LatLngBounds.Builder: the smallest box holding every included point.</summary>
        public sealed class Builder : Java.Lang.Object
        {
            readonly List<LatLng> _points = new List<LatLng>();

            public Builder Include(LatLng point)
            {
                _points.Add(point);
                return this;
            }

            public LatLngBounds Build()
            {
                // With no points this throws a plain Java exception, where the real builder throws
                // IllegalStateException.
                if (_points.Count == 0)
                {
                    throw new Java.Lang.Exception("no included points");
                }
                // The box uses the plain minimum and maximum longitudes, so points on both sides
                // of the 180th meridian give a box the long way round the globe; the real builder
                // widens east or west, whichever span is shorter.
                return new LatLngBounds(
                    new LatLng(_points.Min(p => p.Latitude), _points.Min(p => p.Longitude)),
                    new LatLng(_points.Max(p => p.Latitude), _points.Max(p => p.Longitude)));
            }
        }
    }

    /// <summary>Stand-in for com.google.android.gms.maps.model.CameraPosition.</summary>
    public sealed class CameraPosition : Java.Lang.Object
    {
        public CameraPosition(LatLng target, float zoom, float tilt, float bearing)
        {
            Target = target;
            // Zoom is clamped to 2 to 21 and tilt to 0 to 90 here; the real CameraPosition keeps
            // the zoom it is given, throws IllegalArgumentException for a tilt outside 0 to 90,
            // and rejects a null target, which this constructor accepts.
            Zoom = Math.Max(GoogleMap.MinZoom, Math.Min(GoogleMap.MaxZoom, zoom));
            Tilt = Math.Max(0, Math.Min(90, tilt));
            Bearing = (bearing % 360 + 360) % 360;
        }

        public LatLng Target { get; }

        public float Zoom { get; }

        public float Tilt { get; }

        public float Bearing { get; }

        public static Builder InvokeBuilder() => new Builder();

        /// <summary>Stand-in for CameraPosition.Builder.</summary>
        public sealed class Builder : Java.Lang.Object
        {
            LatLng _target = new LatLng(0, 0);
            float _zoom;
            float _tilt;
            float _bearing;

            public Builder Target(LatLng location)
            {
                _target = location;
                return this;
            }

            public Builder Zoom(float zoom)
            {
                _zoom = zoom;
                return this;
            }

            public Builder Tilt(float tilt)
            {
                _tilt = tilt;
                return this;
            }

            public Builder Bearing(float bearing)
            {
                _bearing = bearing;
                return this;
            }

            public CameraPosition Build() => new CameraPosition(_target, _zoom, _tilt, _bearing);
        }
    }

    /// <summary>Stand-in for com.google.android.gms.maps.model.BitmapDescriptor: names the image a marker shows.</summary>
    public sealed class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(string source)
        {
            Source = source;
        }

        internal string Source { get; }
    }

    /// <summary>Stand-in for com.google.android.gms.maps.model.BitmapDescriptorFactory.</summary>
    public static class BitmapDescriptorFactory
    {
        /// <summary>
        /// The bitmap is ignored and only the word bitmap is kept as the source, where the real
        /// factory builds the descriptor from the image itself.
        /// </summary>
        public static BitmapDescriptor FromBitmap(Android.Graphics.Bitmap image) => new BitmapDescriptor("bitmap");

        public static BitmapDescriptor FromResource(int resourceId) => new BitmapDescriptor("resource " + resourceId);
    }

    /// <summary>Stand-in for com.google.android.gms.maps.model.MarkerOptions.</summary>
    public sealed class MarkerOptions : Java.Lang.Object
    {
        internal LatLng Position { get; private set; }

        internal string Title { get; private set; }

        internal BitmapDescriptor Icon { get; private set; }

        public MarkerOptions SetPosition(LatLng latlng)
        {
            Position = latlng;
            return this;
        }

        public MarkerOptions SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public MarkerOptions SetIcon(BitmapDescriptor iconDescriptor)
        {
            Icon = iconDescriptor;
            return this;
        }
    }

    /// <summary>Stand-in for com.google.android.gms.maps.model.Marker: kept by its map.</summary>
    public sealed class Marker : Java.Lang.Object
    {
        readonly GoogleMap _map;

        internal Marker(GoogleMap map, MarkerOptions options)
        {
            _map = map;
            if (options.Position == null)
            {
                throw new ArgumentException("Position must be specified");
            }
            Position = options.Position;
            Title = options.Title;
            Icon = options.Icon;
        }

        public LatLng Position { get; set; }

        public string Title { get; set; }

        public string Snippet { get; set; }

        public Java.Lang.Object Tag { get; set; }

        internal BitmapDescriptor Icon { get; }

        /// <summary>Opens this marker's info window, asking the map's adapter for its view again.</summary>
        public void ShowInfoWindow() => _map.ShowInfoWindow(this);
    }

    /// <summary>Stand-in for com.google.android.gms.maps.model.PolylineOptions.</summary>
    public sealed class PolylineOptions : Java.Lang.Object
    {
        internal List<LatLng> Points { get; } = new List<LatLng>();

        internal int Color { get; private set; } = Android.Graphics.Color.Black;

        internal float Width { get; private set; } = 10;

        public PolylineOptions Add(LatLng point)
        {
            Points.Add(point);
            return this;
        }

        public PolylineOptions InvokeColor(int color)
        {
            Color = color;
            return this;
        }

        public PolylineOptions InvokeWidth(float width)
        {
            Width = width;
            return this;
        }
    }

    /// <summary>Stand-in for com.google.android.gms.maps.model.Polyline.</summary>
    public sealed class Polyline : Java.Lang.Object
    {
        internal Polyline(PolylineOptions options)
        {
            Points = new List<LatLng>(options.Points);
            Color = options.Color;
            Width = options.Width;
        }

        internal IList<LatLng> Points { get; }

        internal int Color { get; }

        internal float Width { get; }

        public int JointType { get; set; }

        public Cap EndCap { get; set; }

        public IList<PatternItem> Pattern { get; set; }
    }

    /// <summary>Stand-in for com.google.android.gms.maps.model.JointType.</summary>
    public static class JointType
    {
        public const int Round = 2;
    }

    /// <summary>Stand-in for com.google.android.gms.maps.model.Cap.</summary>
    public class Cap : Java.Lang.Object
    {
    }

    /// <summary>Stand-in for com.google.android.gms.maps.model.ButtCap.</summary>
    public sealed class ButtCap : Cap
    {
    }

    /// <summary>Stand-in for com.google.android.gms.maps.model.PatternItem.</summary>
    public class PatternItem : Java.Lang.Object
    {
    }

    /// <summary>Stand-in for com.google.android.gms.maps.model.Dot.</summary>
    public sealed class Dot : PatternItem
    {
        public override string ToString() => "dot";
    }

    /// <summary>Stand-in for com.google.android.gms.maps.model.Gap.</summary>
    public sealed class Gap : PatternItem
    {
        public Gap(float length)
        {
            Length = length;
        }

        public float Length { get; }

        public override string ToString() => "gap " + Length.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>Stand-in for com.google.android.gms.maps.model.VisibleRegion.</summary>
    public sealed class VisibleRegion : Java.Lang.Object
    {
        internal VisibleRegion(LatLngBounds latLngBounds)
        {
            LatLngBounds = latLngBounds;
        }

        public LatLngBounds LatLngBounds { get; }
    }
}
