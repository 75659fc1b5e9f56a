/*
 * Android activity for the main screen: it supplies its layout id to the base activity and counts
 * each launch with the app rater. While alive, it subscribes to process-wide unobserved-task and
 * unhandled-domain exceptions and shows each one's text in an alert dialog.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Util;
using BusArrivals.Adapters;
using System.Threading.Tasks;
using AlertDialog = Android.App.AlertDialog;
using BusArrivals.Activities;
using Java.Interop;

namespace BusArrivals
{
	/// <summary>
	/// With MainLauncher false, the launcher does not open this screen directly, and orientation is
	/// fixed to portrait.
	/// </summary>
	[Activity ( Label = "@string/app_name", Theme = "@style/AppTheme.NoActionBar", MainLauncher = false, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait )]
	public class MainActivity : BaseActivity
	{
		protected override void OnCreate ( Bundle savedInstanceState )
		{
			// The handler is attached to a static event, so it applies to tasks started anywhere
			// in the process; OnDestroy detaches it.
			TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
			base.OnCreate ( savedInstanceState );
			Components.AppRater.AppLaunched ( this );
		}

		protected override void OnDestroy ()
		{
			// Removal mirrors OnCreate; otherwise the static events would keep this destroyed
			// activity referenced and try to show dialogs from it.
			TaskScheduler.UnobservedTaskException -= TaskScheduler_UnobservedTaskException;
			AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;
			base.OnDestroy ();
		}

		void TaskScheduler_UnobservedTaskException ( object sender, UnobservedTaskExceptionEventArgs e )
		{
			// These events can fire on background threads, so the dialog is built on the UI
			// thread.
			RunOnUiThread ( () => {
				new AlertDialog.Builder(this).SetTitle("task error").SetMessage(e.Exception.ToString()).Show();
			});
		}

		void CurrentDomain_UnhandledException ( object sender, UnhandledExceptionEventArgs e )
		{
			RunOnUiThread ( () => {
				new AlertDialog.Builder(this).SetTitle("domain error").SetMessage(e.ExceptionObject.ToString()).Show();
			});
		}

		public override int GetLayoutId ()
		{
			return Resource.Layout.activity_main;
		}
	}
}
