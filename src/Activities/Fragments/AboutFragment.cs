/*
 * Shows an About screen: it sets the action bar title, inflates the layout and fills its single
 * text view with the database size followed by a point count, both read from a new Database
 * instance.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;
using BusArrivals.Adapters;

namespace BusArrivals.Activities.Fragments
{
    public class AboutFragment : Android.Support.V4.App.Fragment
    {
        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            ((BaseActivity)this.Activity).SetSupportActionBarTitle("About", "");

            var view = inflater.Inflate(Resource.Layout.About_Fragment, container, false);
            var textView = view.FindViewById<TextView>(Resource.Id.AboutFragment_TextView);

            var db = new BusArrivals.Data.Database();

            // Two spaces separate the two numbers; for example, a size of 2048 and 15 points shows
            // as "2048  15".
            textView.Text = db.GetDatabaseSize().ToString() + "  ";
            textView.Text += db.CountPoints().ToString();

            return view;
        }
    }
}
