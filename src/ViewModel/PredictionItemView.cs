using System;
using System.Globalization;
using BusArrivals.Core.Tfl;
using BusArrivals.Core.Tfl.Api;

namespace BusArrivals.ViewModel
{
    /// <summary>
    /// One arrival row, from a TfL prediction or a Darwin service. ExpectedArrival is kept in UTC,
    /// so due minutes are worked out again whenever the row is shown, also after a JSON round trip.
    /// </summary>
    public class PredictionItemView
    {
        public string LineName { get; set; }
        public string LineId { get; set; }
        public string PlatformName { get; set; }
        public string PlatformRail { get; set; }
        public string Towards { get; set; }
        public string DestinationName { get; set; }
        public string Direction { get; set; }
        public string ModeName { get; set; }
        public string VehicleId { get; set; }
        public string DarwinServiceId { get; set; }
        public string DarwinSta { get; set; }
        public string DarwinStd { get; set; }
        public TransportMode TransportMode { get; set; }
        public DateTime ExpectedArrival { get; set; }

        public static PredictionItemView FromTfl(Prediction prediction)
        {
            DateTime expected;
            if (!DateTime.TryParse(prediction.ExpectedArrival, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out expected))
            {
                int.TryParse(prediction.TimeToStation, out int seconds);
                expected = DateTime.UtcNow.AddSeconds(seconds);
            }

            return new PredictionItemView
            {
                LineName = prediction.LineName,
                LineId = prediction.LineId,
                PlatformName = prediction.PlatformName,
                Towards = prediction.Towards,
                DestinationName = prediction.DestinationName,
                Direction = prediction.Direction,
                ModeName = prediction.ModeName,
                VehicleId = prediction.VehicleId,
                TransportMode = prediction.TransportMode,
                ExpectedArrival = expected
            };
        }

        /// <summary>
        /// LineId holds the operator code, which Searcher maps to a TfL line id. The expected time
        /// is the estimated departure, else the scheduled one, else the arrival ones.
        /// </summary>
        public static PredictionItemView FromDarwin(DarwinStopPredictionItem item)
        {
            return new PredictionItemView
            {
                LineName = item.Operator,
                LineId = item.OperatorCode,
                PlatformRail = item.Platform,
                DestinationName = item.Destination?.LocationName,
                ModeName = "national-rail",
                DarwinServiceId = item.ServiceID,
                DarwinSta = DarwinTime(item.Sta, item.Eta),
                DarwinStd = DarwinTime(item.Std, item.Etd),
                TransportMode = TransportMode.NationalRail,
                ExpectedArrival = ClockTimeToUtc(item.Etd) ?? ClockTimeToUtc(item.Std) ?? ClockTimeToUtc(item.Eta) ?? ClockTimeToUtc(item.Sta) ?? DateTime.UtcNow
            };
        }

        /// <summary>
        /// Whole minutes to go, or "due" under one minute.
        /// </summary>
        public string GetDue()
        {
            var minutes = (int)(ExpectedArrival - DateTime.UtcNow).TotalMinutes;
            return minutes < 1 ? "due" : minutes + " min";
        }

        /// <summary>
        /// The local clock time of the expected arrival, e.g. "14:05".
        /// </summary>
        public string GetEstimated()
        {
            return ExpectedArrival.ToLocalTime().ToString("HH:mm");
        }

        /// <summary>
        /// The scheduled time, followed by the estimate when that is not "On time", e.g.
        /// "12:04 (Delayed)".
        /// </summary>
        private static string DarwinTime(string scheduled, string estimated)
        {
            if (string.IsNullOrEmpty(scheduled) || string.IsNullOrEmpty(estimated) || estimated == "On time")
            {
                return scheduled;
            }
            return scheduled + " (" + estimated + ")";
        }

        /// <summary>
        /// Reads an "HH:mm" board time as the nearest such local time to now; other text gives
        /// null.
        /// </summary>
        private static DateTime? ClockTimeToUtc(string time)
        {
            DateTime clock;
            if (!DateTime.TryParseExact(time, "HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out clock))
            {
                return null;
            }
            var local = DateTime.Today.Add(clock.TimeOfDay);
            var now = DateTime.Now;
            if (local - now > TimeSpan.FromHours(12))
            {
                local = local.AddDays(-1);
            }
            else if (now - local > TimeSpan.FromHours(12))
            {
                local = local.AddDays(1);
            }
            return local.ToUniversalTime();
        }
    }
}
