using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using BusArrivals.Adapters;
using BusArrivals.Core.Tfl.Api;

namespace BusArrivals.Activities.Fragments
{
    /// <summary>
    /// The journey planner's modes: one row per mode that TfL names, checked when the planner may
    /// use it. The checked modes are saved when the screen is left.
    /// </summary>
    public class JourneySettingsFragment : Fragment
    {
        private const string PreferencesName = "journey_settings";
        private const string ModesKey = "Modes";

        private JourneySettingsAdapter _adapter;

        /// <summary>
        /// The chosen modes as TfL names separated by commas, e.g. "bus,tube"; every mode until
        /// the settings are first saved, and "walking" when none is chosen.
        /// </summary>
        public static string GetJourneyModes(Context context)
        {
            var prefs = context.GetSharedPreferences(PreferencesName, FileCreationMode.Private);
            return prefs.GetString(ModesKey, null) ?? string.Join(",", GetTflModes().Values);
        }

        /// <summary>
        /// Each mode that has a Description, with that description, its TfL name.
        /// </summary>
        private static Dictionary<VehicleMode, string> GetTflModes()
        {
            return Enum.GetValues(typeof(VehicleMode)).Cast<VehicleMode>()
                .Select(x => new { Mode = x, Description = typeof(VehicleMode).GetField(x.ToString()).GetCustomAttribute<DescriptionAttribute>()?.Description })
                .Where(x => x.Description != null)
                .ToDictionary(x => x.Mode, x => x.Description);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            ((BaseActivity)Activity).SetSupportActionBarTitle("Journey Settings", "");

            var view = inflater.Inflate(Resource.Layout.fragment_journey_settings, container, false);

            var chosen = GetJourneyModes(Activity).Split(',');
            var items = GetTflModes().Select(x => new JourneySettingsItem
            {
                Name = Regex.Replace(x.Key.ToString(), "(?<=[a-z])(?=[A-Z])", " "),
                TflId = x.Value,
                Checked = chosen.Contains(x.Value),
                ImageResourceId = GetImageResourceId(x.Key),
                SettingId = (int)x.Key
            }).ToList();

            _adapter = new JourneySettingsAdapter();
            var recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerView);
            recyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
            recyclerView.SetAdapter(_adapter);
            _adapter.SetItems(items);

            return view;
        }

        public override void OnPause()
        {
            var modes = string.Join(",", _adapter.Items.Where(x => x.Checked).Select(x => x.TflId));
            var editor = Activity.GetSharedPreferences(PreferencesName, FileCreationMode.Private).Edit();
            editor.PutString(ModesKey, modes.Length > 0 ? modes : "walking");
            editor.Commit();
            base.OnPause();
        }

        private static int GetImageResourceId(VehicleMode mode)
        {
            switch (mode)
            {
                case VehicleMode.Bus:
                    return Resource.Drawable.ic_badge_bus_24dp;
                case VehicleMode.Tube:
                case VehicleMode.Dlr:
                case VehicleMode.CableCar:
                    return Resource.Drawable.ic_badge_tube_24dp;
                default:
                    return Resource.Drawable.ic_train;
            }
        }
    }
}
