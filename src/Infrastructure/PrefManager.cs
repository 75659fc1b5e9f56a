using Android.Content;

namespace BusArrivals.Infrastructure
{
    /// <summary>
    /// The app's settings kept in shared preferences.
    /// </summary>
    public class PrefManager
    {
        private const string PreferencesName = "settings";
        private const string BusRefreshRateIndexKey = "BusRefreshRateIndex";

        /// <summary>
        /// One entry per choice of the auto refresh dialog: no refresh, 15 s, 30 s, 1 min, 2 min.
        /// </summary>
        private static readonly int[] BusRefreshMiliseconds = { 0, 15000, 30000, 60000, 120000 };

        private readonly ISharedPreferences _preferences;

        public PrefManager(Context context)
        {
            _preferences = context.GetSharedPreferences(PreferencesName, FileCreationMode.Private);
        }

        public int BusRefreshRateIndex
        {
            get { return _preferences.GetInt(BusRefreshRateIndexKey, 0); }
            set
            {
                var editor = _preferences.Edit();
                editor.PutInt(BusRefreshRateIndexKey, value);
                editor.Commit();
            }
        }

        /// <summary>
        /// Zero means no auto refresh.
        /// </summary>
        public int GetBusRefreshtMilisecondsInterval()
        {
            var index = BusRefreshRateIndex;
            return index >= 0 && index < BusRefreshMiliseconds.Length ? BusRefreshMiliseconds[index] : 0;
        }
    }
}
