/*
 * Plain data models for transport API responses: stops and their lines, search matches, route
 * sequences, arrival predictions, disruptions, places, timetables and error bodies. Many numeric
 * and date-time fields are held as strings, so callers must parse them and handle null themselves.
 * Only a few members hold logic. Prediction.TransportMode turns the raw mode name into the
 * view-model enum. StopPoint.GetLineNames picks the stop's line names through its mode groups,
 * chosen by StopType against the StopTypes constants. Place and StopPoint read single values out
 * of their AdditionalProperties key/value lists.
 */
using System.Collections.Generic;
using ViewModel = BusArrivals.ViewModel;
using System.Linq;
using System;

namespace BusArrivals.Core.Tfl.Api
{
    /// <summary>
    /// Stop entry shared by search matches, route sequences and timetable responses; Lines holds
    /// the identifiers of the lines calling there.
    /// </summary>
    public class MatchedStop
    {
        public string StationId { get; set; }
        public string IcsId { get; set; }

        public string TopMostParentId { get; set; }

        public string[] Modes { get; set; }

        public string StopType { get; set; }

        public bool Status { get; set; }

        public string Id { get; set; }

        public string Name { get; set; }

        public double Lat { get; set; }

        public double Lon { get; set; }

        public string ParentId { get; set; }

        public string Towards { get; set; }

        public string StopLetter { get; set; }

        public List<Identifier> Lines { get; set; }

        public bool IsFavourite { get; set; }

    }

    public class StopPointSequence
    {
        public string LineId { get; set; }

        public string LineName { get; set; }

        public string Direction { get; set; }

        public long BranchId { get; set; }

        /// <summary>
        /// NextBranchIds and PrevBranchIds hold other BranchId values, so a caller can chain
        /// branches of the same line; either may be null or empty.
        /// </summary>
        public long[] NextBranchIds { get; set; }

        public long[] PrevBranchIds { get; set; }

        public string ServiceType { get; set; }

        public List<MatchedStop> StopPoint { get; set; }
    }

    public class OrderedRoute
    {
        public string Name { get; set; }

        public string[] NaptanIds { get; set; }

        public string ServiceType { get; set; }
    }

    public class Crowding
    {
    }

    /// <summary>
    /// Arrival prediction for one vehicle at one stop. TimeToStation, Bearing, ExpectedArrival and
    /// TimeStamp are strings, so a caller must parse, for example, "120" into a number before doing
    /// arithmetic.
    /// </summary>
    public class Prediction
    {
        public string Type { get; set; } //	string <string>
        public string Bearing { get; set; }// 	integer or null <int32> Required
        public string CurrentLocation { get; set; }// 	string
        public string DestinationName { get; set; }// 	string
        public string DestinationNaptanId { get; set; }// 	string
        public string Direction { get; set; }// 	string
        public string ExpectedArrival { get; set; }// 	string <date-time>
        public string Id { get; set; }// 	string
        public string LineId { get; set; }// 	string
        public string LineName { get; set; }// 	string
        public string ModeName { get; set; }// 	string
        public string NaptanId { get; set; }// 	string
        public int OperationType { get; set; }// 	integer or null <int32>
        public string PlatformName { get; set; }// 	string
        public string StationName { get; set; }// 	string
        public string TimeToLive { get; set; }// 	string <date-time>
        public string TimeToStation { get; set; }// 	integer or null <int32>
        public string Towards { get; set; }// 	string
        public string VehicleId { get; set; }// 	string
        public string TimeStamp { get; set; }// 	string<date - time>
        public PredictionTiming Timing { get; set; }

        /// <summary>
        /// Exact, case-sensitive match on ModeName. "dlr" and "tflrail" fold into Tube alongside
        /// "tube". Any other value, including null, "Bus" or "national-rail", falls to Unknown.
        /// </summary>
        public ViewModel.TransportMode TransportMode
        {
            get
            {
                switch (ModeName)
                {
                    case "bus":
                        return ViewModel.TransportMode.Bus;

                    case "tube":
                        return ViewModel.TransportMode.Tube;

                    case "dlr":
                        return ViewModel.TransportMode.Tube;

                    case "tflrail":
                        return ViewModel.TransportMode.Tube;

                    case "overground":
                        return ViewModel.TransportMode.Overground;

                    default:
                        return ViewModel.TransportMode.Unknown;
                }
            }
        }
    }

    /// <summary>
    /// Source and timing metadata attached to each Prediction.
    /// </summary>
    public class PredictionTiming
    {
        public string Type { get; set; }        //  string <string> = ["Transient", "Measured", "Estimated", "Scheduled", "Threshold"]
        public string CountdownServerAdjustment { get; set; }       //string
        public string Insert { get; set; }      //string <date-time>
        public string Read { get; set; }        //string <date-time>
        public string Received { get; set; }        //string <date-time>
        public string Sent { get; set; }        //string <date-time>
        public string Source { get; set; }      //string
    }
    /// <summary>
    /// Ties a stop's Naptan and station codes to the ids of the lines serving it.
    /// </summary>
    public class LineGroup
    {
        public string NaptanIdReference { get; set; }//	string

