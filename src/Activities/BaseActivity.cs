using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using BusArrivals.Activities.Fragments;
using Fragment = Android.Support.V4.App.Fragment;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace BusArrivals.Activities
{
    /// <summary>
    /// Base of the app's screens: sets the layout GetLayoutId names and its toolbar as the action
    /// bar. A layout with a FragmentContainer gets the main navigation: an options menu whose
    /// screens take the place of the one shown, starting with Favourites. Favourites opens
    /// its own screens in FragmentContainer, where it is shown, so they take its place until Back.
    /// </summary>
    public abstract class BaseActivity : AppCompatActivity
    {
        private bool _hasNavigation;

        public abstract int GetLayoutId();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(GetLayoutId());

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);

            _hasNavigation = FindViewById(Resource.Id.FragmentContainer) != null;
            if (_hasNavigation && savedInstanceState == null)
            {
                ShowScreen(new FavouritesFragment());
            }
        }

        public void SetSupportActionBarTitle(string title, string subtitle = null)
        {
            SupportActionBar.Title = title;
            SupportActionBar.Subtitle = subtitle;
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            if (_hasNavigation)
            {
                MenuInflater.Inflate(Resource.Menu.main_navigation, menu);
            }
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.nav_favourites:
                    ShowScreen(new FavouritesFragment());
                    return true;
                case Resource.Id.nav_search:
                    ShowScreen(new SearchPlacesFragment(), Resource.Id.content_frame);
                    return true;
                case Resource.Id.nav_nearby:
                    ShowScreen(new NearbyPlacesFragment());
                    return true;
                case Resource.Id.nav_line_status:
                    ShowScreen(new LineStatusFragment(), Resource.Id.container);
                    return true;
                case Resource.Id.nav_journey_planner:
                    StartActivity(new Intent(this, typeof(SearchActivity)));
                    return true;
                case Resource.Id.nav_about:
                    ShowScreen(new AboutFragment());
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Clears the back stack, as a navigation drawer does, and shows the screen in place of
        /// every other one, in the container where it opens its own screens (the search screen
        /// opens stops in content_frame, line status opens lines in container, the others use
        /// FragmentContainer).
        /// </summary>
        private void ShowScreen(Fragment fragment, int containerId = Resource.Id.FragmentContainer)
        {
            while (SupportFragmentManager.PopBackStackImmediate())
            {
            }
            var transaction = SupportFragmentManager.BeginTransaction();
            foreach (var shown in SupportFragmentManager.Fragments)
            {
                transaction.Remove(shown);
            }
            transaction.Add(containerId, fragment).Commit();
        }
    }
}
