// Stand-in for Play services maps (Android.Gms.Maps): a map that keeps its camera, markers and lines and draws nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Gms.Maps
{
    /// <summary>Stand-in for com.google.android.gms.maps.OnMapReadyCallback.</summary>
    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    /// <summary>Stand-in for com.google.android.gms.maps.MapView: delivers its GoogleMap on the UI loop.</summary>
    public class MapView : FrameLayout
    {
        GoogleMap _map;

        public MapView(Context context) : base(context)
        {
        }

        public MapView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>The delivered map, null until GetMapAsync's callback has run (for the host).</summary>
        public GoogleMap StandInMap { get; private set; }

        /// <summary>
        /// Empty here; the real MapView needs this lifecycle call forwarded and sets up its map
        /// from it, while this one creates its map only in GetMapAsync.
        /// </summary>
        public void OnCreate(Bundle savedInstanceState)
        {
        }

        public void OnResume()
        {
        }

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            if (_map == null)
            {
                _map = new GoogleMap(Context);
            }
            Tasks.UiThread.Post(() =>
            {
                StandInMap = _map;
                callback.OnMapReady(_map);
            });
        }

        public override string StandInState => StandInMap == null ? "map loading" : Tasks.UiThread.Invoke(StandInMap.Describe);
    }

    /// <summary>Stand-in for com.google.android.gms.maps.UiSettings.</summary>
    public sealed class UiSettings : Java.Lang.Object
    {
        public bool MyLocationButtonEnabled { get; set; } = true;

        public bool ZoomControlsEnabled { get; set; }
    }

    /// <summary>Stand-in for com.google.android.gms.maps.CameraUpdate: a change of the camera.</summary>
    public sealed class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(Func<CameraPosition, CameraPosition> apply)
        {
            Apply = apply;
        }

        internal Func<CameraPosition, CameraPosition> Apply { get; }
    }

    /// <summary>Stand-in for com.google.android.gms.maps.CameraUpdateFactory.</summary>
    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition) => new CameraUpdate(_ => cameraPosition);

        /// <summary>Fits the bounds inside the phone-sized view less the padding (pixels), north up and flat.</summary>
        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding) => new CameraUpdate(_ =>
        {
            // The fit uses the fixed 360x640 dp view from Projection, not the map's laid-out size,
            // so this update never fails; the real one throws IllegalStateException when applied
            // before the map has been laid out.
            var west = Projection.X(bounds.Southwest.Longitude);
            var width = Projection.X(bounds.Northeast.Longitude) - west;
            if (width < 0)
            {
                width += 1;
            }
            var north = Projection.Y(bounds.Northeast.Latitude);
            var south = Projection.Y(bounds.Southwest.Latitude);
            var pad = 2 * padding / Projection.Density;
            var availableWidth = Math.Max(1, Projection.WidthDp - pad);
            var availableHeight = Math.Max(1, Projection.HeightDp - pad);
            var zoom = Math.Min(
                width > 0 ? Math.Log(availableWidth / (Projection.TileDp * width), 2) : GoogleMap.MaxZoom,
                south > north ? Math.Log(availableHeight / (Projection.TileDp * (south - north)), 2) : GoogleMap.MaxZoom);
            var center = new LatLng(Projection.Latitude((north + south) / 2), Projection.Longitude(west + width / 2));
            return new CameraPosition(center, (float)zoom, 0, 0);
        });
    }

    /// <summary>Stand-in for com.google.android.gms.maps.Projection: Web Mercator over a 360x640 dp view (1080x1920 px at density 3).</summary>
    public sealed class Projection : Java.Lang.Object
    {
        internal const double WidthDp = 360, HeightDp = 640, Density = 3, TileDp = 256;

        readonly CameraPosition _camera;

        internal Projection(CameraPosition camera)
        {
            _camera = camera;
        }

        /// <summary>The box around the view turned by the camera's bearing (tilt is not drawn, so not counted).</summary>
        public VisibleRegion VisibleRegion
        {
            get
            {
                // The box comes from the fixed view size, not from a laid-out view, and the
                // VisibleRegion it returns carries only LatLngBounds, without the four corner
                // points the real VisibleRegion also gives.
                var world = TileDp * Math.Pow(2, _camera.Zoom);
                var halfWidth = WidthDp / 2 / world;
                var halfHeight = HeightDp / 2 / world;
                var bearing = _camera.Bearing * Math.PI / 180;
                var cos = Math.Abs(Math.Cos(bearing));
                var sin = Math.Abs(Math.Sin(bearing));
                var extentX = Math.Min(0.5, halfWidth * cos + halfHeight * sin);
                var extentY = halfWidth * sin + halfHeight * cos;
                var x = X(_camera.Target.Longitude);
                var y = Y(_camera.Target.Latitude);
                return new VisibleRegion(new LatLngBounds(
                    new LatLng(Latitude(Math.Min(1, y + extentY)), Longitude(x - extentX)),
                    new LatLng(Latitude(Math.Max(0, y - extentY)), Longitude(x + extentX))));
            }
        }

        internal static double X(double longitude) => (longitude + 180) / 360;

        internal static double Y(double latitude)
        {
            var sin = Math.Sin(Math.Max(-85.05113, Math.Min(85.05113, latitude)) * Math.PI / 180);
            return 0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI);
        }

        internal static double Longitude(double x) => x * 360 - 180;

        internal static double Latitude(double y) => Math.Atan(Math.Sinh(Math.PI * (1 - 2 * y))) * 180 / Math.PI;
    }

    /// <summary>Stand-in for com.google.android.gms.maps.GoogleMap: keeps markers, polylines, camera and the open info window.</summary>
    public sealed class GoogleMap : Java.Lang.Object
    {
        internal const float MinZoom = 2, MaxZoom = 21;

        readonly Context _context;
        readonly List<Marker> _markers = new List<Marker>();
        readonly List<Polyline> _polylines = new List<Polyline>();
        IInfoWindowAdapter _infoWindowAdapter;
        Marker _infoWindowMarker;
        bool _idlePending;

        internal GoogleMap(Context context)
        {
            _context = context;
            CameraPosition = new CameraPosition(new LatLng(0, 0), MinZoom, 0, 0);
        }

        /// <summary>Stand-in for GoogleMap.InfoWindowAdapter.</summary>
        public interface IInfoWindowAdapter
        {
            View GetInfoContents(Marker marker);

            View GetInfoWindow(Marker marker);
        }

        /// <summary>Stand-in for GoogleMap.CancelableCallback.</summary>
        public interface ICancelableCallback
        {
            void OnCancel();

            void OnFinish();
        }

        /// <summary>Arguments of MarkerClick; Handled starts true, as in Xamarin's binding.</summary>
        public sealed class MarkerClickEventArgs : EventArgs
        {
            public MarkerClickEventArgs(bool handled, Marker marker)
            {
                Handled = handled;
                Marker = marker;
            }

            public bool Handled { get; set; }

            public Marker Marker { get; }
        }

        public sealed class InfoWindowClickEventArgs : EventArgs
        {
            public InfoWindowClickEventArgs(Marker marker)
            {
                Marker = marker;
            }

            public Marker Marker { get; }
        }

        public event EventHandler<MarkerClickEventArgs> MarkerClick;

        public event EventHandler<InfoWindowClickEventArgs> InfoWindowClick;

        public event EventHandler CameraIdle;

        public CameraPosition CameraPosition { get; private set; }

        public UiSettings UiSettings { get; } = new UiSettings();

        public bool MyLocationEnabled { get; set; }

        public Projection Projection => new Projection(CameraPosition);

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(this, options);
            _markers.Add(marker);
            return marker;
        }

        public Polyline AddPolyline(PolylineOptions options)
        {
            var polyline = new Polyline(options);
            _polylines.Add(polyline);
            return polyline;
        }

        public void Clear()
        {
            _markers.Clear();
            _polylines.Clear();
            StandInInfoWindowView = null;
            _infoWindowMarker = null;
        }

        public void SetInfoWindowAdapter(IInfoWindowAdapter adapter)
        {
            _infoWindowAdapter = adapter;
        }

        /// <summary>Sets the camera at once (no frames are drawn), finishes the callback, then raises CameraIdle on the UI loop.</summary>
        public void AnimateCamera(CameraUpdate update, int durationMs, ICancelableCallback callback)
        {
            // durationMs is ignored and the camera jumps straight to the new position, where the
            // real map animates over that many milliseconds.
            CameraPosition = update.Apply(CameraPosition);
            // OnFinish runs before AnimateCamera returns and OnCancel never runs; the real map
            // calls OnFinish when the animation ends, or OnCancel if the animation is stopped or
            // replaced by another camera move.
            callback?.OnFinish();
            if (_idlePending)
            {
                return;
            }
            _idlePending = true;
            Tasks.UiThread.Post(() =>
            {
                _idlePending = false;
                CameraIdle?.Invoke(this, EventArgs.Empty);
            });
        }

        internal void ShowInfoWindow(Marker marker)
        {
            if (!_markers.Contains(marker))
            {
                return;
            }
            _infoWindowMarker = marker;
            StandInInfoWindowView = _infoWindowAdapter?.GetInfoWindow(marker) ?? _infoWindowAdapter?.GetInfoContents(marker)
                ?? new TextView(_context) { Text = marker.Title + (marker.Snippet == null ? "" : "\n" + marker.Snippet) };
        }

        /// <summary>The open info window's view, null when none is open (for the host).</summary>
        public View StandInInfoWindowView { get; private set; }

        /// <summary>Moves the camera as a finger would, keeping tilt and bearing (for the host).</summary>
        public void StandInMoveCamera(double latitude, double longitude, float zoom) => Tasks.UiThread.Invoke(() =>
        {
            AnimateCamera(new CameraUpdate(c => new CameraPosition(new LatLng(latitude, longitude), zoom, c.Tilt, c.Bearing)), 0, null);
            return true;
        });

        /// <summary>Taps the marker with that index (from 0, in the order added) or title: MarkerClick, then unless handled the camera centres on it and its info window opens (for the host).</summary>
        public bool StandInTapMarker(string indexOrTitle) => Tasks.UiThread.Invoke(() =>
        {
            var marker = int.TryParse(indexOrTitle, NumberStyles.Integer, CultureInfo.InvariantCulture, out var index)
                ? (index >= 0 && index < _markers.Count ? _markers[index] : null)
                : _markers.FirstOrDefault(m => string.Equals(m.Title, indexOrTitle, StringComparison.OrdinalIgnoreCase));
            if (marker == null)
            {
                return false;
            }
            var args = new MarkerClickEventArgs(true, marker);
            MarkerClick?.Invoke(this, args);
            if (!args.Handled)
            {
                AnimateCamera(CameraUpdateFactory.NewCameraPosition(new CameraPosition(marker.Position, CameraPosition.Zoom, CameraPosition.Tilt, CameraPosition.Bearing)), 250, null);
                ShowInfoWindow(marker);
            }
            return true;
        });

        /// <summary>Taps the open info window: raises InfoWindowClick; false when none is open (for the host).</summary>
        public bool StandInTapInfoWindow() => Tasks.UiThread.Invoke(() =>
        {
            if (_infoWindowMarker == null)
            {
                return false;
            }
            InfoWindowClick?.Invoke(this, new InfoWindowClickEventArgs(_infoWindowMarker));
            return true;
        });

        internal string Describe()
        {
            var c = CameraPosition;
            var bounds = Projection.VisibleRegion.LatLngBounds;
            var text = new StringBuilder(string.Format(CultureInfo.InvariantCulture, "camera {0} zoom {1:0.##} tilt {2:0.#} bearing {3:0.#}, visible {4} to {5}",
                c.Target.Short, c.Zoom, c.Tilt, c.Bearing, bounds.Southwest.Short, bounds.Northeast.Short));
            if (MyLocationEnabled)
            {
                text.Append(", my location");
            }
            for (var i = 0; i < _markers.Count; i++)
            {
                text.Append("\nmarker ").Append(i).Append(": ").Append(_markers[i].Title).Append(" @").Append(_markers[i].Position.Short);
            }
            for (var i = 0; i < _polylines.Count; i++)
            {
                var line = _polylines[i];
                text.Append(string.Format(CultureInfo.InvariantCulture, "\npolyline {0}: {1} points, colour #{2:x8}", i, line.Points.Count, line.Color));
                if (line.Pattern != null && line.Pattern.Count > 0)
                {
                    text.Append(", pattern ").Append(string.Join(" ", line.Pattern));
                }
            }
            if (_infoWindowMarker != null)
            {
                text.Append("\ninfo window: ").Append(_infoWindowMarker.Title);
            }
            return text.ToString();
        }
    }
}
