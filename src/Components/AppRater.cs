/*
 * Counts app launches in the "apprater" preferences and shows a rating dialog once enough launches
 * and days have passed since the first recorded launch. AppLaunched is meant to run on each start.
 * Rate Now and No Thanks set an opt-out flag, while Remind me Later restarts the count.
 */
using System;
using Android.Content;
using Android.Support.V7.App;
using Android.Views;

namespace BusArrivals.Components
{
	public class AppRater
	{
        static readonly long DAYS_UNTIL_PROMPT = 7;
        static readonly int LAUNCHES_UNTIL_PROMPT = 10;

		private const string APP_TITLE = "London Bus Radar";
		private const string APP_PNAME = "com.londonbus.radar";

	    private const String LAUNCH_COUNT = "launch_count";
	    private const String DONT_SHOW_AGAIN = "dont_show_again";
	    private const String DATE_FIRST_LAUNCH = "date_firstlaunch";

        public static void AppLaunched(Context mContext) {

	        ISharedPreferences prefs = mContext.GetSharedPreferences("apprater", FileCreationMode.Private);
	        // After Rate Now or No Thanks, nothing is counted or shown again.
	        if (prefs.GetBoolean(DONT_SHOW_AGAIN, false)) { 
	            return ;
	        } 

	        ISharedPreferencesEditor editor = prefs.Edit();

	        // Get 'launch_count'
	        long launch_count = prefs.GetLong(LAUNCH_COUNT, 0) + 1;
	        editor.PutLong(LAUNCH_COUNT, launch_count);

	        // Get 'date_first_launch'
	        long date_firstLaunch = prefs.GetLong(DATE_FIRST_LAUNCH, 0);
	        // A stored zero means no first launch has been recorded yet, so the current UTC ticks
	        // become the start of the waiting period.
	        if (date_firstLaunch == 0) {
	            date_firstLaunch = DateTime.UtcNow.Ticks;
	            editor.PutLong(DATE_FIRST_LAUNCH, date_firstLaunch);
	        }

	        // Wait at least n days before opening

			var d = DateTime.UtcNow.Ticks;

			var v = d - date_firstLaunch - (24L * 60 * 60 * 1000);

			Console.WriteLine (v);

	        // Both limits must hold: ten launches and seven days. Until a button is pressed, the
	        // dialog is offered again on every later launch.
	        if (launch_count >= LAUNCHES_UNTIL_PROMPT) {
				// Seven days in ticks: 7 × 86,400,000 ms × 10,000 ticks per ms =
				// 6,048,000,000,000.
				if (DateTime.UtcNow.Ticks >= date_firstLaunch + 
	                    (DAYS_UNTIL_PROMPT * 24 * 60 * 60 * 1000 * 10000)) {
	                // The editor is handed to the dialog, whose buttons commit their own changes
	                // after this method has already committed the launch count.
	                ShowDialog(mContext, editor);
	            }
	        }

	        editor.Commit();
	    }

	    public static void  ShowDialog (Context context, ISharedPreferencesEditor editor) {

			var builder = new AlertDialog.Builder (new ContextThemeWrapper(context, Resource.Style.AlertDialogCustom));


			builder.SetTitle("Rate this app")
				.SetMessage("If you enjoy using London Bus Radar, please take a moment to rate it and help add more features. Thanks for your support!")
				.SetPositiveButton("Rate Now", (o, e) => 
				{
					context.StartActivity (new Intent (Intent.ActionView, Android.Net.Uri.Parse ("market://details?id=" + APP_PNAME)));
					editor.PutBoolean (DONT_SHOW_AGAIN, true);
					editor.Commit ();
				})
				.SetNegativeButton("No Thanks", (o, e) => 
				{
					editor.PutBoolean (DONT_SHOW_AGAIN, true);
					editor.Commit ();
				})
				.SetNeutralButton("Remind me Later", (o, e) => 
				{
						// Restarting both the clock and the count means another ten launches and
						// seven more days must pass before the next prompt.
						editor.PutLong (DATE_FIRST_LAUNCH, DateTime.UtcNow.Ticks)
								.PutLong (LAUNCH_COUNT, 0);
						editor.Commit ();
				})
				.Show();

	    }
	}
}
