/*
 * Shows the user's saved stops and lets them open, reorder, remove or rename them, or delete them
 * all. OnCreateView inflates the layout and wires the adapter and swipe callback. OnStart then
 * loads the saved items off the UI thread into the adapter. Each change is written to
 * FavouritesManager first and then applied to the adapter. CheckIfEmpty toggles the empty-state
 * panel after a load or removal. Opening a stop or another screen replaces the fragment container
 * and pushes onto the back stack, so Back returns here.
 */
using System.Threading.Tasks;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Text;
using Android.Views;
using Android.Widget;
using BusArrivals.Adapters;
using BusArrivals.Core.Model;

namespace BusArrivals.Activities.Fragments
{
	public class FavouritesFragment : Fragment
	{
		FavouritesAdapter mAdapter;
		RecyclerView mRecyclerView;
		/// <summary>
		/// Panel shown instead of the list when there are no favourites; its two buttons lead to
		/// the nearby and search screens.
		/// </summary>
		View emptyList;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
		{
			((BaseActivity)Activity).SetSupportActionBarTitle("Favourites", "");
			// Without this, OnCreateOptionsMenu is not called and the nearby, search and
			// delete-all actions are missing.
			HasOptionsMenu = true;

			View view = inflater.Inflate(Resource.Layout.favourite_list, container, false);
			emptyList = view.FindViewById<View>(Resource.Id.layoutempty);

			var nearby = view.FindViewById<Button>(Resource.Id.buttonnearby);
			var search = view.FindViewById<Button>(Resource.Id.buttonsearch);

			nearby.Click += (o, e) => GoToNearbyPlaces();
			search.Click += (o, e) => GoToSearchPlaces();

			SetupRecyclerList(view);

			var adView = view.FindViewById<Android.Gms.Ads.AdView>(Resource.Id.adView);
			adView.Visibility = Android.Views.ViewStates.Gone;

			return view;
		}

		/// <summary>
		/// The ItemTouchHelper's callback reports drags and swipes back through its ItemMoved,
		/// ItemRemoving and ItemRenaming events.
		/// </summary>
		private void SetupRecyclerList(View view)
		{
			mAdapter = new FavouritesAdapter();

			mRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerView);
			mRecyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
			mRecyclerView.SetAdapter(mAdapter);

			mAdapter.ItemClick += Adapter_ItemClick;
			mAdapter.ItemImageClick += MAdapter_ItemImageClick;

			var swipeCallback = new SwipeCallback<FavouritesItem>(mAdapter);
			var itemTouchHelper = new ItemTouchHelper(swipeCallback);

			swipeCallback.ItemMoved += TouchHelperItemMoved;
			swipeCallback.ItemRemoving += SwipeCallback_ItemRemoving;
			swipeCallback.ItemRenaming += SwipeCallback_ItemRenaming;

			itemTouchHelper.AttachToRecyclerView(mRecyclerView);
		}

		/// <summary>
		/// The gestures are listed in the order remove, rename, reorder, and the button only closes
		/// the dialog.
		/// </summary>
		private void MAdapter_ItemImageClick(object sender, int e)
		{
			var message1 = "• Reorder : Hold down a stop, drag and drop it";
			var message2 = "• Remove : Swipe a stop to the Right";
			var message3 = "• Rename : Swipe a stop to the Left";

			AlertDialog.Builder popDialog = new AlertDialog.Builder(Activity);
			popDialog.SetTitle("Manage your favourite stops")
			   .SetMessage(string.Join("\n", new string[] { message2, message3, message1 }))
			.SetPositiveButton("GOT IT", (sen, ev) => { });

			popDialog.Show();
		}

