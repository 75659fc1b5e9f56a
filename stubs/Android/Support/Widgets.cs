// Stand-in for the support and design widgets: Toolbar, SearchView, SwipeRefreshLayout, ViewPager,
// TabLayout, CoordinatorLayout, BottomSheetBehavior, and the compat helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V7.Widget
{
    /// <summary>Stand-in for the support Toolbar: title and subtitle.</summary>
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context)
        {
        }

        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public string Title { get; set; }

        public string Subtitle { get; set; }
    }

    /// <summary>Stand-in for the support SearchView: Query, QueryHint and QueryTextChange.</summary>
    public class SearchView : ViewGroup
    {
        string _query = "";

        public SearchView(Context context) : base(context)
        {
        }

        public SearchView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public string Query => _query;

        public string QueryHint { get; set; }

        /// <summary>
        /// The submit argument is ignored here, unlike Android's SearchView, which submits the
        /// query when it is true; the change event is raised only when the text actually differs,
        /// so setting the same text twice raises it once.
        /// </summary>
        public void SetQuery(string query, bool submit)
        {
            var changed = (query ?? "") != _query;
            _query = query ?? "";
            if (changed)
            {
                QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(true, _query));
            }
        }

        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;

        /// <summary>Stand-in for SearchView.QueryTextChangeEventArgs.</summary>
        public class QueryTextChangeEventArgs : EventArgs
        {
            public QueryTextChangeEventArgs(bool handled, string newText)
            {
                Handled = handled;
                NewText = newText;
            }

            public bool Handled { get; set; }

            public string NewText { get; }
        }

    }
}

namespace Android.Support.V7.Content.Res
{
    /// <summary>Stand-in for AppCompatResources: drawables name their resource.</summary>
    public static class AppCompatResources
    {
        public static Drawable GetDrawable(Context context, int resId) => Drawable.FromId(resId);
    }
}

namespace Android.Support.V4.Content
{
    /// <summary>Stand-in for ContextCompat.</summary>
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => global::Android.Content.Res.Resources.ColorValue(id);

        public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission) =>
            global::Android.App.StandIn.Granted.Contains(permission) ? Android.Content.PM.Permission.Granted : Android.Content.PM.Permission.Denied;

        public static Drawable GetDrawable(Context context, int id) => Drawable.FromId(id);
    }
}

namespace Android.Support.V4.Widget
{
    /// <summary>Stand-in for SwipeRefreshLayout: Refreshing, and Refresh when pulled.</summary>
    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context)
        {
        }

        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public bool Refreshing { get; set; }

        public event EventHandler Refresh;

        /// <summary>What a pull does: shows the spinner and raises Refresh.</summary>
        internal bool Pull()
        {
            if (!Enabled)
            {
                return false;
            }
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
            return true;
        }
    }
}

namespace Android.Support.V4.View
{
    /// <summary>Stand-in for ViewCompat.</summary>
    public static class ViewCompat
    {
        public static void SetTranslationY(Android.Views.View view, float translationY) => view.TranslationY = translationY;
    }

    /// <summary>Stand-in for PagerAdapter.</summary>
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }

        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
    }

    /// <summary>Stand-in for ViewPager: shows the current page's fragment.</summary>
    public class ViewPager : ViewGroup
    {
        PagerAdapter _adapter;
        /// <summary>
        /// With no adapter, or an empty one, CurrentItem reads -1 here; Android's ViewPager starts
        /// at 0.
        /// </summary>
        int _current = -1;

        public ViewPager(Context context) : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        internal event Action PageChanged;

        public PagerAdapter Adapter
        {
            get { return _adapter; }
            set
            {
                _adapter = value;
                _current = -1;
                if (value != null && value.Count > 0)
                {
                    CurrentItem = 0;
                }
                PageChanged?.Invoke();
            }
        }

        public int CurrentItem
        {
            get { return _current; }
            set
            {
                // An index out of range is ignored here, while Android's ViewPager clamps it to
                // the first or last page.
                if (_adapter == null || value < 0 || value >= _adapter.Count || value == _current)
                {
                    return;
                }
                var old = _current;
                _current = value;
                (_adapter as App.FragmentPagerAdapter)?.Show(this, old, value);
                PageChanged?.Invoke();
            }
        }
    }
}