        public string StationAtcoCode { get; set; } //string

        public List<string> LineIdentifier { get; set; }//	string
    }

    /// <summary>
    /// Groups line ids by mode name; StopPoint.GetLineNames filters these groups by mode to decide
    /// which lines to report.
    /// </summary>
    public class LineModeGroup
    {
        public string ModeName { get; set; }//	string

        public List<string> LineIdentifier { get; set; }//	string
    }

    /// <summary>
    /// Full stop record. Children can nest further StopPoint entries, so a station may contain its
    /// platforms or stop points.
    /// </summary>
    public class StopPoint
    {
        public string Id { get; set; }//		string

        public string NaptanId { get; set; }

        public string[] Modes { get; set; }

        public string IcsCode { get; set; }

        public string SmsCode { get; set; }

        public string StopType { get; set; }//		string Enum: "NaptanMetroStation" "NaptanPublicBusCoachTram" "NaptanRailStation" "NaptanCoachBay"

        public string StopLetter { get; set; }//		string

        public double Lat { get; set; }

        public double Lon { get; set; }

        public string CommonName { get; set; }//		string

        public List<Identifier> Lines { get; set; }

        public List<LineGroup> LineGroup { get; set; }
        public List<LineModeGroup> LineModeGroups { get; set; }

        public List<AdditionalProperties> AdditionalProperties { get; set; }//		[...]

        public List<StopPoint> Children { get; set; }//		[...]

        /// <summary>
        /// Builds a mode list from StopType, then keeps the ids from the LineModeGroups with those
        /// modes, then returns the Name of each entry in Lines whose Id is among them. Example: a
        /// NaptanMetroStation with groups {tube: [central]} and {bus: [25]}, and Lines
        /// Central/central and 25/25, yields ["Central"]. An unrecognised StopType gives no modes
        /// and so an empty array.
        /// </summary>
        public string[] GetLineNames()
        {
            var modes = new List<string>();

            // Plain string equality, so a StopType that differs only in case from the constant
            // selects no modes.
            if(this.StopType == StopTypes.NaptanPublicBusCoachTram || this.StopType == StopTypes.NaptanCoachBay)
            {
                modes.Add("bus");
            }
            else if(this.StopType == StopTypes.NaptanMetroStation)
            {
                modes.Add("tube");
                modes.Add("dlr");
            }
            else if (this.StopType == StopTypes.NaptanRailStation)
            {
                modes.Add("overground");
                modes.Add("national-rail");
                modes.Add("tflrail");
            }

            // Null LineModeGroups leaves lines null. Each group whose mode matches must have a
            // non-null LineIdentifier, or SelectMany throws.
            var lines = this.LineModeGroups?
                .Where(x => modes.Contains(x.ModeName))?
                        .SelectMany(x => x.LineIdentifier)?.ToList();

            // The null check inside the filter makes a missing mode-group list drop every line
            // instead of throwing.
            var lineNames = this.Lines?
                .Where(x => lines != null && lines.Contains(x.Id))?
                .Select(x => x.Name)?
                .ToArray();

            // Never returns null: null Lines becomes an empty array, so callers can join or count
            // the result directly.
            return lineNames ?? new string[] {};
        }

        /// <summary>
        /// Returns the Value of the first property with Category "Direction" and Key "Towards". It
        /// returns null when the list is null or nothing matches; both comparisons are
        /// case-sensitive.
        /// </summary>
        public string GetTowardsDirection()
        {
            var directions = this.AdditionalProperties;

            if (directions == null)
                return null;

            return directions.FirstOrDefault(x => x.Category == "Direction" && x.Key == "Towards")?.Value;
        }

        public bool IsFavourite { get; set; }
    }

    public class AdditionalProperties
    {
        /// <summary>
        /// Generic category/key/value entry that StopPoint and Place search by string to reach
        /// optional data.
        /// </summary>
        public string Category { get; set; }//	string 	Enum: "Description" "Direction" "Information" "Service" "Geo" "Location" "OutOfServiceInterval" "Text"
        public string Key { get; set; }//	string
        public string SourceSystemKey { get; set; }//	string
        public string Value { get; set; } //string
    }

    public class LineDisruption
    {
        public string Category { get; set; }//	string
        public string CategoryDescription { get; set; }//	string
        public string Created { get; set; }//	string <date-time>
        public string CommonName { get; set; }//	string
        public string Description { get; set; }//	string
        public string FromDate { get; set; }//	string <date-time>
        public string Type { get; set; }//		string <string>
    }

