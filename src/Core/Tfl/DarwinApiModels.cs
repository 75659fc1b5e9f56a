/*
 * Plain data types that the Darwin calls fill in. They cover a station board with its merged
 * service items and their origin and destination stops, the ordered stop list for one service, and
 * a generic wrapper that carries either a value or the exception raised in its place.
 */
using System;
using System.Collections.Generic;

namespace BusArrivals.Core.Tfl
{
    public class DarwinStopPrediction
    {
        public DateTime GeneratedAt { get; set; }
        public string LocationName { get; set; }
        public string Crs { get; set; }
        public string[] NrccMessages { get; set; }
        public bool PlatformAvailable { get; set; }
        public bool AreServicesAvailable { get; set; }

        public List<DarwinStopPredictionItem> Predictions { get; set; }
    }

    public class DarwinStopPredictionItem
    {
        /// <summary>
        /// Built from only the first origin or destination entry the service reports, and null when
        /// it reports none.
        /// </summary>
        public DarwinStop Origin { get; set; } // expect only one
        public DarwinStop Destination { get; set; } // expect only one
        public string Rsid { get; set; }
        /// <summary>
        /// Times are kept as the strings the service supplies and are not parsed.
        /// </summary>
        public string Eta { get; set; }
        public string Sta { get; set; }
        public string Etd { get; set; }
        public string Std { get; set; }
        public string Platform { get; set; }
        public string Operator { get; set; }
        public string OperatorCode { get; set; }
        public bool IsCancelled { get; set; }
        public int Length { get; set; }
        public string CancelReason { get; set; }
        public string DelayReason { get; set; }
        public string ServiceID { get; set; }
        public string[] AdhocAlerts { get; set; }
    }

    public class DarwinStop
    {
        public string LocationName { get; set; }
        public string Crs { get; set; }
        public string Via { get; set; }
        public string FutureChangeTo { get; set; }
        public bool AssocIsCancelled { get; set; }
    }

    public class DarwinLinePrediction
    {
        public string Name { get; set; }
        public string Crs { get; set; }
        public string Time { get; set; }

        /// <summary>
        /// True for stops before the queried station in the GetServiceDetails list; the station
        /// itself and later stops leave it false.
        /// </summary>
        public bool Previous { get; set; }
    }

    public class DarwinApiResult<T>
    {
        public T Success { get; set; }
        public System.Exception Exception { get; set; }

        /// <summary>
        /// Needs both a value and no exception; an empty list still counts as success because only
        /// null is checked.
        /// </summary>
        public bool IsSuccess => Success != null && Exception == null;
        public string ErrorMessage => Exception?.Message;
    }
}