		/// <summary>
		/// The field is pre-filled with the friendly name, or with the station name if that is
		/// blank, and is capped at 60 characters. UpdateItem is called on every outcome (saved,
		/// rejected or cancelled) for the same position.
		/// </summary>
		private void SwipeCallback_ItemRenaming(object sender, int position)
		{
			var favItem = mAdapter.Items[position];
			AlertDialog.Builder builder = new AlertDialog.Builder(LayoutInflater.Context);
			builder.SetTitle("Rename favourite");

			EditText editText = new EditText(LayoutInflater.Context);

			editText.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(60) });

			editText.Text = string.IsNullOrWhiteSpace(favItem.FriendlyName) ? favItem.StationName : favItem.FriendlyName;
			editText.SetSelection(editText.Text.Length);

			builder.SetView(editText);

			builder.SetPositiveButton("OK", (obj, ev) =>
			{
				string name = editText.Text;


				// Names that are blank or shorter than 2 characters after trimming are rejected;
				// for example " a " trims to "a", length 1, so a toast is shown and nothing is
				// saved.
				if (string.IsNullOrWhiteSpace(name) || name.Trim().Length < 2)
				{
					Toast.MakeText(LayoutInflater.Context, "The name should be at least 2 characters", ToastLength.Short).Show();
					mAdapter.UpdateItem(favItem, position);
					return;
				}

				FavouritesManager.Rename(favItem.NaptanId, name.Trim());

				favItem.FriendlyName = name.Trim();
				mAdapter.UpdateItem(favItem, position);
			});

			builder.SetNegativeButton("Cancel", (obj, ev) =>
			{
				mAdapter.UpdateItem(favItem, position);
			});
			builder.Show();
		}

		/// <summary>
		/// Cancel calls NotifyItemChanged so the RecyclerView rebinds the swiped row at that
		/// position.
		/// </summary>
		private void SwipeCallback_ItemRemoving(object sender, int position)
		{
			AlertDialog.Builder popDialog = new AlertDialog.Builder(Activity);
			popDialog.SetTitle("Remove Favourite");
			popDialog.SetMessage("Are you sure you want to remove this stop?");
			popDialog.SetPositiveButton("OK", (sen, ev) =>
			{
				// The NaptanId is read before RemoveItem, while position still points at the
				// swiped stop.
				FavouritesManager.RemoveFavorite(mAdapter.Items[position].NaptanId);
				mAdapter.RemoveItem(position);

				CheckIfEmpty();
			});
			popDialog.SetNegativeButton("Cancel", (sen, ev) =>
			{
				mAdapter.NotifyItemChanged(position);
			});
			popDialog.Show();
		}

		/// <summary>
		/// Called after loading, after removing one stop and after clearing all, so the panel
		/// follows the adapter's count.
		/// </summary>
		private void CheckIfEmpty()
		{
			if (mAdapter.ItemCount <= 0)
				emptyList.Visibility = ViewStates.Visible;
			else
				emptyList.Visibility = ViewStates.Gone;
		}

		/// <summary>
		/// After the manager reorders its stored list, the whole list is re-read into the adapter,
		/// so the shown order comes from the manager rather than from the drag alone.
		/// </summary>
		private void TouchHelperItemMoved(object sender, MovedItemEventArgs e)
		{
			FavouritesManager.MoveItem(e.OldPosition, e.NewPosition);

			var items = FavouritesManager.GetItems();
			mAdapter.SetItems(items);
		}

		private void Adapter_ItemClick(object sender, int e)
		{
			var item = mAdapter.Items[e];

			var transaction = FragmentManager.BeginTransaction();
			var fragment = new BusStopPredictionsFragment();
			fragment.SetArguments(item.NaptanId, item.StationName, item.PlatformName);
			transaction.Replace(Resource.Id.FragmentContainer, fragment);
			transaction.AddToBackStack(null);
			transaction.Commit();
		}

		public override void OnStart()
		{
			// Items are read on a thread-pool thread and applied on the UI thread. Activity is
			// null if the fragment was detached meanwhile, and the IsAdded check drops the result
			// if the fragment is no longer added.
			Task.Run(() =>
			{
				var items = FavouritesManager.GetItems();
				Activity?.RunOnUiThread(() =>
				{
					if (!IsAdded)
						return;
					mAdapter.SetItems(items);
					CheckIfEmpty();
				});
			});
			base.OnStart();
		}

		private void GoToNearbyPlaces()
		{
			var transaction = FragmentManager.BeginTransaction();
			var fragment = new NearbyPlacesFragment();
			transaction.Replace(Resource.Id.FragmentContainer, fragment);
			transaction.AddToBackStack(null);
			transaction.Commit();
		}

		private void GoToSearchPlaces()
		{
			var transaction = FragmentManager.BeginTransaction();
			var fragment = new SearchPlacesFragment();
			transaction.Replace(Resource.Id.FragmentContainer, fragment);
			transaction.AddToBackStack(null);
			transaction.Commit();
		}

		/// <summary>
		/// With no items, shows a notice that cannot be cancelled and returns. Otherwise it asks
		/// for confirmation, and OK clears both the stored favourites and the adapter.
		/// </summary>
		private void DeleteAllFavourites()
		{
			if (mAdapter.Items.Count == 0)
			{
				AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
				builder.SetTitle("Delete favourites stops")
					.SetMessage("There are no stops to delete.")
					.SetCancelable(false)
					.SetPositiveButton("Ok", (o, e) => { });

				builder.Show();
				return;
			}

			AlertDialog.Builder builder2 = new AlertDialog.Builder(Activity);
			builder2.SetTitle("Delete favourites stops")
				.SetMessage("Do you really want to delete all favourites list?")
				.SetIcon(Android.Resource.Drawable.IcDelete);

			builder2.SetPositiveButton("OK", (sender, e) =>
			{
				FavouritesManager.DeleteAllFavourites();
				mAdapter.ClearItems();
				CheckIfEmpty();
			});
			builder2.SetNegativeButton("Cancel", (sender, e) => { });
			builder2.Show();
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate(Resource.Menu.menu_action_add, menu);
			base.OnCreateOptionsMenu(menu, inflater);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item.ItemId == Resource.Id.action_near)
			{
				GoToNearbyPlaces();
				return true;
			}

			if (item.ItemId == Resource.Id.action_search)
			{
				GoToSearchPlaces();
				return true;
			}

			if (item.ItemId == Resource.Id.action_delete)
			{
				DeleteAllFavourites();
				return true;
			}

			return base.OnOptionsItemSelected(item);
		}
	}
}