    public class StopDisruption
    {
        public string Type { get; set; }//		string <string>
        public string Appearance { get; set; }//		Appearance (string, optional) = ['Icon', 'Overlay', 'Undefined'],
        public string AtcoCode { get; set; }//		string
        public string CommonName { get; set; }//		string
        public string Description { get; set; }//		string
        public string FromDate { get; set; }//		string <date-time>
        public string Mode { get; set; }//		string
        public string StationAtcoCode { get; set; }//		string
        public string ToDate { get; set; }//		string <date-time>	 
    }

    public class Place
    {
        public string Id { get; set; }//		string
        public string Url { get; set; }//		string
        public string CommonName { get; set; }//		string
        public string PlaceType { get; set; }//		string
        public double Lat { get; set; }//	number <double>
        public double Lon { get; set; }//	number <double>
        public List<AdditionalProperties> AdditionalProperties { get; set; }

        /// <summary>
        /// Property, not a method. It matches on Key only, ignoring Category, and takes the first
        /// "imageUrl" entry; it is null when the list is null or has no such key.
        /// </summary>
        public string GetImageUrl
        {
            get
            {
                var additionalInfo = AdditionalProperties;

                if (additionalInfo == null)
                    return null;

                return additionalInfo.FirstOrDefault(x => x.Key == "imageUrl")?.Value;
            }
        }

        /// <summary>
        /// Same lookup as GetImageUrl with key "videoUrl"; the first match wins.
        /// </summary>
        public string GetVideoUrl
        {
            get
            {
                var additionalInfo = AdditionalProperties;

                if (additionalInfo == null)
                    return null;

                return additionalInfo.FirstOrDefault(x => x.Key == "videoUrl")?.Value;
            }
        }

    }

    /// <summary>
    /// Error body returned by the API. ApiResult keeps it in ApiError and exposes Message through
    /// ErrorMessage.
    /// </summary>
    public class ApiError
    {
        public string ExceptionType { get; set; }//	string
        public string HttpStatus { get; set; }//	string
        public int HttpStatusCode { get; set; }//	an integer
        public string Message { get; set; } //string
        public string RelativeUri { get; set; }//	string
        public string TimestampUtc { get; set; }//	string <date-time>
    }

    /// <summary>
    /// Raw StopType strings that StopPoint.GetLineNames, CachedStopPoint.StopType and
    /// CachedStopPoint.IsRail compare against.
    /// </summary>
    public class StopTypes
    {
        public const string NaptanMetroStation = "NaptanMetroStation";
        public const string NaptanPublicBusCoachTram = "NaptanPublicBusCoachTram";
        public const string NaptanRailStation = "NaptanRailStation";
        public const string NaptanCoachBay = "NaptanCoachBay";

    }

    /// <summary>
    /// Stop search results. Total is sent separately from Matches, so it need not equal
    /// Matches.Count.
    /// </summary>
    public class SearchResponse
    {
        public List<MatchedStop> Matches { get; set; }
        public string Query { get; set; }
        public int Total { get; set; }
    }

    public class TimetableResponse
    {
        public string Direction { get; set; }

        public string LineId { get; set; }

        public string LineName { get; set; }

        public MatchedStop[] Stations { get; set; }

        public MatchedStop[] Stops { get; set; }

        public Timetable Timetable { get; set; }

        public string StatusErrorMessage { get; set; }
    }

    /// <summary>
    /// DepartureStopId names the stop the schedules are counted from; each route pairs its
    /// schedules with station intervals.
    /// </summary>
    public class Timetable
    {
        public string DepartureStopId { get; set; }

        public TimetableRoute[] Routes { get; set; }
    }

    public class TimetableRoute
    {
        public Schedule[] Schedules { get; set; }

        public StationInterval[] StationIntervals { get; set; }
    }

    public class Schedule
    {
        public string Name { get; set; }

        public KnownJourney FirstJourney { get; set; }

        public KnownJourney LastJourney { get; set; }

        public KnownJourney[] KnownJourneys { get; set; }

        public Period[] Periods { get; set; }

    }

    /// <summary>
    /// Hour and Minute are strings; a caller must parse them, for example "07" and "05", to build a
    /// clock time.
    /// </summary>
    public class KnownJourney
    {
        public string Hour { get; set; }

        public double IntervalId { get; set; }

        public string Minute { get; set; }
    }

    /// <summary>
    /// Period bounded by two clock times, whose Hour and Minute are also strings.
    /// </summary>
    public class Period
    {
        public string Type { get; set; }

        public TwentyFourHourClockTime FromTime { get; set; }

        public TwentyFourHourClockTime ToTime { get; set; }
    }

    public class TwentyFourHourClockTime
    {
        public string Hour { get; set; }

        public string Minute { get; set; }
    }

    /// <summary>
    /// Per-station offsets: each Interval names a stop and its time to arrival as a double.
    /// </summary>
    public class StationInterval
    {
        public string Id { get; set; }

        public Interval[] Intervals { get; set; }

    }

    public class Interval
    {
        public string StopId { get; set; }

        public double TimeToArrival { get; set; }
    }
}
