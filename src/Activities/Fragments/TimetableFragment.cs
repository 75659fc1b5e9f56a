/*
 * Shows the departure times of one line at one stop in a four-column grid, grouped under schedule
 * names. NewIstance packs a TimetableBundle into the fragment arguments, and OnCreateView unpacks
 * it. OnStart and pull-to-refresh both call FetchItems, which requests the timetable, keeps the
 * response and fills the adapter. Tapping a time opens a dialog of travel times to other stops
 * built from the kept response. Tapping a stop in that dialog replaces this fragment with the
 * timetable for that stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using BusArrivals.Adapters;
using BusArrivals.Core.Tfl;
using BusArrivals.Core.Tfl.Api;

namespace BusArrivals.Activities.Fragments
{
	public class TimetableFragment : Fragment
	{
		RecyclerView mRecyclerView;
		TimetableAdapter mAdapter;
		TimetableBundle _timetableBundle;
		SwipeRefreshLayout swipeRefreshLayout;
		/// <summary>
		/// Set while a fetch runs, so OnStart and pull-to-refresh cannot start overlapping
		/// requests.
		/// </summary>
		bool loading;
		/// <summary>
		/// Last successful response; the travel-time dialog reads it and returns early until a
		/// fetch has stored one.
		/// </summary>
		TimetableResponse timetableResponse;

		/// <summary>
		/// The keys written here must match those read back in OnCreateView; StopLetter travels
		/// under "PlatformName".
		/// </summary>
		public static TimetableFragment NewIstance(TimetableBundle args, string vehiclePredictions = null)
		{
			var bundle = new Bundle();
			bundle.PutString("LineId", args.LineId);
			bundle.PutString("LineName", args.LineName);
			bundle.PutString("TransportMode", args.TransportMode);
			bundle.PutString("Direction", args.Direction);
			bundle.PutString("NaptamId", args.NaptanId);
			bundle.PutString("StationName", args.StationName);
			bundle.PutString("PlatformName", args.StopLetter);


			var timetableFragment = new TimetableFragment();
			timetableFragment.Arguments = bundle;
			return timetableFragment;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			_timetableBundle = new TimetableBundle
			{
				LineId = Arguments.GetString("LineId"),
				LineName = Arguments.GetString("LineName"),
				NaptanId = Arguments.GetString("NaptamId"),
				StationName = Arguments.GetString("StationName"),
				Direction = Arguments.GetString("Direction"),
				StopLetter = Arguments.GetString("PlatformName")
			};


			((BaseActivity)Activity).SetSupportActionBarTitle("Timetable", "");
			HasOptionsMenu = true;

			View view = inflater.Inflate(Resource.Layout.loading_timetable_recycler_view_layout, container, false);
			view.FindViewById<TextView>(Resource.Id.textTitle).Text = _timetableBundle.StationName;
			view.FindViewById<TextView>(Resource.Id.textSubtitle).Text = _timetableBundle.LineName;

			swipeRefreshLayout = view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayout);
			swipeRefreshLayout.Refresh += async (s, e) =>
			 {
				 await FetchItems();
			 };

			SetupRecyclerList(view);

			var adView = view.FindViewById<Android.Gms.Ads.AdView>(Resource.Id.adView);
			adView.Visibility = Android.Views.ViewStates.Gone;

			return view;
		}

		public override void OnStart()
		{
			FetchItems();
			base.OnStart();
		}

		private void SetupRecyclerList(View view)
		{
			mAdapter = new TimetableAdapter();

			mRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerView);

			GridLayoutManager layoutManager = new GridLayoutManager(Activity, 4);
			// Headers span all 4 columns, so each schedule name takes a full row, while times span
			// 1, giving four times per row. The lambda reads mAdapter.Items at layout time, so it
			// follows whatever SetItems last supplied.
			layoutManager.SetSpanSizeLookup(new VariableSpanSizeLookup(position => mAdapter.Items[position].ListItemType == ListItemType.Header ? 4 : 1));

			mRecyclerView.SetLayoutManager(layoutManager);
			mRecyclerView.SetAdapter(mAdapter);

			mAdapter.ItemClick += MAdapter_ItemClick;
		}

		private void MAdapter_ItemClick(object sender, int e)
		{
			// The dialog's rows come from the first route's first set of station intervals.
			Interval[] Intervals = timetableResponse?.Timetable?.Routes?.FirstOrDefault()?.StationIntervals?.FirstOrDefault()?.Intervals;
			if (Intervals == null || Intervals.Length == 0)
				return;

			// ToDictionary throws if two stops share an Id, and the lookup below throws if an
			// interval's StopId is not among the stops.
			var stopsdict = timetableResponse.Stops.ToDictionary(x => x.Id);

			var items = Intervals.Select(x => new TimetableDistanceItem
			{
				StopName = stopsdict[x.StopId].Name,
				Minutes = (int)x.TimeToArrival
			}).ToList();

			AlertDialog.Builder popDialog = new AlertDialog.Builder(Activity)
				.SetTitle("Timetable")
				.SetMessage("Time between " + _timetableBundle.StationName + " and other stops with line " + timetableResponse.LineName);

			View container = LayoutInflater.Inflate(Resource.Layout.dialog_duration_between_arrivals, null);
			popDialog.SetView(container);
			var recyclerView = container.FindViewById<RecyclerView>(Resource.Id.recyclerView);

			DividerItemDecoration dividerItemDecoration = new DividerItemDecoration(recyclerView.Context, DividerItemDecoration.Vertical);
			recyclerView.AddItemDecoration(dividerItemDecoration);
			recyclerView.SetLayoutManager(new LinearLayoutManager(Activity));

			var adapter = new TimetableDistancesAdapter();

			var dialog = popDialog.Create();
			var button = container.FindViewById<Button>(Resource.Id.buttonClose);
			button.Click += (ob, ev) =>
			{
				dialog.Dismiss();
			};

			// Position indexes Intervals directly because items was built from Intervals in the
			// same order. The new bundle keeps this line and direction with the tapped stop, and
			// the back stack entry lets Back return here.
			adapter.ItemClick += delegate (object obj, int position)
			{
				var bundle = new TimetableBundle()
				{
					LineId = Arguments.GetString("LineId"),
					LineName = Arguments.GetString("LineName"),
					NaptanId = Intervals[position].StopId,
					StationName = stopsdict[Intervals[position].StopId].Name,
					Direction = _timetableBundle.Direction
				};
				dialog.Dismiss();

				var transaction = FragmentManager.BeginTransaction();
				var fragment = NewIstance(bundle);
				transaction.Replace(Id, fragment);
				transaction.AddToBackStack(null);
				transaction.Commit();
			};

			recyclerView.SetAdapter(adapter);
			adapter.SetItems(items);

			dialog.Show();

			// The dialog fills the screen width, and its height follows the content.
			dialog.Window.SetLayout(RecyclerView.LayoutParams.MatchParent, RecyclerView.LayoutParams.WrapContent);
		}

		/// <summary>
		/// Shows the refresh spinner and awaits the timetable for the bundle's line, stop and
		/// direction. If the fragment was removed while waiting, only the loading flag is cleared
		/// and no view is touched.
		/// </summary>
		public async System.Threading.Tasks.Task FetchItems()
		{
			if (loading)
				return;

			loading = true;

			swipeRefreshLayout.Refreshing = true;
			var result = await TflArrivals.GetTimetable(_timetableBundle.LineId,
														_timetableBundle.NaptanId,
														_timetableBundle.Direction);

			if (!IsAdded)
			{
				loading = false;
				return;
			}

			if (result.IsSuccess)
			{
				try
				{
					timetableResponse = result.Success;

					var schedules = timetableResponse.Timetable.Routes[0].Schedules;
					// Flattens each schedule into its name followed by its journeys as HH:mm, with
					// the hour taken modulo 24; Hour "25" with Minute "5" becomes "01:05".
					var items = schedules.SelectMany(x => new List<string> { x.Name }.Concat(x.KnownJourneys.Select(y => (int.Parse(y.Hour) % 24).ToString("D2") + ":" + y.Minute.PadLeft(2, '0')))).ToList();
					// Entries containing a colon become simple items and the rest become headers;
					// this is how schedule names are told apart from times.
					mAdapter.SetItems(items.Select(x => new ListItem { Text = x, ListItemType = x.Contains(":") ? ListItemType.SimpleItem : ListItemType.Header }).ToList());
				}
				catch (Exception)
				{
					// Reached when reading or formatting fails, for example with no routes or an
					// hour that int.Parse rejects. Shows the response's own error message, or a
					// generic one if there is none.
					var msg = result.Success?.StatusErrorMessage;
					if (msg == null)
						msg = "An error happened";
					Toast.MakeText(Activity, msg, ToastLength.Short).Show();
				}
			}
			else
			{
				Toast.MakeText(Activity, "An error happened", ToastLength.Short).Show();
			}

			loading = false;
			swipeRefreshLayout.Refreshing = false;
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate(Resource.Menu.menu_action_details, menu);
			base.OnCreateOptionsMenu(menu, inflater);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			// Opens arrival predictions for the same stop in place of this fragment.
			if (item.ItemId == Resource.Id.action_details)
			{
				var transaction = FragmentManager.BeginTransaction();
				var fragment = new BusStopPredictionsFragment();
				fragment.SetArguments(_timetableBundle.NaptanId, _timetableBundle.StationName, _timetableBundle.StopLetter);
				transaction.Replace(Id, fragment);
				transaction.AddToBackStack(null);
				transaction.Commit();
				return true;
			}

			return base.OnOptionsItemSelected(item);
		}

		/// <summary>
		/// Line and stop details passed between screens; NewIstance writes each of these seven
		/// properties into the arguments.
		/// </summary>
		public class TimetableBundle
		{
			public string LineId { get; set; }
			public string LineName { get; set; }
			public string TransportMode { get; set; }
			public string Direction { get; set; }
			public string NaptanId { get; set; }
			public string StationName { get; set; }
			public string StopLetter { get; set; }
		}
	}
}
