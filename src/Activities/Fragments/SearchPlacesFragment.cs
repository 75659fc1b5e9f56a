/*
 * Searches stops as the user types and lists the matches, filtered by three mode checkboxes. Each
 * query change re-arms a one-shot 300 ms timer. When the timer fires on a pool thread, it runs
 * Searcher.Search against the app's assets, stores the unfiltered result in lastSearchs and hands
 * display back to the UI thread. There RefreshFoundItems filters the result and labels each
 * checkbox with its count. Tapping a row opens the predictions fragment for that stop, and tapping
 * its image adds it to favourites. OnCreateOptionsMenu must run before any query change, because
 * it creates both the timer and the search view.
 */
using Android.OS;
using Android.Provider;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using BusArrivals.Components.ExpandableRecycleView;
using BusArrivals.Core.Model;
using BusArrivals.Core.Search;
using BusArrivals.Core.Tfl;
using BusArrivals.Core.Tfl.Api;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using static Android.Widget.AdapterView;
using Android.Graphics;
using Android.Text;
using Android.Util;

namespace BusArrivals.Activities.Fragments
{
    public class SearchPlacesFragment : Android.Support.V4.App.Fragment
    {
        RadarStopPointAdapter mAdapter;
        RecyclerView mRecyclerView;
        Android.Support.V7.Widget.SearchView searchView;
        CheckBox checkBus;
        CheckBox checkTube;
        CheckBox checkRail;
        ProgressBar progressBar;
        /// <summary>
        /// One-shot debounce timer, created in OnCreateOptionsMenu with no schedule; each query
        /// change re-arms it.
        /// </summary>
        Timer Timer;
        CancellationTokenSource ctsSearch;
        /// <summary>
        /// Set by ItemClick; the next query-text change is then swallowed once and the flag is
        /// cleared.
        /// </summary>
        bool exiting;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            ((BaseActivity)Activity).SetSupportActionBarTitle("Search Places");

            var view = inflater.Inflate(Resource.Layout.search_places_fragment, container, false);

            // Without this the fragment's OnCreateOptionsMenu is never called, so no search view
            // or timer would ever exist.
            HasOptionsMenu = true;

            progressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBar);

            checkBus = view.FindViewById<CheckBox>(Resource.Id.checkBus);
            checkTube = view.FindViewById<CheckBox>(Resource.Id.checkTube);
            checkRail = view.FindViewById<CheckBox>(Resource.Id.checkRail);
            // All three boxes share one handler, since any tick change needs the same refilter of
            // the stored results and no new search.
            checkBus.CheckedChange += CheckBus_CheckedChange;
            checkTube.CheckedChange += CheckBus_CheckedChange;
            checkRail.CheckedChange += CheckBus_CheckedChange;

            SetupRecyclerList(view);

