/*
 * Shows the planned journeys between a start and an end place held in a JourneyModel, which
 * arrives as JSON in the fragment's arguments and is parsed in OnCreate. OnCreateView finds the
 * views, builds the adapter and attaches handlers. OnStart, swipe-to-refresh and the swap button
 * all call FetchResults, which queries TflArrivals and hands the journeys to the adapter on the UI
 * thread. The loading flag is shared by these callers so that only one fetch runs at a time.
 * Tapping a journey opens a details fragment on top of the list, while the settings menu item
 * replaces the list.
 */
using System;
using System.Threading.Tasks;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using BusArrivals.Adapters;
using BusArrivals.Core.Tfl;

namespace BusArrivals.Activities.Fragments
{
    public class JourneyPlannerListFragment : Fragment
    {
        private JourneysAdapter journeysAdapter;
        private RecyclerView recyclerView;
        private ImageView imgBtnSwitch;
        private TextView textViewFrom;
        private TextView textViewTo;
        private SwipeRefreshLayout swipeRefreshLayout;

        /// <summary>
        /// Parsed once in OnCreate and then changed in place by the swap button, so it can differ
        /// from the JSON still held in Arguments.
        /// </summary>
        private JourneyModel _journeyModel;

        const int IntentCodeFrom = 12345;
        const int IntentCodeTo = 54321;

        /// <summary>
        /// Set at the start of FetchResults and cleared in its finally block. This lets a refresh
        /// request that arrives mid-fetch be dropped.
        /// </summary>
        private bool loading;

        /// <summary>
        /// Stores the model as JSON under "JOURNEY_MODEL", the same key OnCreate reads, so the two
        /// strings must stay identical.
        /// </summary>
        public static JourneyPlannerListFragment NewInstance(JourneyModel journeyModel)
        {
            var bundle = new Bundle();
            var serialize = journeyModel.ToJson();
            bundle.PutString("JOURNEY_MODEL", serialize);
            var myfragment = new JourneyPlannerListFragment();
            myfragment.Arguments = bundle;
            return myfragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            // Relies on Arguments set by NewInstance; a fragment built with the bare constructor
            // has no Arguments and fails here.
            var serialize = Arguments.GetString("JOURNEY_MODEL");
            _journeyModel = JourneyModel.FromJson(serialize);
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            ((BaseActivity)Activity).SetSupportActionBarTitle("Journey Planner", "");
            HasOptionsMenu = true;
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            var view = inflater.Inflate(Resource.Layout.fragment_journey_plannter_list, container, false);

            swipeRefreshLayout = view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayout);
            imgBtnSwitch = view.FindViewById<ImageView>(Resource.Id.imgBtnSwitch);
            textViewFrom = view.FindViewById<TextView>(Resource.Id.textViewFrom);
            textViewTo = view.FindViewById<TextView>(Resource.Id.textViewTo);

            textViewFrom.Click += TextViewFrom_Click;
            textViewTo.Click += TextViewTo_Click;
            imgBtnSwitch.Click += ImgBtnSwitch_Click;

            // The adapter must exist before any fetch, since FetchResults writes to it; OnStart
            // runs after OnCreateView, so that order holds.
            SetupRecyclerList(view);

            // The guard keeps Places from being initialised again when this view is rebuilt, for
            // example on return from the settings screen.
            if (!Google.Places.PlacesApi.IsInitialized)
            {
                Google.Places.PlacesApi.Initialize(Activity, "YOUR_GOOGLE_PLACES_API_KEY");
            }

            // Needs textViewFrom and textViewTo, which were found above.
            RefreshUi();

            swipeRefreshLayout.Refresh += async (s, e) => { await FetchResults(); };

            return view;
        }

        public override void OnStart()
        {
            base.OnStart();
            // FetchResults runs on a pool thread here, which is why every view change inside it
            // goes through RunOnUiThread.
            Task.Run(() => FetchResults());
        }

        private async Task FetchResults()
        {
            // Overlapping calls return at once rather than queue. For example, a swipe during the
            // OnStart fetch does nothing, and the spinner is cleared by that first fetch's finally
            // block.
            if (loading)
                return;

            try
            {
                loading = true;

                // Activity is checked for null at each use because the fragment may detach while
                // the request is awaited.
                Activity?.RunOnUiThread(() =>
                {
                    swipeRefreshLayout.Refreshing = true;
                });

                var modes = JourneySettingsFragment.GetJourneyModes(Activity);

                // Locations are read at call time, so a fetch started by the swap button already
                // uses the reversed direction.
                var startLoc = _journeyModel.StartLocation;
                var endLoc = _journeyModel.EndLocation;

                var res = await BusArrivals.Core.Tfl.TflArrivals.GetJourneyPlanner(startLoc.Latitude, startLoc.Longitude, endLoc.Latitude, endLoc.Longitude, modes);

                // A failed result leaves the list showing whatever it held before, and says so.
                if (res.IsSuccess && Activity != null)
                {
                    Activity.RunOnUiThread(
                    () =>
                    {
                        journeysAdapter.SetItems(res.Success.Journeys);
                    });
                }
                else if (!res.IsSuccess)
                {
                    Activity?.RunOnUiThread(() => Toast.MakeText(Activity, "An error happened", ToastLength.Short).Show());
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs after success, failure and exceptions alike, so the flag and the spinner
                // are always reset.
                loading = false;
                Activity?.RunOnUiThread(() =>
                {
                    swipeRefreshLayout.Refreshing = false;
                });
            }
        }

        void SetupRecyclerList(View view)
        {
            journeysAdapter = new JourneysAdapter();

            recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerView);

            recyclerView.SetLayoutManager(new LinearLayoutManager(Activity));

            // Plug the adapter into the RecyclerView
            recyclerView.SetAdapter(journeysAdapter);

            // The handler receives the clicked position, which Adapter_ItemClick uses to index
            // journeysAdapter.Items.
            journeysAdapter.ItemClick += Adapter_ItemClick;
        }

