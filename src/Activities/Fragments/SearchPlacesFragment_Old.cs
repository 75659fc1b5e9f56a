/*
 * Searches in two stages. Typed text fetches matching places through TflArrivals.SearchBusStops
 * into a suggestion list, and picking a suggestion fetches that place's child stops into the
 * recycler list. Recent picks are kept in a stack of size 20. The stack is loaded from shared
 * preferences as JSON in OnStart, written back in OnStop, and shown as suggestions until the user
 * types. Query changes are debounced by a 300 ms one-shot timer, and each change replaces a
 * cancellation token source so that an older search can be cancelled.
 */
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Telephony;
using Android.Views;
using Android.Widget;
using BusArrivals.Components.ExpandableRecycleView;
using BusArrivals.Core.Model;
using BusArrivals.Core.Tfl;
using BusArrivals.Core.Tfl.Api;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static Android.Widget.AdapterView;
using BusArrivals.Components;

namespace BusArrivals.Activities.Fragments
{
    public class SearchPlacesFragment_Old : Android.Support.V4.App.Fragment
    {
        StopPointAdapter mAdapter;
        RecyclerView mRecyclerView;
        AutoSuggestionAdapter autoSuggestAdapter;
        ListView listViewSuggestions;
        ProgressBar progressBar;
        Android.Support.V7.Widget.SearchView searchView;
        Timer Timer;
        CancellationTokenSource ctsSearch;
        /// <summary>
        /// Built with size 20 in ReadStack; a suggestion click pushes the chosen item onto it.
        /// </summary>
        LimitedSizeStack<SearchItem> RecentSearches;
        /// <summary>
        /// Kept index-aligned with the suggestion adapter's strings: row i of the list view maps to
        /// searchResults[i], which is how a click finds its NaptanId.
        /// </summary>
        List<SearchItem> searchResults;
        bool exiting;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            ((BaseActivity)Activity).SetSupportActionBarTitle("Search Places");

            var view = inflater.Inflate(Resource.Layout.search_places_fragment, container, false);

            HasOptionsMenu = true;

            progressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBar);

            listViewSuggestions = view.FindViewById<ListView>(Resource.Id.lvSuggestions);
            autoSuggestAdapter = new AutoSuggestionAdapter(Activity);
            listViewSuggestions.Adapter = autoSuggestAdapter;
            listViewSuggestions.ItemClick += ListViewSuggestions_ItemClick;

            SetupRecyclerList(view);

