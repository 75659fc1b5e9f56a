/*
 * Builds a tabbed screen for one line, packing a LineBundle into fragment arguments and showing
 * Estimated, Route and Map pages in a ViewPager. Every child page receives the same Arguments
 * bundle. Which tabs appear depends on those arguments: a missing LineId drops Route and Map, and
 * Estimated is added first only when vehicle predictions or a rail service id were given. For rail
 * services, an info menu item opens a dialog about where each tab's data comes from.
 */
namespace BusArrivals.Activities.Fragments
{
    using System;
    using System.Collections.Generic;

    using Android.OS;
    using Android.Support.V4.App;
    using Android.Support.V4.View;
    using BusArrivals.Core.Tfl;
    using BusArrivals.ViewModel;
    using BusArrivals.Core.Tfl.Api;
    using Android.Support.Design.Widget;
    using Android.Views;
    using Android.Support.V7.App;
    using Android.Content;

    /// <summary>
    /// NewIstance copies these values into the arguments. Each property uses a key of the same
    /// name, except TflLineId, which is stored as "LineId".
    /// </summary>
    public class LineBundle
    {
        public string TflLineId { get; set; }

        public string LineName { get; set; }

        public string TransportMode { get; set; }

        public string Towards { get; set; }

        public string Direction { get; set; }

        public string VehicleId { get; set; }

        public string RailServiceId { get; set; }
    }

    public class BusLineFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Set in OnCreateView from the arguments; IsRailStation reads it to decide whether the
        /// info menu item is visible.
        /// </summary>
        private string _railServiceId;

        /// <summary>
        /// Serves a fixed list of child fragments and chooses each tab title by the page's type.
        /// Unknown types and out-of-range positions get a null title.
        /// </summary>
        private class PagerAdapter : FragmentPagerAdapter
        {
            List<Android.Support.V4.App.Fragment> _fragments;

            public PagerAdapter(Android.Support.V4.App.FragmentManager fm, List<Android.Support.V4.App.Fragment> fragments) : base(fm)
            {
                _fragments = fragments;
            }

            public override int Count { get { return _fragments.Count; } }

            public override Fragment GetItem(int position)
            {
                return _fragments[position];
            }

            public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
            {
                if (position < 0 || position >= Count)
                {
                    return null;
                }

                var item = _fragments[position];
                if (item is BusLineEstimatedFragment)
                {
                    return new Java.Lang.String("Estimated");
                }

                if (item is BusLineRouteFragment)
                {
                    return new Java.Lang.String("Route");
                }

                if (item is BusLineMapFragment)
                {
                    return new Java.Lang.String("Map");
                }

                return null;
            }
        }

        /// <summary>
        /// vehiclePredictions is only checked for being non-empty and is not stored. For example, a
        /// bus line with no predictions and no rail id gives IncludePredictionsTab false.
        /// </summary>
        public static BusLineFragment NewIstance(LineBundle favItem, string vehiclePredictions = null)
        {
            var args = new Bundle();
            args.PutString("VehicleId", favItem.VehicleId);
            args.PutString("LineId", favItem.TflLineId);
            args.PutString("LineName", favItem.LineName);
            args.PutString("TransportMode", favItem.TransportMode);
            args.PutString("Towards", favItem.Towards);
            args.PutString("Direction", favItem.Direction);
            args.PutBoolean("IncludePredictionsTab", !string.IsNullOrEmpty(vehiclePredictions) || !string.IsNullOrEmpty(favItem.RailServiceId));
            args.PutString("RailServiceId", favItem.RailServiceId);

            var fragment = new BusLineFragment();
            fragment.Arguments = args;
            return fragment;
        }

        private bool IsRailStation()
        {
            return !string.IsNullOrEmpty(this._railServiceId);
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            // Required for OnCreateOptionsMenu to be called for this fragment.
            this.HasOptionsMenu = true;
            var view = inflater.Inflate(Resource.Layout.BusLine_Fragment, container, false);
            this._railServiceId = this.Arguments.GetString("RailServiceId");

            var name = this.Arguments.GetString("LineName");
            ((BaseActivity)this.Activity).SetSupportActionBarTitle(name, "");

            var viewPager = view.FindViewById<Android.Support.V4.View.ViewPager>(Resource.Id.BusLine_Fragment_ViewPager);
            var tabLayout = view.FindViewById<TabLayout>(Resource.Id.BusLine_Fragment_TabLayout);

            bool includeEstimatedTab = this.Arguments.GetBoolean("IncludePredictionsTab");

            // Route and Map share this fragment's Arguments instance, so they read the line and
            // vehicle values directly from it.
            var fragments = new List<Android.Support.V4.App.Fragment>()
            {
                new BusLineRouteFragment(){ Arguments = this.Arguments },
                new BusLineMapFragment(){ Arguments = this.Arguments },
            };

            // Without a LineId, Route and Map are removed; if IncludePredictionsTab is also false,
            // the pager ends up empty.
            if (string.IsNullOrEmpty(this.Arguments.GetString("LineId")))
            {
                fragments.Clear();
            }

            if (includeEstimatedTab)
            {
                // Inserted at index 0 so Estimated is the first tab, giving Estimated, Route, Map.
                fragments.Insert(0, new BusLineEstimatedFragment(){ Arguments = this.Arguments });
            }

            // ChildFragmentManager is used because the pages live inside this fragment.
            viewPager.Adapter = new PagerAdapter(this.ChildFragmentManager, fragments);
            tabLayout.SetupWithViewPager(viewPager);

            return view;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.BusLine_Fragment, menu);

            var infoMenuItem = menu.FindItem(Resource.Id.BusLine_Fragment_Toolbar_Info_Menu_Item);
            // The info item is only visible for rail services.
            infoMenuItem.SetVisible(this.IsRailStation());

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The dialog only informs, and OK just dismisses it; the selection still falls through
            // to the base handler.
            if (item.ItemId == Resource.Id.BusLine_Fragment_Toolbar_Info_Menu_Item)
            {
                new AlertDialog.Builder(this.Activity)
                .SetTitle("National Rail Warning")
                .SetMessage("ESTIMATED data are provided by National Rail Enqueries™.\r\nROUTE and MAP data are provided by TfL™.\r\nThere may be inconsistencies between them.")
                .SetPositiveButton("OK", (o, e) =>
                {
                })
                .Show();
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