        private void TextViewTo_Click(object sender, EventArgs e)
        {
            LaunchIntent(IntentCodeTo, textViewTo.Text);
        }

        private void TextViewFrom_Click(object sender, EventArgs e)
        {
            LaunchIntent(IntentCodeFrom, textViewFrom.Text);
        }

        private void LaunchIntent(int res, string query)
        {
            StartActivity(new Android.Content.Intent(Context, typeof(SearchActivity)));
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.menu_journey_planner, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.action_settings:
                    // Replace removes the list's view; going back rebuilds it through
                    // OnCreateView, and OnStart fetches again.
                    var fragment = new JourneySettingsFragment();
                    FragmentTransaction ftransaction = FragmentManager.BeginTransaction();
                    ftransaction.Replace(Resource.Id.container, fragment);
                    ftransaction.AddToBackStack(null);
                    ftransaction.Commit();
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public void RefreshUi()
        {
            textViewFrom.Text = _journeyModel.StartName;
            textViewTo.Text = _journeyModel.EndName;
        }

        void ImgBtnSwitch_Click(object sender, EventArgs e)
        {
            // The temporaries are needed because the start fields are overwritten first. For
            // example, From "A" To "B" becomes From "B" To "A", then the labels are refreshed and
            // the list refetched.
            var startName = _journeyModel.StartName;
            var startLocation = _journeyModel.StartLocation;
            _journeyModel.StartName = _journeyModel.EndName;
            _journeyModel.StartLocation = _journeyModel.EndLocation;
            _journeyModel.EndName = startName;
            _journeyModel.EndLocation = startLocation;
            RefreshUi();
            Task.Run(() => FetchResults());
        }

        void Adapter_ItemClick(object sender, int e)
        {
            // e is the adapter position, so Items must still hold the list the user tapped.
            var journey = journeysAdapter.Items[e];

            var detailsFragment = JourneyPlannerDetailsFragment.NewInstance(journey, _journeyModel.StartName, _journeyModel.EndName);
            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            // Add, not Replace, keeps the list fragment and its results underneath, so back
            // returns to them.
            transaction.Add(Resource.Id.container, detailsFragment);
            transaction.AddToBackStack(null);
            transaction.Commit();
        }

        private void setProgressDialog()
        {
            // SetPadding takes pixels, so this is 30 px on every side, not density-scaled.
            int padding = 30;
            var layout = new LinearLayout(Activity);
            layout.Orientation = Orientation.Horizontal;
            layout.SetPadding(padding, padding, padding, padding);
            layout.SetGravity(GravityFlags.Center);
            var layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            layoutParams.Gravity = GravityFlags.Center;
            layout.LayoutParameters = layoutParams;

            var progressBar = new ProgressBar(Activity);
            progressBar.Indeterminate = true;
            progressBar.SetPadding(0, 0, padding, 0);
            // The same params object is used by both the outer layout and the progress bar.
            progressBar.LayoutParameters = layoutParams;

            // The text view gets its own params object rather than sharing the one above.
            layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            layoutParams.Gravity = GravityFlags.Center;
            var textView = new TextView(Activity);
            textView.Text = "Loading ...";
            textView.TextSize = 20f;
            textView.LayoutParameters = layoutParams;

            layout.AddView(progressBar);
            layout.AddView(textView);

            var builder = new Android.Support.V7.App.AlertDialog.Builder(Activity);
            builder.SetCancelable(true);
            builder.SetView(layout);

            var dialog = builder.Create();
            dialog.Show();
            var window = dialog.Window;
            if (window != null)
            {
                // The current attributes are copied first so that only the width and height
                // change, after the dialog has been shown.
                var windowParams = new WindowManagerLayoutParams();
                windowParams.CopyFrom(dialog.Window.Attributes);
                windowParams.Width = ViewGroup.LayoutParams.WrapContent;
                windowParams.Height = ViewGroup.LayoutParams.WrapContent;
                dialog.Window.Attributes = windowParams;
            }
        }
    }
}
