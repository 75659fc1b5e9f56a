/*
 * Shows one direction of a line as a spinner of route variants and a list of their stops, with no
 * map. OnCreateView reads the line id, name and direction from the arguments and wires the
 * spinner. OnStart runs FetchItems each time the fragment starts, and FetchItems fills the spinner
 * from the fetched RouteSequence. The list is built only by SetMarkers, run from the spinner's
 * ItemSelected handler, since FetchItems here never calls it. Row taps open arrivals for the stop,
 * and image taps save it as a favourite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using BusArrivals.Adapters;
using BusArrivals.Core.Model;
using BusArrivals.Core.Search;
using BusArrivals.Core.Tfl;
using BusArrivals.Core.Tfl.Api;
using BusArrivals.Infrastructure;
using BusArrivals.ViewModel;
using Java.Interop;
using Newtonsoft.Json;
using static Android.Widget.AdapterView;
using Fragment = Android.Support.V4.App.Fragment;

namespace BusArrivals.Activities.Fragments
{
    public class BusLineRouteFragment : Fragment
    {

        #region Protected Fields

        protected string lineId;
        protected string lineName;
        protected string direction;
        protected Spinner spinnerRoutes;
        protected BusStopsAdapter mAdapter;
        protected RecyclerView mRecyclerView;

        #endregion

        #region Private Fields

        /// <summary>
        /// Blocks overlapping fetches, since OnStart can run again before a request ends.
        /// </summary>
        bool loading;
        /// <summary>
        /// Null until a fetch succeeds; the indices of its OrderedLineRoutes match spinner
        /// positions.
        /// </summary>
        RouteSequence routeSequence; 

        #endregion

        #region Public Methods

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.RecyclerAndSpinner, container, false);


            SetupRecyclerList(view);

            spinnerRoutes = view.FindViewById<Spinner>(Resource.Id.spinnerRoutes);
            spinnerRoutes.ItemSelected += (o, e) =>
            {
                SetMarkers();
            }; 
            lineId = Arguments.GetString("LineId");
            lineName = Arguments.GetString("LineName");
            direction = Arguments.GetString("Direction");

            return view;
        }


        public override void OnStart()
        {
            // Not awaited, so start-up continues while the route loads.
            FetchItems();
            base.OnStart();
        }



        #endregion

        #region Private Methods

        private void SetupRecyclerList(View view)
        {
            mAdapter = new BusStopsAdapter();
            mRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.recycler);
            mRecyclerView.AddItemDecoration(new DividerItemDecoration(Activity, DividerItemDecoration.Vertical));

            var layoutManager = new LinearLayoutManager(Activity);
            mRecyclerView.SetLayoutManager(layoutManager);
            mRecyclerView.SetAdapter(mAdapter);

            mAdapter.ItemClick += ItemClick;
            mAdapter.ItemImageClick += ItemImageClick;
        }


        private void ItemImageClick(object sender, int e)
        {
            // Saves the tapped stop and rebinds just that row so its favourite state shows.
            var matchedStop = mAdapter.Items[e];
            FavouritesManager.AddMatchedStop(matchedStop);
            matchedStop.IsFavourite = true;
            mAdapter.UpdateItem(matchedStop, e);

            Toast.MakeText(LayoutInflater.Context, "Station Added to favourites", ToastLength.Short).Show();
        }

        private void ItemClick(object sender, int e)
        {
            var matchedStop = mAdapter.Items[e];


            // The transaction goes through the parent's manager so the arrivals screen replaces
            // the parent in its frame, not this fragment's content.
            Android.Support.V4.App.FragmentTransaction transaction = ParentFragment.FragmentManager.BeginTransaction();

            var newFragment = new BusStopPredictionsFragment();
            newFragment.SetArguments(matchedStop.Id, matchedStop.Name, matchedStop.StopLetter, null);

            transaction.Replace(ParentFragment.Id, newFragment);
            transaction.AddToBackStack(null);
            transaction.Commit();
        }

        public async Task FetchItems()
        {
            if (loading)
                return;

            loading = true;


            var result = await TflArrivals.GetBusRoute(lineId, direction);

            // After the await the fragment may be detached, leaving no Activity for the adapter or
            // the toast.
            if (!IsAdded)
                return;

            if (result.IsSuccess)
            {
                this.routeSequence = result.Success;

                var names = routeSequence.OrderedLineRoutes.Select(x => Utilities.FromHtml(x.Name).ToString()).ToArray();
                spinnerRoutes.Adapter = new ArrayAdapter<string>(Activity, Android.Resource.Layout.SimpleSpinnerDropDownItem, names);



            }
            else
            {
                Toast.MakeText(Activity, "An error happened", ToastLength.Short).Show();

            }

            // Reached after either branch, so a failed fetch can be retried on the next start.
            loading = false;
        }

        public void SetMarkers()
        {
            if (Activity == null)
                return;


            // Returns while the spinner has no items and the position is -1, so routeSequence is
            // not read before it is set.
            var selectedPos = spinnerRoutes.SelectedItemPosition;
            if (selectedPos < 0)
                return;
            var naptans = routeSequence.OrderedLineRoutes[selectedPos].NaptanIds;
            var stopstoAdd = new List<MatchedStop>();
            // Each stop id, taken in route order, adds the first matching stop found across the
            // sequences; ids that match none are skipped.
            foreach (var s in naptans)
            {
                foreach (var seq in routeSequence.StopPointSequences)
                {
                    var closest = seq.StopPoint.FirstOrDefault(x => x.Id == s);
                    if (closest != null)
                    {
                        stopstoAdd.Add(closest);
                        break;
                    }
                }
            }

            stopstoAdd.ForEach(x => x.IsFavourite = FavouritesManager.GetFavIds().Contains(x.Id));
            RefreshRecyclerList(stopstoAdd);
        }

        private void RefreshRecyclerList(List<MatchedStop> matchedStops)
        {

            mAdapter.SetItems(matchedStops);

            // Asks the list to measure and lay out again after the adapter gets its new items.
            mRecyclerView.RequestLayout();

        }

        #endregion
    }
}