namespace Android.Support.V4.App
{
    /// <summary>Stand-in for FragmentPagerAdapter: pages are fragments of the given manager.</summary>
    public abstract class FragmentPagerAdapter : V4.View.PagerAdapter
    {
        readonly FragmentManager _manager;
        readonly Dictionary<int, Fragment> _made = new Dictionary<int, Fragment>();

        protected FragmentPagerAdapter(FragmentManager fm)
        {
            _manager = fm;
        }

        public abstract Fragment GetItem(int position);

        /// <summary>Takes the old page's fragment off (kept) and adds the new page's into the pager.</summary>
        internal void Show(V4.View.ViewPager pager, int oldPosition, int newPosition)
        {
            global::Android.App.StandIn.Post(() =>
            {
                if (oldPosition >= 0 && _made.TryGetValue(oldPosition, out var old))
                {
                    _manager.RemoveFragment(old, true);
                }
                if (pager.CurrentItem != newPosition)
                {
                    return;
                }
                if (!_made.TryGetValue(newPosition, out var f))
                {
                    f = GetItem(newPosition);
                    _made[newPosition] = f;
                }
                if (pager.Id == 0)
                {
                    pager.Id = 0x7e000000 + pager.GetHashCode() % 0xffff;
                }
                _manager.AddFragment(f, pager.Id, null, false);
                _manager.Changed();
            });
        }
    }
}

namespace Android.Support.Design.Widget
{
    /// <summary>Stand-in for TabLayout: one tab per page of the pager it is set up with.</summary>
    public class TabLayout : ViewGroup
    {
        V4.View.ViewPager _pager;

        public TabLayout(Context context) : base(context)
        {
        }

        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        internal List<string> Titles { get; } = new List<string>();

        internal int SelectedTab => _pager?.CurrentItem ?? -1;

        /// <summary>
        /// A null pager throws here, where the design library accepts null to detach. Calling this
        /// again keeps listening to the previous pager as well.
        /// </summary>
        public void SetupWithViewPager(V4.View.ViewPager viewPager)
        {
            _pager = viewPager;
            viewPager.PageChanged += ReadTitles;
            ReadTitles();
        }

        void ReadTitles()
        {
            Titles.Clear();
            var adapter = _pager?.Adapter;
            for (var i = 0; adapter != null && i < adapter.Count; i++)
            {
                Titles.Add(adapter.GetPageTitleFormatted(i)?.ToString() ?? "");
            }
        }

        /// <summary>What tapping a tab does.</summary>
        internal bool Select(string tab)
        {
            var index = int.TryParse(tab, out var n) ? n : Titles.FindIndex(t => string.Equals(t, tab, StringComparison.OrdinalIgnoreCase));
            if (_pager == null || index < 0 || index >= Titles.Count)
            {
                return false;
            }
            _pager.CurrentItem = index;
            return true;
        }
    }

