/*
 * String constants used as keys for passing values between parts of the app, grouped into a set of
 * general stop and line keys and a nested set for journey data.
 */
namespace BusArrivals.Core.Model
{
    public class BundleKeys
    {
        /// <summary>
        /// Each top-level key is built with nameof, so its value is exactly the constant's own
        /// name; renaming a constant also changes the key string that readers and writers must
        /// agree on.
        /// </summary>
        public const string LineId = nameof(LineId);
        public const string LineName = nameof(LineName);
        public const string TransportMode = nameof(TransportMode);
        public const string NaptamId = nameof(NaptamId);
        public const string VehicleId = nameof(VehicleId);
        public const string StationName = nameof(StationName);
        public const string PlatformName = nameof(PlatformName);
        public const string Towards = nameof(Towards);
        public const string Direction = nameof(Direction);
        public const string IncludePredictionsTab = nameof(IncludePredictionsTab);
        public const string RailServiceId = nameof(RailServiceId);
        public const string RailCrs = nameof(RailCrs);

        /// <summary>
        /// Journey keys use literal strings rather than nameof, so their values differ from their
        /// identifiers (TflStrResult holds "JourneyStr") and stay fixed if a constant is renamed.
        /// </summary>
        public static class Journey
        {
            public const string TflStrResult = "JourneyStr";
            public const string AddressFrom = "journey_from";
            public const string AddressTo = "journey_to";
            public const string LocationId = "LOCATION_ID";
            public const string PlaceQuery = "PLACE_QYERY";
            public const string HistoryItem = "HISTORY_ITEM";
            public const string SearchPlaceItem = "SEARCH_PLACE_ITEM";
            public const string Model = "JOURNEY_MODEL";
        }
    }
}
