/*
 * Flat stop record with its lines packed into one comma-separated string; StopType defaults to the
 * bus stop type, and IsRail holds only for the rail-station type.
 */
using System;
using BusArrivals.Core.Tfl.Api;

namespace BusArrivals.Core.Tfl
{
    public class CachedStopPoint
    {
        public CachedStopPoint()
        {

        }

        public string StopType = StopTypes.NaptanPublicBusCoachTram;
        public string CommonName { get; set; }

        public string NaptanId { get; set; }

        public double Lat { get; set; }
        public double Lon { get; set; }
        public string StopLetter { get; set; }
        public string Towards { get; set; }

        public string Lines { get; set; }

        public string[] GetLineNames()
        {           
            // Lines must not be null or Split throws; "Central,25" gives ["Central", "25"], with
            // no trimming.
            return Lines.Split(',');
        }

        public bool IsFavourite { get; set; }
        public string Crs { get; set; }
        public string SmsCode { get; set; }
        public bool IsRail => StopType == StopTypes.NaptanRailStation;
    }
}
