/*
 * Lists the upcoming stops of one vehicle. It handles either a TfL vehicle, queried by vehicle id
 * and line, or a rail service from DarwinApi when a RailServiceId argument is present.
 * OnCreateView reads the arguments, picks one of two adapters with its backing list, and starts
 * FetchItems, which pull-to-refresh also calls; a loading flag drops overlapping fetches. Each
 * fetch refills the shared list in place and notifies the adapter. For bus rows missing stop
 * letters, a later lookup through Searcher fills them in, and tapping a row opens
 * BusStopPredictionsFragment for that stop or station.
 */
namespace BusArrivals.Activities.Fragments
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using Android.Views;
	using Android.Widget;
	using BusArrivals.Core.Tfl;
	using BusArrivals.Core.Tfl.Api;
	using BusArrivals.Core.Search;
	using Android.Content;
	using Android.Support.V7.Content.Res;
	using BusArrivals.ViewModel;

	using Android.OS;

	using Android.Support.V4.App;
	using Android.Support.V4.Widget;

	public class BusLineEstimatedFragment : Android.Support.V4.App.Fragment
	{
		/// <summary>
		/// Backing list for the TfL adapter; it is only created when no rail service id was passed.
		/// </summary>
		List<Prediction> predictionTflItems;
		CustomTflAdapter tflAdapter;

		private TextView textViewInfo;
		
		/// <summary>
		/// Backing list for the rail adapter; it is only created in rail mode, so exactly one of
		/// the two lists is non-null.
		/// </summary>
		List<DarwinLinePrediction> predictionDarwinItems;
		CustomDarwinAdapter darwinAdapter;

		private SwipeRefreshLayout swipeRefreshLayout;

		private string _vehicleId;
		private string _transportMode;
		private string _lineId;
		/// <summary>
		/// Whether this is null or empty selects TfL mode everywhere: adapter choice, fetch path
		/// and click handling all test it.
		/// </summary>
		private string _railService;

		public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.BusLine_EstimatedFragment, container, false);

			_vehicleId = this.Arguments.GetString("VehicleId");
			_transportMode = this.Arguments.GetString("TransportMode");
			_lineId = this.Arguments.GetString("LineId");
			_railService = this.Arguments.GetString("RailServiceId");
			var towards = this.Arguments.GetString("Towards");

			textViewInfo = view.FindViewById<TextView> (Resource.Id.BusLine_EstimatedFragment_TextView_Info);
			// In rail mode, FetchDarwinItems later replaces this text with the service's last
			// station name.
			textViewInfo.Text = "Bus Reg " + _vehicleId + " Towards: " + towards;

			var listView = view.FindViewById<ListView>(Resource.Id.BusLine_EstimatedFragment_ListView);

			if (string.IsNullOrEmpty(_railService))
			{
				// The adapter keeps this same list instance, so fetches must Clear and AddRange
				// it. Assigning a new list would leave the adapter showing the old rows.
				predictionTflItems = new List<Prediction>();
				tflAdapter = new CustomTflAdapter(predictionTflItems, this.LayoutInflater);
				listView.Adapter = tflAdapter;
			}
			else
			{
				predictionDarwinItems = new List<DarwinLinePrediction>();
				darwinAdapter = new CustomDarwinAdapter(predictionDarwinItems, this.LayoutInflater);
				listView.Adapter = darwinAdapter;
			}
			
			listView.ItemClick += this.ListView_ItemClick;

			this.swipeRefreshLayout = view.FindViewById<SwipeRefreshLayout>(Resource.Id.BusLine_EstimatedFragment_SwipeRefreshLayout);
			// The refresh gesture goes through FetchItems, so it shares the loading guard with the
			// initial fetch.
			this.swipeRefreshLayout.Refresh += async (s, e) =>
				{
					await FetchItems();
				};

			// Not awaited, so the view is returned while the first fetch runs. FetchItems sets
			// Refreshing on swipeRefreshLayout, so this call must come after that field is
			// assigned.
			FetchItems();
			return view;
		}

		/// <summary>
		/// Set for the duration of a fetch. A pull-to-refresh during the initial load returns at
		/// once, and the running fetch clears the flag and the spinner.
		/// </summary>
		private bool loading;

		public async Task FetchItems()
		{
			if(loading)
			{
				return;
			}

			loading = true;

			this.swipeRefreshLayout.Refreshing = true;

			if (string.IsNullOrEmpty(_railService))
			{
				await FetchTflItems();
			}
			else 
			{
				await FetchDarwinItems();
			}
			
			this.swipeRefreshLayout.Refreshing = false;

			loading = false;
		}

		public async Task FetchTflItems()
		{
			var result = await TflArrivals.GetVehiclePredictions(_vehicleId, _lineId);
			
			// The fragment may have been detached while the request was in flight; returning here
			// keeps Activity and the views untouched.
			if(!this.IsAdded)
			{
				return;
			}

			if (result.IsSuccess == true)
			{
				// A literal "null" platform name becomes empty, so the missing-letter check below
				// treats it like an absent letter.
				result.Success.ForEach(x => { 
					if(x.PlatformName == "null")
					{
						x.PlatformName = "";
					}
				});

				predictionTflItems.Clear();
				predictionTflItems.AddRange(result.Success);
				this.tflAdapter.NotifyDataSetChanged();

				// Stop letters are only looked up for buses; other modes keep whatever platform
				// name came back.
				if (_transportMode == "bus")
				{
					if(result.Success.Any(x => string.IsNullOrEmpty(x.PlatformName)))
					{
						// The adapter was already notified above, so rows first appear without
						// letters and are redrawn once the lookup fills them in.
						await this.AddMissingBusLettersFromDb();
					}
				}
			}
			else
			{
				Android.Widget.Toast.MakeText(this.Activity, "An error happened", Android.Widget.ToastLength.Short).Show();
			}
		}

		public async Task FetchDarwinItems()
		{
			var result = await DarwinApi.GetServiceDetailsAsync(_railService);
			
			if(!this.IsAdded)
			{
				return;
			}

			// List and adapter changes are posted to the UI thread; the null-conditional skips the
			// update if the fragment has no activity.
			this.Activity?.RunOnUiThread(() =>{
				if (result.IsSuccess == true)
				{
					if(result.Success?.Any() == true)
					{
						// The last station in the result is shown as the destination; for example,
						// stops A, B and C give " Towards: C".
						this.textViewInfo.Text = " Towards: " + result.Success.Last().Name;
					}

					predictionDarwinItems.Clear();
					predictionDarwinItems.AddRange(result.Success);
					this.darwinAdapter.NotifyDataSetChanged();
				}
				else
				{
					Android.Widget.Toast.MakeText(this.Activity, "An error happened", Android.Widget.ToastLength.Short).Show();
				}
			});
		}

		private async Task AddMissingBusLettersFromDb()
		{
			// Gathers the NaptanIds of rows still lacking a letter; these are the only stops
			// passed to the lookup.
			var noPlatformNameItems = this.predictionTflItems.Where(x => string.IsNullOrEmpty(x.PlatformName)).Select(x => x.NaptanId).ToList();
			
			// Activity is checked before and after the awaited lookup, because Assets is read from
			// it and the fragment can detach during the await.
			if(this.Activity == null)
			{
				return;
			}

			var stops = await Searcher.GetStopPointsAsync(this.Activity.Assets, noPlatformNameItems);
			
			if(this.Activity == null)
			{
				return;
			}

			// An empty result leaves the rows as they are and posts nothing.
			if (stops.Count > 0)
			{
				this.Activity?.RunOnUiThread(() =>
				{
					stops.ForEach(x => {
						// Each returned stop updates only the first row with its NaptanId; a later
						// row with the same id keeps its empty letter.
						var item = this.predictionTflItems.FirstOrDefault(y => y.NaptanId == x.NaptanId);
						item.PlatformName = x.StopLetter;
					});

					// The adapter is only notified while the fragment is still attached.
					if(this.IsAdded)
					{
						this.tflAdapter.NotifyDataSetChanged();
					}
				});
			}
		}

		/// <summary>
		/// e.Id comes from the adapters' GetItemId, which returns the position, so it indexes
		/// straight into the list for the active mode.
		/// </summary>
		private void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			string railCrs = null;
			string stationName = null;
			string naptanId = null;
			string platformName = null;

			if (string.IsNullOrEmpty(_railService))
			{
				var item = predictionTflItems[(int)e.Id];
				stationName = item.StationName;
				naptanId = item.NaptanId;
				platformName = item.PlatformName;
			}
			else
			{
				// Rail rows pass only Crs and Name; naptanId and platformName stay null for the
				// next fragment.
				railCrs = this.predictionDarwinItems[(int)e.Id].Crs;
				stationName = this.predictionDarwinItems[(int)e.Id].Name;
			}

			// When nested in a parent fragment such as a pager tab, the parent's FragmentManager
			// and container id are used. The whole parent screen is therefore replaced, not just
			// this tab.
			var transaction = this.ParentFragment != null ? this.ParentFragment.FragmentManager.BeginTransaction() : this.FragmentManager.BeginTransaction();
			
			var fragment = new BusStopPredictionsFragment();
			fragment.SetArguments(naptanId, stationName, platformName, railCrs);
			transaction.Replace((this.ParentFragment ?? this).Id, fragment);
			// Added to the back stack, so Back returns to this screen.
			transaction.AddToBackStack(null);
			
			transaction.Commit();
		}

		#region Adapter

		/// <summary>
		/// Renders TfL rows directly from the fragment's list. GetItem returns null, so callers
		/// identify rows by GetItemId, which is the position.
		/// </summary>
		class CustomTflAdapter : BaseAdapter
		{
			List<Prediction> predictionItems;
			private Android.Views.LayoutInflater LayoutInflater;

			public CustomTflAdapter(List<Prediction> predictionItems, Android.Views.LayoutInflater layoutInflater)
			{
				this.predictionItems = predictionItems;
				this.LayoutInflater = layoutInflater;
			}

			public override int Count
			{
				get
				{
					return this.predictionItems.Count;
				}
			}

			public override Java.Lang.Object GetItem(int position)
			{
				return null;
			}

			public override long GetItemId(int position)
			{
				return position;
			}

			public override Android.Views.View GetView(int position, Android.Views.View convertView, ViewGroup parent)
			{
				// Recycled rows are reused; every field below is reassigned, including the letter
				// that tube rows blank, so no value carries over from another row.
				var view = convertView ?? this.LayoutInflater.Inflate(Resource.Layout.BusLine_EstimatedListItem, null);

				var textViewBusLetter = view.FindViewById<TextView>(Resource.Id.BusLine_EstimatedListItem_TextView_BusLetter);
				var textViewStationName = view.FindViewById<TextView>(Resource.Id.BusLine_EstimatedListItem_TextView_Name);
				var textViewArrival = view.FindViewById<TextView>(Resource.Id.BusLine_EstimatedListItem_TextView_Arrival);
				
				var item = predictionItems[position];
				textViewBusLetter.Text = item.PlatformName;

				var icon = view.FindViewById<ImageView>(Resource.Id.BusLine_EstimatedListItem_ImageView_Icon);
				// Tube rows get the train icon and no letter; every other mode gets the bus icon
				// with its platform name.
				if(item.TransportMode == TransportMode.Tube)
				{
					icon.Background = Android.Support.V7.Content.Res.AppCompatResources.GetDrawable(this.LayoutInflater.Context, Resource.Drawable.icon_train);
					textViewBusLetter.Text = "";
				}
				else
				{
					icon.Background = Android.Support.V7.Content.Res.AppCompatResources.GetDrawable(this.LayoutInflater.Context, Resource.Drawable.icon_bus);
				}

				// TimeToStation holds seconds as text, and the arrival clock time is now plus that
				// offset; for example, "300" at 14:02 shows 14:07.
				int seconds = int.Parse(item.TimeToStation);
				DateTime arrivalDate = DateTime.Now.AddSeconds(seconds);
				textViewStationName.Text = item.StationName;
				textViewArrival.Text = arrivalDate.ToString("HH:mm");

				return view;
			}
		}

		/// <summary>
		/// Renders rail stops as a vertical timeline with the arrival time text as given by the
		/// service.
		/// </summary>
		class CustomDarwinAdapter : BaseAdapter
		{
			List<DarwinLinePrediction> predictionItems;
			private Android.Views.LayoutInflater LayoutInflater;

			public CustomDarwinAdapter(List<DarwinLinePrediction> predictionItems, Android.Views.LayoutInflater layoutInflater)
			{
				this.predictionItems = predictionItems;
				this.LayoutInflater = layoutInflater;
			}

			public override int Count
			{
				get
				{
					return this.predictionItems.Count;
				}
			}

			public override Java.Lang.Object GetItem(int position)
			{
				return null;
			}

			public override long GetItemId(int position)
			{
				return position;
			}

			public override Android.Views.View GetView(int position, Android.Views.View convertView, ViewGroup parent)
			{
				var view = convertView ?? this.LayoutInflater.Inflate(Resource.Layout.BusLine_EstimatedListItem, null);

				var textViewStationName = view.FindViewById<TextView>(Resource.Id.BusLine_EstimatedListItem_TextView_Name);
				var textViewArrival = view.FindViewById<TextView>(Resource.Id.BusLine_EstimatedListItem_TextView_Arrival);
				
				var item = predictionItems[position];
				textViewStationName.Text = item.Name;

				var icon = view.FindViewById<ImageView>(Resource.Id.BusLine_EstimatedListItem_ImageView_Icon);
				// Rail rows always use the train icon and an empty letter.
				icon.SetBackgroundResource(Resource.Drawable.icon_train);

				var textViewBusLetter = view.FindViewById<TextView>(Resource.Id.BusLine_EstimatedListItem_TextView_BusLetter);
				textViewBusLetter.Text = "";

				textViewArrival.Text = item.Time;

				var timeLine = view.FindViewById<View>(Resource.Id.BusLine_EstimatedListItem_View_Timeline);
				var dotView = view.FindViewById<View>(Resource.Id.BusLine_EstimatedListItem_View_DotView);
				var bottomTimeLine = view.FindViewById<View>(Resource.Id.BusLine_EstimatedListItem_View_BottomTimeLine);
				
				// Stops flagged Previous draw their timeline pieces gray; the rest draw black.
				if (item.Previous)
				{
					timeLine.SetBackgroundColor(Android.Graphics.Color.Gray);
					dotView.SetBackgroundColor(Android.Graphics.Color.Gray);
					bottomTimeLine.SetBackgroundColor(Android.Graphics.Color.Gray);
				}
				else
				{
					timeLine.SetBackgroundColor(Android.Graphics.Color.Black);
					dotView.SetBackgroundColor(Android.Graphics.Color.Black);
					bottomTimeLine.SetBackgroundColor(Android.Graphics.Color.Black);
				}
				
				// The first row hides the line above its dot and the last row hides the line below
				// it, so the timeline starts and ends at a dot. For example, with three rows, row
				// 0 has no top line, row 2 no bottom line, and row 1 both.
				if (position == 0)
				{
					timeLine.Visibility = ViewStates.Invisible;
				}
				else
				{
					timeLine.Visibility = ViewStates.Visible;
					dotView.Visibility = ViewStates.Visible;
				}

				if (position == predictionItems.Count - 1)
				{
					bottomTimeLine.Visibility = ViewStates.Invisible;
				}
				else
				{
					bottomTimeLine.Visibility = ViewStates.Visible;
				}

				return view;
			}
		}

		#endregion
	}
}
