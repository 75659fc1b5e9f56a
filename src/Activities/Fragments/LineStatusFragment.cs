/*
 * Shows transport line statuses in an expandable list grouped by status group. A spinner picks
 * Now, the coming weekend or a chosen day, pull-to-refresh repeats the request, and a search box
 * filters by line name. Every request goes through FetchItems, which clears the list, awaits
 * TflArrivals.GetLinesStatus and caches the lines; RefreshExpandListView then filters, groups and
 * sorts them into one list that the fragment and its nested adapter share. Each handler cancels
 * the previous CancellationTokenSource before starting a new one, so a response overtaken by a
 * newer choice is dropped. Tapping a line opens a BusLineFragment for it.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using System.Linq;
using Android.Support.V7.Content.Res;
using BusArrivals.Components;
using Android.Gms.Ads;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Android.App;
using BusArrivals.Core.Model;
using BusArrivals.Core.Tfl;
using Android.Support.V4.Widget;
using Fragment = Android.Support.V4.App.Fragment;
using SearchView = Android.Support.V7.Widget.SearchView;

namespace BusArrivals.Activities.Fragments
{
    public class LineStatusFragment : Fragment
    {
        private CustomExpandableListAdapter customAdapter;
        private SwipeRefreshLayout swipeRefreshLayout;
        private ExpandableListView expandableListView;
        private SearchView searchView;
        /// <summary>
        /// The adapter is built around this same list instance, so it is only cleared and refilled,
        /// never reassigned; a new list would leave the adapter showing the old one.
        /// </summary>
        private List<GrouppedLineStatus> grouppedLineStatuses = new List<GrouppedLineStatus>();
        private NdSpinner spinnerStatusDate;

        /// <summary>
        /// Starts one day in the past so the first spinner selection is always more than 500 ms
        /// after it and passes the debounce check.
        /// </summary>
        private DateTime lastTimeSelected = DateTime.Now.AddDays(-1);
        /// <summary>
        /// Holds the source of the newest request; FetchItems compares its own token against this
        /// one's to tell whether a newer request has begun.
        /// </summary>
        private CancellationTokenSource cts;
        /// <summary>
        /// The range of the current spinner choice, reused by pull-to-refresh so a refresh keeps
        /// showing the same period.
        /// </summary>
        private DateTime? StartDate = null;
        private DateTime? EndDate = null;

        private bool loading;
        /// <summary>
        /// The last successful result, kept unfiltered so a search change can regroup it without a
        /// new request; null until the first fetch succeeds.
        /// </summary>
        private List<Line> statusResults;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_lines_status, container, false);

            (Activity as BaseActivity).SetSupportActionBarTitle("Status", "");

            expandableListView = view.FindViewById<ExpandableListView>(Resource.Id.expandableListView);
            customAdapter = new CustomExpandableListAdapter(this.LayoutInflater, this.grouppedLineStatuses);
            expandableListView.SetAdapter(customAdapter);

            expandableListView.GroupClick += ExpandableListView_GroupClick;
            expandableListView.ChildClick += ExpandableListView_ChildClick;

            spinnerStatusDate = view.FindViewById<NdSpinner>(Resource.Id.spinnerStatusDate);

            spinnerStatusDate.ItemSelected += SpinnerStatusDate_ItemSelected;
            // The handler reads positions 0, 1 and 2 as these three entries, so their order
            // matters.
            spinnerStatusDate.Adapter = new ArrayAdapter<string>(Activity, Android.Resource.Layout.SimpleSpinnerDropDownItem, new string[] {
            "Now",
            "Weekend",
            "Date"
            });

            swipeRefreshLayout = view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipe_refresh_layout);
            swipeRefreshLayout.Refresh += SwipeRefreshLayout_Refresh;

            searchView = view.FindViewById<SearchView>(Resource.Id.searchView);
            searchView.QueryTextChange += SearchView_QueryTextChange;

            var adView = view.FindViewById<AdView>(Resource.Id.adView);
            adView.Visibility = ViewStates.Gone;

            return view;
        }

        /// <summary>
        /// Repeats the request with the stored range after cancelling any fetch still running.
        /// </summary>
        private async void SwipeRefreshLayout_Refresh(object sender, EventArgs e)
        {
            if (cts != null)
            {
                cts.Cancel();
            }

            cts = new CancellationTokenSource();

            await FetchItems(cts.Token, StartDate, EndDate);
        }

        private async void SpinnerStatusDate_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var previousTimeSelected = lastTimeSelected;
            lastTimeSelected = DateTime.Now;

            // Selections within 500 ms of the previous one are ignored, but the timestamp is still
            // updated, so a quick run of selections keeps being dropped.
            if ((lastTimeSelected - previousTimeSelected).TotalMilliseconds < 500.0)
                return;

            // Cancelling before the branches means even the Date choice stops the running fetch
            // while its dialog is open.
            if (cts != null)
            {
                cts.Cancel();
            }

            if (e.Position == 0)
            {
                // "Now" clears StartDate and EndDate; "Weekend" and "Date" keep the range they
                // fetch there. Only the values stored in these fields get passed to the refresh.
                StartDate = EndDate = null;
                cts = new CancellationTokenSource();
                await FetchItems(cts.Token);
            }
            else if (e.Position == 1)
            {
                cts = new CancellationTokenSource();

                // Days are counted from Monday (0) to Sunday (6), so 5 - day lands on this week's
                // Saturday. For example, Wednesday (2) gives AddDays(3), which is Saturday. On
                // Saturday it gives today and on Sunday yesterday. The range runs from that date
                // to the Monday after it, so it holds the whole weekend.
                var currentDayOfWeek = ((int)DateTime.Now.DayOfWeek + 6) % 7;
                var saturdayDate = DateTime.Now.AddDays(5 - currentDayOfWeek).Date;
                StartDate = saturdayDate;
                EndDate = saturdayDate.AddDays(2);

                await FetchItems(cts.Token, StartDate, EndDate);
            }
            else if (e.Position == 2)
            {
                var currentTime = DateTime.Now;
                // Android's date picker takes zero-based months, hence Month - 1.
                var datePicker = new DatePickerDialog(Activity, OnDateSet, currentTime.Year, currentTime.Month - 1, currentTime.Day);
                // MinDate is in milliseconds since the Unix epoch, so the time elapsed since
                // 1970-01-01 is converted to milliseconds and lowered by a fixed amount; days
                // before that bound cannot be picked.
                datePicker.DatePicker.MinDate = (long)(DateTime.Now - new DateTime(1970, 1, 1)).TotalMilliseconds - 21600000;
                datePicker.Show();
            }
        }

        private async void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            if (cts != null)
            {
                cts.Cancel();
            }

            cts = new CancellationTokenSource();
            // A picked day becomes a one-day range, from e.Date to the day after.
            StartDate = e.Date;
            EndDate = e.Date.AddDays(1);
            await FetchItems(cts.Token, StartDate, EndDate);
        }

        private void SearchView_QueryTextChange(object sender, SearchView.QueryTextChangeEventArgs e)
        {
            // Regroups the cached statusResults, so typing filters locally without a network
            // request.
            RefreshExpandListView();
        }

        private void ExpandableListView_ChildClick(object sender, ExpandableListView.ChildClickEventArgs e)
        {
            // Positions index grouppedLineStatuses directly, which matches what the adapter shows
            // because both use the same list.
            var item = grouppedLineStatuses[e.GroupPosition].Lines[e.ChildPosition];

            var fragment = BusLineFragment.NewIstance(new LineBundle() { Direction = "all", TflLineId = item.Id, LineName = item.Name, TransportMode = item.ModeName }, null);

            var transaction = FragmentManager.BeginTransaction();
            transaction.Replace(Resource.Id.container, fragment);
            // Adding the transaction to the back stack lets Back return to this status list.
            transaction.AddToBackStack(null);
            transaction.Commit();
        }

        /// <summary>
        /// Case-insensitive substring match on the line name; an empty query matches every line.
        /// For example, the query "IR" matches a line named "Circle".
        /// </summary>
        private bool MatchesSearchQuery(Line x) => string.IsNullOrEmpty(searchView.Query) || x.Name.ToLowerInvariant().Contains(searchView.Query.ToLowerInvariant());

        private void ExpandableListView_GroupClick(object sender, ExpandableListView.GroupClickEventArgs e)
        {
            // Marking the click handled stops groups from collapsing, so they stay expanded as
            // RefreshExpandListView left them.
            e.Handled = true;
        }

        public async Task FetchItems(CancellationToken ct, DateTime? start = null, DateTime? end = null)
        {
            // Clearing before the request makes the old results disappear while the refresh
            // spinner shows.
            grouppedLineStatuses?.Clear();
            customAdapter.NotifyDataSetChanged();
            swipeRefreshLayout.Refreshing = true;
            var result = await TflArrivals.GetLinesStatus(ct, start, end);

            // The fragment may have been detached during the await; with no activity, the toast
            // and view updates are skipped.
            if (Activity is null)
                return;

            // A fetch cancelled by a newer choice leaves the list and the spinner to that one; when
            // none has started yet (the date dialog is open), the spinner stops here.
            if (ct.IsCancellationRequested)
            {
                if (ct == cts.Token)
                    swipeRefreshLayout.Refreshing = false;
                return;
            }

            // On failure statusResults keeps its previous value, but the list stays empty because
            // it was cleared at the start.
            if (result.IsSuccess)
            {
                statusResults = result.Success;
                RefreshExpandListView();
            }
            else
            {
                Toast.MakeText(Activity, "An error happened", ToastLength.Short).Show();
            }
            swipeRefreshLayout.Refreshing = false;
        }

        private void RefreshExpandListView()
        {
            // Nothing exists to show before the first successful fetch, so a search typed earlier
            // has no effect.
            if (statusResults is null)
                return;

            grouppedLineStatuses.Clear();
            // Groups follow the order of the LineStatusGroup key. Each title uses the first line's
            // ModeName and the count after filtering, so three matching lines with ModeName "bus"
            // give "bus  (3 Lines)". Within a group, lines whose first status severity is not 10
            // come before those with 10, each part sorted by name. Reading LineStatuses[0] means
            // every line needs at least one status.
            grouppedLineStatuses.AddRange(statusResults.Where(MatchesSearchQuery).GroupBy(x => x.LineStatusGroup).OrderBy(x => x.Key).Select(x =>
           new GrouppedLineStatus()
           {
               GroupName = x.First().ModeName + "  (" + x.Count() + " Lines)",
               Lines = x.OrderBy(y => y.LineStatuses[0].StatusSeverity != 10 ? 0 : 1).ThenBy(y => y.Name).ToList()
           }).ToList());
            customAdapter.NotifyDataSetChanged();
            // Expanding each group after the redraw shows all lines without any taps.
            for (var i = 0; i < customAdapter.GroupCount; i++)
                expandableListView.ExpandGroup(i);
        }

        /// <summary>
        /// Reads rows straight from the shared list; GetGroup and GetChild return null, so views
        /// and clicks work from positions alone.
        /// </summary>
        public class CustomExpandableListAdapter : BaseExpandableListAdapter
        {
            private readonly List<GrouppedLineStatus> keyValues;
            private readonly LayoutInflater Layout;

            public CustomExpandableListAdapter(LayoutInflater layoutInflater, List<GrouppedLineStatus> lineStatuses)
            {
                Layout = layoutInflater;
                this.keyValues = lineStatuses;
            }


            public override int GroupCount => keyValues.Count;

            /// <summary>
            /// IDs are only positions, which change when the list is rebuilt, so they are not stable.
            /// </summary>
            public override bool HasStableIds => false;

            public override Java.Lang.Object GetChild(int groupPosition, int childPosition) => null;

            public override long GetChildId(int groupPosition, int childPosition) => childPosition;

            public override int GetChildrenCount(int groupPosition) => this.keyValues[groupPosition].Lines.Count;

            public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
            {
                // Recycled row views are reused when offered, so each field touched below must be
                // set again for every row.
                var view = convertView ?? Layout.Inflate(Resource.Layout.line_view, null);

                var imageView = view.FindViewById<ImageView>(Resource.Id.line_color);
                var timeView = view.FindViewById<TextView>(Resource.Id.time_to_arrive);
                var nameView = view.FindViewById<TextView>(Resource.Id.base_view);
                var summaryView = view.FindViewById<TextView>(Resource.Id.summary_view);

                var item = keyValues[groupPosition].Lines[childPosition];

                nameView.Text = item.Name;
                summaryView.Text = item.LineStatuses[0].StatusSeverityDescription;

                // The background is reset to the white circle first so a recycled row does not
                // keep a previous line's icon.
                imageView.Background = AppCompatResources.GetDrawable(Layout.Context, Resource.Drawable.circle_white);

                if (item.LineStatusGroup == LineStatusGroup.Tube)
                {
                    // Tube rows clear the time text; a lookup result of 0 means no mapped image,
                    // which leaves the white circle.
                    timeView.Text = "";
                    var resid = TubeResourceMappings.GetImageResourceId(item.Id);
                    if (resid != 0)
                    {
                        imageView.Background = AppCompatResources.GetDrawable(Layout.Context, resid);
                    }
                }
                if (item.LineStatusGroup == LineStatusGroup.NationalRail)
                {
                    // National Rail rows show the train drawable whatever the lookup returns.
                    timeView.Text = "";
                    var resid = TubeResourceMappings.GetImageResourceId(item.Id);
                    imageView.Background = AppCompatResources.GetDrawable(Layout.Context, Resource.Drawable.train);
                }

                return (view);
            }

            public override Java.Lang.Object GetGroup(int groupPosition) => null;

            public override long GetGroupId(int groupPosition) => groupPosition;

            public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
            {
                // The header is inflated anew on each call and convertView is unused; the name is
                // shown upper-cased, and a null name gives null text.
                var view = Layout.Inflate(Resource.Layout.item_arrivals_header, null);
                var groupName = view.FindViewById<TextView>(Resource.Id.text1);
                groupName.Text = keyValues[groupPosition].GroupName?.ToUpper();
                return view;
            }

            /// <summary>
            /// Rows must be selectable for ChildClick to fire and open the line.
            /// </summary>
            public override bool IsChildSelectable(int groupPosition, int childPosition) => true;
        }
    }
}