    /// <summary>Stand-in for CoordinatorLayout: tells behaviors when a bottom sheet sibling moves.</summary>
    public class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context context) : base(context)
        {
        }

        public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        internal override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(LayoutInflater.Size(attrs, "layout_width"), LayoutInflater.Size(attrs, "layout_height"));

        internal override void OnFinishInflate()
        {
            foreach (var child in Children)
            {
                if ((child.LayoutParameters as LayoutParams)?.Behavior is BottomSheetBehavior sheet)
                {
                    sheet.Place(this, child);
                }
            }
        }

        /// <summary>A sibling moved: every other child's behavior hears of it.</summary>
        internal void DependencyMoved(Android.Views.View dependency)
        {
            foreach (var child in Children.ToList())
            {
                if (child != dependency && (child.LayoutParameters as LayoutParams)?.Behavior is Behavior b)
                {
                    b.OnDependentViewChanged(this, child, dependency);
                }
            }
        }

        /// <summary>Stand-in for CoordinatorLayout.Behavior.</summary>
        public abstract class Behavior : Java.Lang.Object
        {
            protected Behavior()
            {
            }

            protected Behavior(Context context, IAttributeSet attrs)
            {
            }

            public virtual bool OnDependentViewChanged(CoordinatorLayout parent, Java.Lang.Object child, Android.Views.View dependency) => false;
        }

        /// <summary>Stand-in for CoordinatorLayout.LayoutParams.</summary>
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public Behavior Behavior { get; set; }
        }
    }

    /// <summary>Stand-in for BottomSheetBehavior: a peek height and the sheet's top, moved by the host.</summary>
    public class BottomSheetBehavior : CoordinatorLayout.Behavior
    {
        public const int PeekHeightAuto = -1;

        public BottomSheetBehavior()
        {
        }

        public BottomSheetBehavior(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var peek = attrs?.GetAttributeValue(null, "behavior_peekHeight");
            PeekHeight = peek == null || peek == "auto" ? PeekHeightAuto : LayoutInflater.Size(attrs, "behavior_peekHeight");
        }

        public int PeekHeight { get; set; } = PeekHeightAuto;

        internal void Place(CoordinatorLayout parent, Android.Views.View sheet)
        {
            // With an automatic peek height, the sheet shows nine sixteenths of the parent's
            // height. A parent 1600 high gives a peek of 900 and a top of 700, which is not how
            // the library sizes an automatic peek.
            var peek = PeekHeight >= 0 ? PeekHeight : parent.Height * 9 / 16;
            sheet.Top = parent.Height - peek;
        }

        /// <summary>Drags the sheet so that its top is at <paramref name="top"/> pixels.</summary>
        internal static bool Drag(Android.Views.View sheet, int top)
        {
            if (!(sheet.Parent is CoordinatorLayout parent) || !((sheet.LayoutParameters as CoordinatorLayout.LayoutParams)?.Behavior is BottomSheetBehavior))
            {
                return false;
            }
            sheet.Top = Math.Max(0, Math.Min(parent.Height, top));
            parent.DependencyMoved(sheet);
            return true;
        }
    }
}

namespace Android.Locations
{
    /// <summary>Stand-in for android.location.Location.</summary>
    public class Location : Java.Lang.Object
    {
        public Location(string provider)
        {
            Provider = provider;
        }

        public string Provider { get; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public float Accuracy { get; set; }
    }

    /// <summary>Stand-in for LocationManager: knows the last location the host was told, and refuses it, as Android does, until a location permission is granted.</summary>
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";

        /// <summary>
        /// Both providers are always returned, and enabledOnly is ignored.
        /// </summary>
        public IList<string> GetProviders(bool enabledOnly) => new List<string> { GpsProvider, NetworkProvider };

        public Location GetLastKnownLocation(string provider)
        {
            if (!global::Android.App.StandIn.Granted.Contains(global::Android.Manifest.Permission.AccessFineLocation) && !global::Android.App.StandIn.Granted.Contains(global::Android.Manifest.Permission.AccessCoarseLocation))
            {
                throw new Java.Lang.SecurityException("\"" + provider + "\" location provider requires ACCESS_COARSE_LOCATION or ACCESS_FINE_LOCATION permission.");
            }
            // Only the gps provider returns a location; network always gives null, unlike Android,
            // which keeps a last location per provider.
            return provider == GpsProvider ? global::Android.App.StandIn.LastLocation : null;
        }
    }
}

namespace Android.Support.V7.Widget
{
    /// <summary>Stand-in for AppCompatImageView.</summary>
    public class AppCompatImageView : ImageView
    {
        public AppCompatImageView(Context context) : base(context)
        {
        }

        public AppCompatImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