            return view;
        }

        private void CheckBus_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            RefreshFoundItems();
        }

        void SetupRecyclerList(View view)
        {
            mAdapter = new RadarStopPointAdapter();

            mRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.recList);

            mRecyclerView.AddItemDecoration(new DividerItemDecoration(Activity, DividerItemDecoration.Vertical));

            var layoutManager = new LinearLayoutManager(Activity);

            mRecyclerView.SetLayoutManager(layoutManager);

            mRecyclerView.SetAdapter(mAdapter);

            mAdapter.ItemClick += ItemClick;

            mAdapter.ItemImageClick += ItemImageClick;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.menu_search, menu);
            var item = menu.FindItem(Resource.Id.action_search);
            searchView = (Android.Support.V7.Widget.SearchView)item.ActionView;
            searchView.QueryHint = "Stop name / line / 5-digit code";
            // Opens the search field straight away instead of showing only its icon.
            item.ExpandActionView();
            searchView.QueryTextChange += SearchView_QueryTextChange;
            ctsSearch = new CancellationTokenSource();
            // Built with no due time, so it stays idle until the first query change calls Change.
            Timer = new Timer(TimerCall);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override void OnDestroyOptionsMenu()
        {
            // Disposal errors are swallowed so that menu teardown still reaches the base call.
            try
            {
                ctsSearch?.Dispose();
                Timer?.Dispose();
            }
            catch
            {

            }

            base.OnDestroyOptionsMenu();
        }

        private void SearchView_QueryTextChange(object sender, Android.Support.V7.Widget.SearchView.QueryTextChangeEventArgs e)
        {
            if (exiting)
            {
                exiting = false;
                return;
            }

            try
            {
                // Fires once, 300 ms after the latest keystroke; a period of -1 stops it
                // repeating. For example, typing "abc" quickly pushes the due time back twice and
                // yields a single search for "abc".
                Timer.Change(300, -1);

                ctsSearch?.Cancel();
                ctsSearch?.Dispose();
            }
            catch (Exception)
            {
            }

            ctsSearch = new CancellationTokenSource();
        }

        /// <summary>
        /// Runs on a thread-pool thread, so every view change is posted through RunOnUiThread. The
        /// progress bar is shown first and hidden again on each path that still has an Activity,
        /// including the catch.
        /// </summary>
        private void TimerCall(object state)
        {
            try
            {
                Activity?.RunOnUiThread(() =>
                {
                    progressBar.Visibility = ViewStates.Visible;
                });

                // A query of fewer than two characters skips the search: typing "a" hides the
                // progress bar and leaves the previous results on screen. A null searchView makes
                // this comparison false, and the later Query access then throws into the catch.
                if (searchView?.Query.Length < 2)
                {
                    Activity?.RunOnUiThread(() =>
                    {
                        progressBar.Visibility = ViewStates.Invisible;
                    });

                    return;
                }

                // Checked before searching because Activity.Assets is needed and the fragment may
                // already be detached.
                if (Activity == null)
                {
                    return;
                }

                // Written on the timer thread and read on the UI thread by RefreshFoundItems.
                lastSearchs = Searcher.Search(searchView.Query, Activity.Assets);

                Activity?.RunOnUiThread(() =>
                {
                    progressBar.Visibility = ViewStates.Invisible;

                    // Refiltered on the UI thread because it touches the checkboxes and the
                    // adapter.
                    RefreshFoundItems();
                });

            }
            catch (Exception e)
            {
                Activity?.RunOnUiThread(() =>
                {
                    progressBar.Visibility = ViewStates.Invisible;
                });
            }
        }

        /// <summary>
        /// Unfiltered results of the latest search; it starts empty so that a checkbox change
        /// before any search shows nothing and counts of 0.
        /// </summary>
        private List<CachedStopPoint> lastSearchs = new List<CachedStopPoint>();

        /// <summary>
        /// Builds the visible list from lastSearchs. When all boxes are ticked, or none are,
        /// everything is shown; otherwise only stops whose StopType belongs to a ticked box are
        /// kept. For example, with Bus and Rail ticked, NaptanPublicBusCoachTram and
        /// NaptanRailStation stops stay and metro stations are dropped.
        /// </summary>
        private void RefreshFoundItems()
        {
            List<CachedStopPoint> newSearch;

            if (checkBus.Checked == true && checkTube.Checked == true && checkRail.Checked == true
                || checkBus.Checked == false && checkTube.Checked == false && checkRail.Checked == false)
            {
                newSearch = lastSearchs;
            }
            else
            {
                newSearch = new List<CachedStopPoint>();

                var newFilter = new HashSet<string>();

                if (checkBus.Checked == true)
                {
                    newFilter.Add("NaptanPublicBusCoachTram");
                }

                if (checkTube.Checked == true)
                {
                    newFilter.Add("NaptanMetroStation");
                }

                if (checkRail.Checked == true)
                {
                    newFilter.Add("NaptanRailStation");
                }

                foreach (var item in lastSearchs)
                {
                    if (newFilter.Contains(item.StopType))
                    {
                        newSearch.Add(item);
                    }
                }
            }

            // Counts ignore the filter, so each box shows how many results its type has: 3 bus
            // stops gives the label "BUS3".
            SetCheckboxText(checkBus, "BUS", lastSearchs.Where(x => x.StopType == "NaptanPublicBusCoachTram").Count().ToString());
            SetCheckboxText(checkTube, "TUBE", lastSearchs.Where(x => x.StopType == "NaptanMetroStation").Count().ToString());
            SetCheckboxText(checkRail, "RAIL", lastSearchs.Where(x => x.StopType == "NaptanRailStation").Count().ToString());

            mAdapter.SetItems(newSearch);
        }

        /// <summary>
        /// Appends sub to text and styles only the appended part as 70% size, subscript and light
        /// grey. For "BUS" and "12", the spans cover positions 3 up to 5 of "BUS12", i.e. 5 − 2 to
        /// 5.
        /// </summary>
        private void SetCheckboxText(CheckBox checkBox, string text, string sub)
        {
            int smallSubLength = sub.Length;
            string fullText = text + sub;
            var sb = new SpannableStringBuilder(fullText);
            var smallSpan = new RelativeSizeSpan(0.7f);
            sb.SetSpan(smallSpan, fullText.Length - smallSubLength, fullText.Length, SpanTypes.ExclusiveExclusive);
            sb.SetSpan(new SubscriptSpan(), fullText.Length - smallSubLength, fullText.Length, SpanTypes.ExclusiveExclusive);
            sb.SetSpan(new ForegroundColorSpan(Color.LightGray), fullText.Length - smallSubLength, fullText.Length, SpanTypes.ExclusiveExclusive);
            checkBox.TextFormatted = sb;
        }

        /// <summary>
        /// The index e comes from the adapter's click event; the stop is stored as a favourite,
        /// flagged and redrawn in place.
        /// </summary>
        private void ItemImageClick(object sender, int e)
        {
            var item = mAdapter.Items[e];

            Core.Model.FavouritesManager.AddCachedStopPoint(item);

            item.IsFavourite = true;

            mAdapter.UpdateItem(item, e);

            Toast.MakeText(LayoutInflater.Context, "Station Added to favourites", ToastLength.Short).Show();
        }

        private void ItemClick(object sender, int e)
        {
            // Stops the next query-text change from starting a search.
            exiting = true;

            var item = mAdapter.Items[e];
            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            BusStopPredictionsFragment list = new BusStopPredictionsFragment();
            list.SetArguments(item.NaptanId, item.CommonName, item.StopLetter);
            transaction.Replace(Resource.Id.content_frame, list);
            // Lets Back return to this search screen.
            transaction.AddToBackStack(null);
            transaction.Commit();
        }
    }
}