            return view;
        }

        /// <summary>
        /// Restores the recent picks before the fragment shows, so the suggestion list opens
        /// already filled with them.
        /// </summary>
        public override void OnStart()
        {
            ReadStack();

            // The recent picks serve as click targets until a search replaces them.
            searchResults = RecentSearches.ToList();
            autoSuggestAdapter.SetItems(searchResults.Select(x => x.Name));
            autoSuggestAdapter.NotifyDataSetChanged();

            base.OnStart();
        }

        public override void OnStop()
        {
            SaveStack();

            base.OnStop();
        }


        /// <summary>
        /// Reads the JSON list written by SaveStack and pushes from the end backwards, so the first
        /// saved item is pushed last. For example, saved [A, B, C] pushes C, then B, then A.
        /// </summary>
        void ReadStack()
        {
            var prefs = Activity.GetSharedPreferences("recent", FileCreationMode.Private);
            var stack = prefs.GetString("Recent_searches", "");

            // A missing key returns the empty default, which gives an empty stack.
            if (string.IsNullOrEmpty(stack))
            {
                this.RecentSearches = new LimitedSizeStack<SearchItem>(20);
            }
            else
            {
                var items = JsonConvert.DeserializeObject<List<SearchItem>>(stack);
                this.RecentSearches = new LimitedSizeStack<SearchItem>(20);

                for (int i = items.Count - 1; i >= 0; i--)
                {
                    RecentSearches.Push(items[i]);
                }
            }
        }

        void SaveStack()
        {
            var prefs = Activity.GetSharedPreferences("recent", FileCreationMode.Private);
            var stack = RecentSearches.ToList();

            var json = JsonConvert.SerializeObject(stack);

            var editor = prefs.Edit();
            editor.PutString("Recent_searches", json);
            // Commit writes synchronously, so the data is stored before OnStop returns.
            editor.Commit();
        }


        /// <summary>
        /// Records the pick as recent, hides the suggestions and then loads the place's child
        /// stops; FetchChildren catches its own errors.
        /// </summary>
        private async void ListViewSuggestions_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            RecentSearches.Push(searchResults[e.Position]);

            listViewSuggestions.Visibility = ViewStates.Gone;
            await FetchChildren(searchResults[e.Position].NaptanId);
        }

        void SetupRecyclerList(View view)
        {
            mAdapter = new StopPointAdapter();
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
            searchView.QueryHint = "Search for a place...";
            item.ExpandActionView();
            searchView.QueryTextChange += SearchView_QueryTextChange;
            ctsSearch = new CancellationTokenSource();
            Timer = new Timer(TimerCall);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override void OnDestroyOptionsMenu()
        {
            ctsSearch?.Dispose();
            Timer?.Dispose();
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
                // While typing, it clears stale suggestions and shows the suggestion list in place
                // of the result list, then re-arms the 300 ms timer.
                autoSuggestAdapter.SetItems(new string[] { });
                autoSuggestAdapter.NotifyDataSetChanged();
                listViewSuggestions.Visibility = ViewStates.Visible;
                mRecyclerView.Visibility = ViewStates.Gone;
                Timer.Change(300, -1);

                // Cancels any in-flight SearchBusStops call holding the old token; a fresh source
                // is then created for the next search.
                ctsSearch?.Cancel();
                ctsSearch?.Dispose();
            }
            catch (Exception)
            {
            }

            ctsSearch = new CancellationTokenSource();
        }

        /// <summary>
        /// Pool-thread callback declared async void, so it returns at the first await and its
        /// continuation may run on another pool thread. That is why all UI work goes through
        /// RunOnUiThread.
        /// </summary>
        async private void TimerCall(object state)
        {
            try
            {
                Activity?.RunOnUiThread(() =>
                {
                    progressBar.Visibility = ViewStates.Visible;
                });

                // A query of fewer than two characters skips the network call and only hides the
                // progress bar.
                if (searchView?.Query.Length < 2)
                {
                    Activity?.RunOnUiThread(() =>
                    {
                        progressBar.Visibility = ViewStates.Gone;
                    });

                    return;
                }

                if(Activity==null)
                {
                    return;
                }

                // The token is taken from the current source, so a query change made after this
                // point cancels this request.
                var res = await TflArrivals.SearchBusStops(searchView.Query, ctsSearch.Token);

                Activity?.RunOnUiThread(() =>
                {
                    progressBar.Visibility = ViewStates.Gone;
                
                    // A failed search leaves the suggestion list empty and says so; one cancelled by
                    // a newer query says nothing.
                    if(res.IsSuccess)
                    {
                        // Replaces the click targets and the suggestion text together so that
                        // their indexes stay aligned.
                        searchResults = res
                            .Success.Matches
                            .Select(x => new SearchItem { NaptanId = x.Id, Name = x.Name })
                            .ToList();
                        autoSuggestAdapter.SetItems(searchResults.Select(x => x.Name));
                        autoSuggestAdapter.NotifyDataSetChanged();
                    }
                    else if (!(res.Exception is OperationCanceledException))
                    {
                        Toast.MakeText(LayoutInflater.Context, "An error happened", ToastLength.Short).Show();
                    }
                });

            }
            catch (Exception e)
            {
                Activity?.RunOnUiThread(() =>
                {
                    progressBar.Visibility = ViewStates.Gone;
                });
            }
        }

        /// <summary>
        /// Saves the tapped stop as a favourite and redraws that row with its new flag.
        /// </summary>
        private void ItemImageClick(object sender, int e)
        {
            var item = mAdapter.Items[e];

            FavouritesManager.AddStopPoint(item);
            
            item.IsFavourite = true;

            mAdapter.UpdateItem(item, e);

            Toast.MakeText(LayoutInflater.Context, "Station Added to favourites", ToastLength.Short).Show();
        }

        private void ItemClick(object sender, int e)
        {
            // Makes the next query-text change return early without searching.
            exiting = true;

            var item = mAdapter.Items[e];

            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            BusStopPredictionsFragment list = new BusStopPredictionsFragment();
            // Items in this list carry their id as Id, where the cached stops in
            // SearchPlacesFragment use NaptanId.
            list.SetArguments(item.Id, item.CommonName, item.StopLetter);
            transaction.Replace(Resource.Id.content_frame, list);
            transaction.AddToBackStack(null);
            transaction.Commit();
        }

        /// <summary>
        /// Clears the list, shows progress, awaits the stop's details and then shows its Children,
        /// each flagged if its Id is among the saved favourites. A failure hides progress and shows
        /// a toast. When called from the click handler, the continuation resumes on the UI thread,
        /// so views are touched directly.
        /// </summary>
        public async Task FetchChildren(string naptanId)
        {
            try
            {
                this.mAdapter.SetItems(new List<StopPoint>());
                mRecyclerView.RequestLayout();

                progressBar.Visibility = ViewStates.Visible;

                var parent = await TflArrivals.GetStopPointInfo(naptanId);

                // The await may finish after the fragment has been detached; without an Activity
                // the views are left alone.
                if (Activity == null)
                {
                    return;
                }

                progressBar.Visibility = ViewStates.Gone;
                mRecyclerView.Visibility = ViewStates.Visible;

                // Marks each child as a favourite when its Id is in the stored favourite ids, so
                // the row's image matches the saved state.
                parent.Children.ForEach(x => x.IsFavourite = FavouritesManager.GetFavIds().Contains(x.Id));
                mAdapter.SetItems(parent.Children);
                mRecyclerView.RequestLayout();
            }
            catch (Exception e)
            {
                System.Console.WriteLine("error");
                if (Activity == null)
                {
                    return;
                }

                progressBar.Visibility = ViewStates.Gone;
                Toast.MakeText(Activity, "An error happened", ToastLength.Short).Show();
            }
        }

        void ShowProgress() => progressBar.Visibility = ViewStates.Visible;

        void HideProgress() => progressBar.Visibility = ViewStates.Gone;
    }
}
