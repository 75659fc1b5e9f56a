/*
 * Shows live arrivals for one stop or station and lets the user filter them by line, open a
 * vehicle's or line's route, open a timetable, set a favourite and choose an auto-refresh
 * interval. The host passes the stop through SetArguments, and OnCreateView reads those values
 * back. FetchItems is the central path. It runs when the fragment resumes, on swipe-to-refresh and
 * on each timer tick. It loads rail predictions from DarwinApi or TfL predictions from
 * TflArrivals, groups them by platform into _Items (which the list adapter shares), and rebuilds
 * the line checkboxes. The one-shot timer is stopped while a fetch runs and re-armed when it ends,
 * so refreshes never overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Android.Support.V7.App;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Text;
using Android.Gms.Ads;
using Android.Support.V7.Content.Res;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace BusArrivals.Activities.Fragments
{
    using BusArrivals.Adapters;
    using Infrastructure;
    using Core.Model;
    using ViewModel;
    using Core.Tfl;
    using Core.Tfl.Api;
    using Core.Search;

    /// <summary>
    /// Android support-library fragment. It relies on the hosting activity being a BaseActivity and
    /// on SetArguments having been called before the view is created.
    /// </summary>
    public class BusStopPredictionsFragment : Android.Support.V4.App.Fragment
    {
        private TextView textViewInfo;
        private SwipeRefreshLayout swipeRefreshLayout;
        private StopPredictionsListAdapter listAdapter;
        private ExpandableListView expandableListView;
        private TextView txtDisruption;
        private LinearLayout linearLayoutCheckboxes;

        /// <summary>
        /// Platform groups shown by the expandable list. The same list instance is handed to
        /// StopPredictionsListAdapter, so it is cleared and refilled in place and never replaced,
        /// and NotifyDataSetChanged is called after each change.
        /// </summary>
        private List<Groupped<string, PredictionItemView>> _Items = new List<Groupped<string, PredictionItemView>>();
        /// <summary>
        /// Unfiltered predictions from the last successful fetch. Checkbox filtering and the
        /// timetable dialog both read from it.
        /// </summary>
        private List<PredictionItemView> predictionsList = new List<PredictionItemView>();
        /// <summary>
        /// Tags (line names) of the checkboxes that were ticked before the checkbox row was
        /// rebuilt, so the ticks survive a refresh.
        /// </summary>
        private List<string> checkedTags = new List<string>();
        /// <summary>
        /// One entry per line at the stop. Lines with predictions come first, then lines that have
        /// none (Count 0). The timetable dialog indexes this list by position.
        /// </summary>
        private List<ArrivingLine> _arrivingLines = new List<ArrivingLine>();

        private string _naptam;
        private string _stationName;
        private string _platformName;
        private string _railCrs;

        private PrefManager prefManager;
        /// <summary>
        /// Used as a one-shot timer: Change(interval, -1) schedules a single tick, and Change(-1,
        /// -1) disables it. Each fetch re-arms it.
        /// </summary>
        private Timer refreshTimer;
        /// <summary>
        /// Interval taken from preferences. A value of zero or less means auto-refresh is off and
        /// the timer is never re-armed.
        /// </summary>
        private int refreshTimeoutMiliseconds;

        /// <summary>
        /// Memoised stop details. It stays null while a lookup fails, so the next call tries again.
        /// </summary>
        private CachedStopPoint _CachedStopPoint;
        /// <summary>
        /// Set in OnPause. Timer ticks and async continuations check it so they don't touch views
        /// after the fragment has paused.
        /// </summary>
        private bool isPaused = false;
        /// <summary>
        /// Re-entry guard for FetchItems. It prevents a timer tick and a swipe refresh from running
        /// two fetches at once.
        /// </summary>
        private bool loading;

        /// <summary>
        /// Stores the stop identity in the fragment's Arguments bundle. OnCreateView reads it back
        /// under the same keys, so the keys must stay in sync.
        /// </summary>
        public void SetArguments(string naptamId, string stationName, string platformName, string railCrs = null)
        {
            Bundle b = new Bundle();
            b.PutString("NaptamId", naptamId);
            b.PutString("StationName", stationName);
            b.PutString("PlatformName", platformName);
            // RailCrs is only stored when present. A missing key then reads back as null, which
            // IsRailStation and the fetch logic treat as 'derive it from the naptam'.
            if (!string.IsNullOrEmpty(railCrs))
            {
                b.PutString("RailCrs", railCrs);
            }
            Arguments = b;
        }

        /// <summary>
        /// Rail mode is chosen when a CRS code is known, or else when the naptam starts with "910".
        /// For example, naptam "910XYZ" with no CRS is rail, and a null naptam with no CRS is not
        /// rail.
        /// </summary>
        private bool IsRailStation()
        {
            if(string.IsNullOrEmpty(_railCrs))
            {
                return _naptam?.StartsWith("910") ?? false;
            }
            return true;
        }

        /// <summary>
        /// Inflates the layout, reads the arguments, and wires up the list, its child clicks and
        /// swipe-to-refresh. Data is not loaded here; OnResume starts the first fetch.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            prefManager = new PrefManager(Activity);
            // Use this to return your custom view for this Fragment
            View rootView = inflater.Inflate(Resource.Layout.BusStopPredictionsFragmentLayout, container, false);

            // Lets this fragment contribute the favourite, settings and timetable items through
            // OnCreateOptionsMenu.
            HasOptionsMenu = true;

            expandableListView = rootView.FindViewById<ExpandableListView>(Resource.Id.listView);
            textViewInfo = rootView.FindViewById<TextView>(Resource.Id.txtInfo);
            linearLayoutCheckboxes = rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutCheckboxes);
            txtDisruption = rootView.FindViewById<TextView>(Resource.Id.txtDisruption);
            txtDisruption.Selected = true;

            // Arguments must have been set through SetArguments. If it is null, this line throws
            // before any view is wired.
            _naptam = Arguments.GetString("NaptamId");
            _stationName = Arguments.GetString("StationName");
            _platformName = Arguments.GetString("PlatformName");
            _railCrs = Arguments.GetString("RailCrs");

            ((BaseActivity)Activity).SetSupportActionBarTitle(_stationName, _platformName);

            // The adapter gets the shared _Items list, so later in-place changes plus
            // NotifyDataSetChanged are enough to update the screen.
            listAdapter = new StopPredictionsListAdapter(LayoutInflater, _Items);
            expandableListView.SetAdapter(listAdapter);
            expandableListView.ChildClick += ExpListView_ChildClick;

            swipeRefreshLayout = rootView.FindViewById<SwipeRefreshLayout>(Resource.Id.swipe_container);
            // A pull gesture runs the same fetch as the timer. If a fetch is already running, the
            // loading guard makes this call return at once.
            swipeRefreshLayout.Refresh += async (s, e) => await FetchItems();

            AdView ad = rootView.FindViewById<AdView>(Resource.Id.ad);
            // The ad view in the layout is always hidden by this fragment.
            ad.Visibility = ViewStates.Gone;

            return rootView;
        }

        /// <summary>
        /// Resolves stop details in three steps. It returns the memoised value if there is one.
        /// Otherwise it looks the stop up in the bundled search data, by naptam first and then by
        /// CRS. If that finds nothing, it asks TflArrivals and builds a CachedStopPoint from the
        /// reply.
        /// </summary>
        public async Task<CachedStopPoint> GetStopPointInfoAsync()
        {
            if (_CachedStopPoint != null)
            {
                return _CachedStopPoint;
            }

            CachedStopPoint stopPoint;

            // The naptam takes priority. The CRS lookup only runs when there is no naptam, and
            // with neither value the method returns null without caching anything.
            if (!string.IsNullOrEmpty(_naptam))
            {
                stopPoint = await Searcher.GetCachedStopPointAsync(_naptam, Activity.Assets);
            }
            else if (!string.IsNullOrEmpty(_railCrs))
            {
                stopPoint = await Searcher.GetCachedStopPointCrsAsync(_railCrs, Activity.Assets);
            }
            else
            {
                return null;
            }

            // Network fallback when the local search data has no entry. It looks the stop up with
            // _naptam.
            if (stopPoint == null)
            {
                try
                {
                    var stopPointInfo = await TflArrivals.GetStopPointInfoExact(_naptam);
                    // Copies the API result into the same shape the local search data returns.
                    // Line names are joined with commas into Lines.
                    stopPoint = new CachedStopPoint
                    {
                        NaptanId = stopPointInfo.NaptanId,
                        CommonName = stopPointInfo.CommonName,
                        Lat = stopPointInfo.Lat,
                        Lon = stopPointInfo.Lon,
                        StopLetter = stopPointInfo.StopLetter,
                        StopType = stopPointInfo.StopType,
                        Towards = stopPointInfo.GetTowardsDirection(),
                        Lines = string.Join(",", stopPointInfo.GetLineNames())
                    };
                }
                catch (Exception) { }
            }



            // A null result is also stored, but the null check at the top lets the next call
            // retry.
            _CachedStopPoint = stopPoint;
            return stopPoint;
        }

        /// <summary>
        /// Clears the pause flag before anything else, so the fetch started below is not rejected
        /// by its own isPaused check.
        /// </summary>
        public override void OnResume()
        {
            isPaused = false;
            base.OnResume();

            refreshTimeoutMiliseconds = prefManager.GetBusRefreshtMilisecondsInterval();
            // A timer created without a due time does not fire. It only starts once FetchItems (or
            // the settings dialog) calls Change.
            refreshTimer = new Timer(new TimerCallback(HandleTimerCallback));

            // Started without awaiting. The swipe spinner shows the fetch's progress, and the
            // fetch re-arms the timer when it ends.
            FetchItems();
        }

        /// <summary>
        /// Sets isPaused first so any callback already queued returns early. It then stops and
        /// disposes the timer; OnResume creates a new one.
        /// </summary>
        public override void OnPause()
        {
            isPaused = true;
            try
            {
                // Errors are swallowed here. The settings dialog and FetchItems still call Change
                // on this disposed timer later, and their calls are either wrapped or happen only
                // after OnResume has made a new one.
                refreshTimer.Change(-1, -1);
                refreshTimer.Dispose();
            }
            catch { }
            base.OnPause();
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.busstoppredctionmenu, menu);
            // Timetables are not offered for rail stations, so the item is hidden when
            // IsRailStation is true.
            if (IsRailStation())
            {
                var menuItem = menu.FindItem(Resource.Id.action_timetable);
                menuItem?.SetVisible(false);
            }

            IMenuItem favMenuItem = menu.FindItem(Resource.Id.action_fav);
            // The star icon shows whether the current naptam is in favourites at the time the menu
            // is built.
            if (FavouritesManager.IsFavourite(_naptam))
            {
                favMenuItem.SetIcon(Android.Resource.Drawable.StarBigOn);
            }
            else
            {
                favMenuItem.SetIcon(Android.Resource.Drawable.StarBigOff);
            }

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.action_fav)
            {
                // Toggles the favourite state: a stop that is not a favourite gets added, and one
                // that is gets removed.
                bool isFavourite = FavouritesManager.IsFavourite(_naptam);
                isFavourite = !isFavourite;

                if (isFavourite)
                {
                    // Adding needs the full stop details from TflArrivals, so the blocking .Result
                    // call runs on a background thread. UI work is posted back through
                    // RunOnUiThread.
                    Task.Run(() =>
                    {
                        try
                        {
                            var stopInfo = TflArrivals.GetStopPointInfoExact(_naptam).Result;

                            FavouritesManager.AddStopPoint(stopInfo);

                            // Activity can be null by the time the lookup finishes if the fragment
                            // was detached. The null-conditional call then skips the icon change
                            // and the toast.
                            Activity?.RunOnUiThread(() =>
                            {
                                item.SetIcon(Android.Resource.Drawable.StarBigOn);
                                Toast.MakeText(Activity, "Station " + _stationName + " Added to favourites", ToastLength.Short).Show();
                            });
                        }
                        catch
                        {
                            Activity?.RunOnUiThread(() =>
                            {
                                Toast.MakeText(Activity, "Station " + _stationName + " could not be added to favourites", ToastLength.Short).Show();
                            });
                        }
                    });

                }
                else
                {
                    // Removal needs no network call, so it updates the icon and shows the toast
                    // directly on the UI thread.
                    FavouritesManager.RemoveFavorite(_naptam);
                    item.SetIcon(Android.Resource.Drawable.StarBigOff);
                    Toast.MakeText(Activity, "Station " + _stationName + " Removed from favourites", ToastLength.Short).Show();
                }
                return true;
            }

            if (item.ItemId == Resource.Id.action_settings)
            {
                SetAutoRefreshInteral();
                return true;
            }

            if (item.ItemId == Resource.Id.action_timetable)
            {
                ShowTimetableDialog();
                return true;
            }
            else
            {
                return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// Shows a single-choice dialog of refresh intervals and stores the chosen index in
        /// preferences. The millisecond value is then read back through the same preference mapping
        /// that OnResume uses.
        /// </summary>
        public void SetAutoRefreshInteral()
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
            builder.SetTitle("Bus arrivals auto refresh interval");
            string[] arrayNames = new string[] { "No Refresh", "15 seconds", "30 seconds", "1 minute", "2 minutes" };
            int selected = prefManager.BusRefreshRateIndex;
            // The lambda captures the local variable selected, so only the last tapped choice is
            // saved, and only when OK is pressed. Cancel leaves the preference and the timer
            // unchanged.
            builder.SetSingleChoiceItems(arrayNames, selected, (sender, e) => { selected = e.Which; });
            builder.SetPositiveButton("OK", (sender, e) =>
            {
                prefManager.BusRefreshRateIndex = selected;
                refreshTimeoutMiliseconds = prefManager.GetBusRefreshtMilisecondsInterval();
                // A positive interval schedules the next one-shot tick right away. Zero, as the
                // "No Refresh" choice presumably maps to, stops the timer.
                if (refreshTimeoutMiliseconds > 0)
                {
                    refreshTimer.Change(refreshTimeoutMiliseconds, -1);
                }
                else
                {
                    refreshTimer.Change(-1, -1);
                }
            });
            builder.SetNegativeButton("Cancel", (sender, e) => { });

            builder.Show();
        }

        /// <summary>
        /// Runs on a thread-pool thread when the one-shot timer fires. It does nothing if the
        /// fragment is detached or paused; otherwise it hands the fetch to the UI thread, because
        /// FetchItems touches views.
        /// </summary>
        async void HandleTimerCallback(object state)
        {
            if (this.Activity == null)
            {
                return;
            }
            if (isPaused)
            {
                return;
            }

            Activity.RunOnUiThread(async () =>
            {
                await FetchItems();
            });

        }

        /// <summary>
        /// Snapshots which line checkboxes are ticked, keyed by each box's Tag (the line name).
        /// SetChecked can then re-tick them after it rebuilds the row.
        /// </summary>
        void StoreCheckedTags()
        {
            checkedTags.Clear();
            for (int i = 0; i < linearLayoutCheckboxes.ChildCount; i++)
            {
                if (linearLayoutCheckboxes.GetChildAt(i) is CheckBox checkbox && checkbox.Checked)
                {
                    checkedTags.Add(checkbox.Tag.ToString());
                }
            }
        }

        /// <summary>
        /// Loads predictions, rebuilds the grouped list and the line checkboxes, and for non-rail
        /// stops shows the first disruption. Every exit, including the early returns and
        /// exceptions, goes through finally. That clears loading, stops the spinner and re-arms the
        /// timer when an interval is set.
        /// </summary>
        public async Task FetchItems()
        {
            if (Activity == null || isPaused)
            {
                return;
            }

            // A second call while a fetch is pending returns without touching the spinner or the
            // timer, and the running fetch re-arms the timer.
            if (loading)
            {
                return;
            }

            try
            {
                loading = true;

                swipeRefreshLayout.Refreshing = true;

                // The stop-details task is started before the predictions request so both can run
                // at once. It is awaited later, only where its result is needed.
                var stopPointTask = GetStopPointInfoAsync();

                // Must run before SetChecked below removes the existing checkboxes, or the user's
                // line filter would be lost.
                StoreCheckedTags();

                // Stops the timer so no tick fires during the fetch. Finally schedules the next
                // tick once the fetch is done.
                refreshTimer.Change(-1, -1);

                if (IsRailStation())
                {
                    // When no CRS was passed, it is taken from the stop details, then from the
                    // naptam-to-CRS search. Once found, it is kept in _railCrs for later fetches.
                    if (string.IsNullOrEmpty(_railCrs))
                    {
                        var station = await stopPointTask;
                        _railCrs = station?.Crs;

                        if (string.IsNullOrEmpty(_railCrs))
                        {
                            try
                            {
                                _railCrs = await Searcher.GetCrsFromNaptan(_naptam, Activity.Assets);
                            }
                            catch { }
                        }
                    }

                    DarwinStopPrediction stopPrediciton = null;
                    if (!string.IsNullOrEmpty(_railCrs))
                    {
                        stopPrediciton = await DarwinApi.GetDarwinArrivalsDeparturesAsync(_railCrs);
                    }
                    else
                    {
                        // Without a CRS there is nothing to query. Returning here still runs
                        // finally, so the spinner stops and the timer is re-armed.
                        Toast.MakeText(Activity, "Could not get info for the selected station", ToastLength.Short).Show();
                        return;
                    }
                    // Checked again after the await, because the fragment may have paused or
                    // detached while the request was in flight.
                    if (Activity == null || isPaused)
                        return;

                    if (stopPrediciton != null)
                    {
                        // Maps the rail predictions into the shared PredictionItemView shape that
                        // the adapter and filters use.
                        predictionsList = stopPrediciton.Predictions.Select(x => PredictionItemView.FromDarwin(x)).ToList();
                    }
                    else
                    {
                        Toast.MakeText(Activity, "An error happened. Retry again.", ToastLength.Short).Show();
                        return;
                    }
                }
                else
                {

                    ApiResult<List<Prediction>> apiResult = null;

                    apiResult = await TflArrivals.GetPredictionAtStop(_naptam);


                    if (Activity == null || isPaused)
                        return;

                    // On a failed result, predictionsList keeps the previous data and only a toast
                    // is shown.
                    if (apiResult.IsSuccess)
                    {
                        predictionsList = apiResult.Success.Select(x => PredictionItemView.FromTfl(x)).ToList();
                    }
                    else
                    {
                        Toast.MakeText(Activity, "An error happened. Retry again.", ToastLength.Short).Show();
                        return;
                    }
                }

                // Uses the first prediction that has a Towards value. With no such prediction, the
                // text is just "Towards: ".
                textViewInfo.Text = "Towards: " + (predictionsList.FirstOrDefault(x => !string.IsNullOrEmpty(x.Towards)))?.Towards;

                _Items.Clear();
                // Groups by platform name in order of first appearance. For example, predictions
                // on platforms A, B, A give two groups, A (two items) and B (one item).
                _Items.AddRange(predictionsList.GroupBy(x => x.PlatformName).Select(x => new Groupped<string, PredictionItemView> { Key = x.Key, Elements = x.ToList() }));

                listAdapter.NotifyDataSetChanged();

                // Every group is expanded after each refresh, so the list never shows collapsed
                // platforms.
                for (int i = 0; i < listAdapter.GroupCount; i++)
                    expandableListView.ExpandGroup(i);

                _arrivingLines = predictionsList.GroupBy(x => x.LineName).Select(c => new ArrivingLine { LineName = c.Key, LineId = c.First().LineId, Count = c.Count() }).ToList();
                if (!IsRailStation())
                {
                    // For bus-type stops, lines that serve the stop but have no current
                    // predictions are added with Count 0. SetChecked renders those differently and
                    // opens a route prompt for them instead of filtering.
                    var stopPoint = await stopPointTask;
                    var distincsLines = predictionsList.GroupBy(x => x.LineName).Select(x => x.Key).ToList();
                    List<string> linesAtStop = stopPoint?.GetLineNames()?.Where(x => !distincsLines.Contains(x))?.ToList();
                    if (linesAtStop != null && linesAtStop.Any())
                    {
                        _arrivingLines.AddRange(linesAtStop.Select(x => new ArrivingLine { LineName = x, LineId = Infrastructure.Utilities.LineNameToLineId(x), Count = 0 }));
                    }
                }




                // Rebuilds the checkbox row. Restoring the saved ticks fires CheckedChange, which
                // re-applies the filter to the freshly filled _Items.
                SetChecked(_arrivingLines);





                // Disruption info is only fetched for non-rail stops.
                if (!IsRailStation())
                {
                    var disruption = await Core.Tfl.TflArrivals.DisruptionForStop(_naptam);
                    if (Activity == null || isPaused)
                        return;

                    // Only the first disruption's description is shown. A successful empty result
                    // hides the banner, and a failed request leaves it as it was.
                    if (disruption.IsSuccess && disruption.Success.Count > 0)
                    {
                        txtDisruption.Text = disruption.Success[0].Description;
                        txtDisruption.Visibility = ViewStates.Visible;
                    }
                    else if (disruption.IsSuccess)
                    {
                        txtDisruption.Visibility = ViewStates.Gone;
                    }
                }

            }
            catch (Exception e)
            {
                // Any failure is written to the console and nothing is shown to the user. The
                // finally block still resets the loading state.
                System.Console.WriteLine(e);
            }
            finally
            {
                loading = false;
                // The spinner and timer are left alone once the fragment has paused or detached.
                // OnResume starts a new timer and fetch.
                if (Activity != null && !isPaused)
                {
                    swipeRefreshLayout.Refreshing = false;
                    if (refreshTimeoutMiliseconds > 0)
                    {
                        try
                        {
                            refreshTimer.Change(refreshTimeoutMiliseconds, -1);
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the checkbox row with one box per line. Lines with arrivals filter the list
        /// when toggled. Lines without arrivals act as buttons that offer to open the route.
        /// Afterwards, the ticks saved by StoreCheckedTags are restored.
        /// </summary>
        private void SetChecked(List<ArrivingLine> lineNames)
        {
            linearLayoutCheckboxes.RemoveAllViews();
            List<CheckBox> checkBoxes = new List<CheckBox>();

            foreach (var arrivingLine in lineNames)
            {

                var checkbox = new CheckBox(Context);
                // The handler is chosen by whether the line has predictions, so a Count-0 line can
                // never take part in the filter.
                if (arrivingLine.Count > 0)
                {
                    checkbox.CheckedChange += CheckBoxAll_CheckedChange;
                }
                else
                {
                    checkbox.Click += EmptyCheckBox_Click;
                }

                checkbox.Gravity = GravityFlags.Center;
                // The tag holds the line name. StoreCheckedTags, the filter and the route prompt
                // all match lines by this tag.
                checkbox.Tag = arrivingLine.LineName;

                if (arrivingLine.Count > 0)
                {
                    // The count is appended to the line name and styled as a small grey subscript.
                    // For example, LineName "73" and Count 12 give txt "7312", length 2, and the
                    // spans cover characters 2 to 4.
                    int lenth = arrivingLine.Count.ToString().Length;
                    string txt = arrivingLine.LineName + arrivingLine.Count.ToString();
                    SpannableStringBuilder text = new SpannableStringBuilder(txt);

                    Android.Text.Style.RelativeSizeSpan smallerText = new Android.Text.Style.RelativeSizeSpan(0.7f);
                    text.SetSpan(smallerText, txt.Length - lenth, txt.Length, SpanTypes.ExclusiveExclusive);
                    text.SetSpan(new Android.Text.Style.SubscriptSpan(), txt.Length - lenth, txt.Length, SpanTypes.ExclusiveExclusive);
                    text.SetSpan(new Android.Text.Style.ForegroundColorSpan(Color.LightGray), txt.Length - lenth, txt.Length, SpanTypes.ExclusiveExclusive);
                    checkbox.TextFormatted = text;
                    checkbox.SetTextColor(Color.White);
                }
                else
                {
                    checkbox.Text = arrivingLine.LineName;
                    checkbox.SetTextColor(Color.LightGray);
                }
                // An empty StateListDrawable removes the standard checkbox mark, so the checked
                // state shows only through the background resource.
                checkbox.SetButtonDrawable(new StateListDrawable());
                checkbox.SetBackgroundResource(Resource.Drawable.checkbox_background);
                checkbox.SetTextSize(Android.Util.ComplexUnitType.Dip, 16);
                checkbox.SetTypeface(null, TypefaceStyle.Bold);
                checkbox.SetPadding(10, 0, 10, 0);
                linearLayoutCheckboxes.AddView(checkbox);

                checkBoxes.Add(checkbox);
            }

            if (checkedTags.Any())
            {
                foreach (var checkBox in checkBoxes)
                {
                    if (checkedTags.Contains(checkBox.Tag.ToString()))
                    {
                        // Setting Checked here fires CheckBoxAll_CheckedChange for each restored
                        // box, so the filter is re-applied once per restored tick.
                        checkBox.Checked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Handles taps on lines with no predictions. It undoes the toggle the tap caused, then
        /// offers to open that line's route.
        /// </summary>
        private void EmptyCheckBox_Click(object sender, EventArgs e)
        {
            CheckBox checkbox = sender as CheckBox;
            checkbox.Checked = false;
            string lineName = checkbox.Tag.ToString();

            new AlertDialog.Builder(Activity)
                .SetTitle("No Arrivals '" + lineName + "'")
                .SetMessage("It seems there are no arrivals for the line " + lineName + " in next 30 minutes. Do you want to view the route of this line?")
                .SetPositiveButton("View Route", (obj, ev) =>
                {
                    // The line id is derived from the name, because Count-0 entries only carry the
                    // names listed for the stop.
                    string lineId = Utilities.LineNameToLineId(lineName);
                    BusLineFragment newFrag = BusLineFragment.NewIstance(new LineBundle
                    {
                        Direction = "all",
                        TflLineId = lineId,
                        LineName = checkbox.Tag.ToString()
                    }, null);
                    var ft = FragmentManager.BeginTransaction();
                    // Id is this fragment's id, which Android sets to its container's view id. The
                    // route fragment takes this fragment's place, and the back stack entry lets
                    // Back return here.
                    ft.Replace(Id, newFrag);
                    ft.AddToBackStack(null);
                    ft.Commit();
                })
                .SetNegativeButton("CANCEL", (obj, ev) => { })
                .Show();
        }

        /// <summary>
        /// Lets the user pick one of the lines in _arrivingLines and opens its timetable. The
        /// dialog layout changes when any prediction looks like a non-bus line.
        /// </summary>
        private void ShowTimetableDialog()
        {
            var items = _arrivingLines;
            if (items.Count == 0)
            {
                new AlertDialog.Builder(Activity)
                    .SetTitle("Timetable [" + _stationName + "]")
                    .SetMessage("There are no lines to show timetable")
                    .SetPositiveButton("OK", (o, e) => { }).Show();
                return;
            }
            // Treated as non-bus when a line is named DLR (compared case-insensitively) or has a
            // name longer than four characters. For example, "Victoria" has eight characters and
            // counts as non-bus, while "N73" does not.
            bool isNotBus = predictionsList.Any(x => x.LineName.ToUpper() == "DLR".ToUpper() || x.LineName.Length > 4);

            var builder = new AlertDialog.Builder(Activity)
                .SetTitle("Timetable")
                .SetMessage("Select a line to see the timetable")
                .SetPositiveButton("CANCEL", (obj, ev) => { });
            View view = LayoutInflater.Inflate(Resource.Layout.TimetableLinesDialogLayout, null);
            builder.SetView(view);

            Android.Support.V7.Widget.RecyclerView linesView = view.FindViewById<Android.Support.V7.Widget.RecyclerView>(Resource.Id.recyclerView);
            // Short bus numbers are shown in a four-column grid. Non-bus lines get one column,
            // which fits their longer names.
            Android.Support.V7.Widget.GridLayoutManager layoutManager = new Android.Support.V7.Widget.GridLayoutManager(Activity, 4);
            if (isNotBus)
            {
                layoutManager = new Android.Support.V7.Widget.GridLayoutManager(Activity, 1);
            }
            linesView.SetLayoutManager(layoutManager);
            TimetableLinesAdapter mAdapter = new TimetableLinesAdapter();

            // The dialog is created before the click handler is attached, so the handler can
            // dismiss it.
            var dialog = builder.Create();

            if (isNotBus)
            {
                LinearLayout directionLayout = view.FindViewById<LinearLayout>(Resource.Id.DirectionControl);
                directionLayout.Visibility = ViewStates.Visible;
            }
            Spinner spinner = view.FindViewById<Spinner>(Resource.Id.spinnerDirection);
            mAdapter.ItemClick += (obj, position) =>
            {
                dialog.Dismiss();
                var tiemtableBundle = new TimetableFragment.TimetableBundle
                {
                    LineId = items[position].LineId,
                    LineName = items[position].LineName,
                    StationName = _stationName,
                    NaptanId = _naptam,
                    StopLetter = _platformName
                };
                if (isNotBus)
                {
                    // Only non-bus timetables get a direction: the spinner's first entry (id 0)
                    // means inbound, and any other entry means outbound.
                    tiemtableBundle.Direction = spinner.SelectedItemId == 0 ? "inbound" : "outbound";
                }
                TimetableFragment newFrag = TimetableFragment.NewIstance(tiemtableBundle, null);
                var ft = FragmentManager.BeginTransaction();
                ft.Replace(Id, newFrag);
                ft.AddToBackStack(null);
                ft.Commit();
            };

            linesView.SetAdapter(mAdapter);
            // The adapter items keep the order of _arrivingLines, so the clicked position indexes
            // the right entry in items.
            mAdapter.SetItems(items.Select(x => new TimetableLine { NameId = x.LineId, Name = x.LineName }).ToList());
            dialog.Show();
        }

        /// <summary>
        /// Rebuilds _Items from predictionsList after any filter checkbox changes. When every box
        /// is ticked or none is, all predictions are shown; otherwise only the ticked lines are
        /// shown.
        /// </summary>
        private void CheckBoxAll_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            List<CheckBox> checkBoxes = new List<CheckBox>();
            for (int i = 0; i < linearLayoutCheckboxes.ChildCount; i++)
            {
                if (linearLayoutCheckboxes.GetChildAt(i) is CheckBox check)
                {
                    checkBoxes.Add(check);
                }
            }

            var itemsToDispaly = new List<PredictionItemView>();


            // A row with only Count-0 boxes, or with no boxes at all, also lands here, because
            // those boxes are never ticked.
            if (checkBoxes.All(x => x.Checked) || checkBoxes.All(x => !x.Checked))
            {
                itemsToDispaly.AddRange(predictionsList);
            }
            else
            {
                foreach (var item in predictionsList)
                {
                    // Each prediction's line has a checkbox, because SetChecked built the row from
                    // lines grouped out of this same predictionsList.
                    if (checkBoxes.First(x => x.Tag.ToString() == item.LineName).Checked)
                    {
                        itemsToDispaly.Add(item);
                    }
                }
            }


            _Items.Clear();
            _Items.AddRange(itemsToDispaly.GroupBy(x => x.PlatformName).Select(x => new Groupped<string, PredictionItemView> { Key = x.Key, Elements = x.ToList() }));

            listAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Opens the clicked vehicle's or service's line view. It reads from _Items, the filtered
        /// groups the adapter shows, so the group and child positions match what is on screen.
        /// </summary>
        private void ExpListView_ChildClick(object sender, ExpandableListView.ChildClickEventArgs e)
        {
            var item = _Items[e.GroupPosition].Elements[e.ChildPosition];
            var bundle = new LineBundle
            {
                Direction = item.Direction,
                TflLineId = IsRailStation() ? Searcher.GetTflLineFromDarwin(item.LineId) : item.LineId,
                LineName = item.LineName,
                Towards = item.Towards,
                TransportMode = item.ModeName,
                VehicleId = item.VehicleId,
                RailServiceId = item.DarwinServiceId
            };
            BusLineFragment newFrag = BusLineFragment.NewIstance(bundle, item.VehicleId);
            var ft = FragmentManager.BeginTransaction();
            ft.Replace(Id, newFrag);
            ft.AddToBackStack(null);
            ft.Commit();
        }

        /// <summary>
        /// Per-line summary used by the checkbox row and the timetable dialog. A Count of 0 marks a
        /// line that serves the stop but has no current predictions.
        /// </summary>
        private class ArrivingLine
        {
            public string LineName { get; set; }
            public string LineId { get; set; }
            public int Count { get; set; }
        }

        /// <summary>
        /// Expandable list adapter that draws one platform group per header and one prediction per
        /// child. Rail items use the train layout; every other mode uses the bus layout.
        /// </summary>
        public class StopPredictionsListAdapter : ExpandableListAdapterGeneric<string, PredictionItemView>
        {
            public StopPredictionsListAdapter(LayoutInflater layoutInflater, IList<Groupped<string, PredictionItemView>> groups) : base(layoutInflater, groups)
            {
            }

            /// <summary>
            /// The layout is chosen only when convertView is null. After that, the fields are
            /// filled according to the item's transport mode.
            /// </summary>
            protected override View GetTheChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
            {
                View result = convertView;

                var item = _Groups[groupPosition].Elements[childPosition];
                if (convertView == null)
                {
                    if (item.TransportMode == TransportMode.NationalRail)
                    {
                        result = _LayoutInflater.Inflate(Resource.Layout.TrainListItemLayout, null);
                    }
                    else
                    {
                        result = _LayoutInflater.Inflate(Resource.Layout.BusListItemLayout, null);
                    }
                }

                // Bus items show the number, destination and due time. Tube and Overground items
                // blank the number, show the line name and the destination, and set the line
                // image.
                if (item.TransportMode != TransportMode.NationalRail)
                {
                    var viewLineID = result.FindViewById<ImageView>(Resource.Id.prefdepart_img_arrows_loco);
                    var viewLineName = result.FindViewById<TextView>(Resource.Id.prefdepart_txtview_number);
                    var viewTowards = result.FindViewById<TextView>(Resource.Id.prefdepart_txtview_serviceinfo);
                    var viewDue = result.FindViewById<TextView>(Resource.Id.txtTime);
                    var viewEst = result.FindViewById<TextView>(Resource.Id.txtLocation);

                    viewLineName.SetTextColor(new Color(Android.Support.V4.Content.ContextCompat.GetColor(_LayoutInflater.Context, Resource.Color.material_blue_A100)));

                    if (item.TransportMode == TransportMode.Bus)
                    {
                        viewLineName.Text = item.LineName;
                        viewTowards.Text = item.DestinationName;
                        viewDue.Text = item.GetDue();
                        viewEst.Text = "Estimated " + item.GetEstimated();
                    }
                    else if (item.TransportMode == TransportMode.Tube)
                    {
                        viewLineName.Text = "";
                        viewTowards.Text = item.LineName;
                        viewDue.Text = item.DestinationName;
                        viewEst.Text = "Estimated " + item.GetEstimated();

                        var imageId = TubeResourceMappings.GetImageResourceId(item.LineId);
                        // A resource id of 0 means no image is mapped for this line, and the
                        // background is left unchanged.
                        if (imageId != 0)
                        {
                            viewLineID.Background = AppCompatResources.GetDrawable(_LayoutInflater.Context, imageId);
                        }
                    }
                    else if (item.TransportMode == TransportMode.Overground)
                    {
                        viewLineName.Text = "";
                        viewTowards.Text = item.LineName;
                        viewDue.Text = item.DestinationName;
                        viewEst.Text = "Estimated " + item.GetEstimated();

                        var imageId = TubeResourceMappings.GetImageResourceId(item.LineId);
                        if (imageId != 0)
                        {
                            viewLineID.Background = AppCompatResources.GetDrawable(_LayoutInflater.Context, imageId);
                        }

                    }
                }
                else if (item.TransportMode == TransportMode.NationalRail)
                {
                    var viewLineName = result.FindViewById<TextView>(Resource.Id.txtLaneRail);
                    var viewToward = result.FindViewById<TextView>(Resource.Id.txtDestinationRail);
                    var viewDue = result.FindViewById<TextView>(Resource.Id.txtDueRail);
                    var viewEst = result.FindViewById<TextView>(Resource.Id.txtEstRail);
                    var txtPlat = result.FindViewById<TextView>(Resource.Id.txtPlatRail);

                    viewLineName.Text = item.LineName;
                    viewToward.Text = item.DestinationName;
                    // For rail items, the estimated field shows DarwinStd and the due field shows
                    // DarwinSta, as mapped from the rail prediction.
                    viewEst.Text = item.DarwinStd;
                    viewDue.Text = item.DarwinSta;
                    txtPlat.Text = item.PlatformRail;
                }

                return result;
            }

            protected override View GetTheGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
            {
                // With one group or none, each header is replaced by an empty FrameLayout, so a
                // single platform shows no header row.
                if (GroupCount <= 1)
                {
                    return new FrameLayout(_LayoutInflater.Context);
                }
                var result = _LayoutInflater.Inflate(Resource.Layout.ListCellStationsGroupLayout, null);

                TextView title = result.FindViewById<TextView>(Resource.Id.list_header);
                title.Text = _Groups[groupPosition].Key;

                return result;
            }
        }
    }
}
