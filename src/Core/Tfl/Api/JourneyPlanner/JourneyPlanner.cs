/*
 * Models for journey-planner results. ItineraryResult extends the abstract JourneyResult, which
 * carries the search criteria, the from/to/via vector and a recommended cache age in minutes.
 * Journeys hold legs and a fare breakdown. TimeAdjustments offers earliest, earlier, later and
 * latest alternatives, each with its own Uri for a follow-up query. Several classes set up their
 * collections in constructors so that callers can enumerate them. RouteOption can turn itself into
 * an Identifier.
 */
using System;
using System.Collections.Generic;

namespace BusArrivals.Core.Tfl.Api.JourneyPlanner
{
   
    /// <summary>
    /// Shared envelope for planner responses; in this code only ItineraryResult derives from it.
    /// </summary>
    public abstract class JourneyResult 
    {
        public int RecommendedMaxAgeMinutes { get; set; }
        public SearchCriteria SearchCriteria { get; set; }
        public JourneyVector JourneyVector { get; set; } 
    }

    public class JourneyVector
    {
        public string From { get; set; }
        public string To { get; set; }
        public string Via { get; set; }
        public string Uri { get; set; }
    }

    public class SearchCriteria
    {
        public DateTime DateTime { get; set; }
        public DateTimeType DateTimeType { get; set; }  
        public TimeAdjustments TimeAdjustments { get; set; }
    }

    /// <summary>
    /// Four alternative search times, each a TimeAdjustment whose Uri repeats the query at that
    /// time.
    /// </summary>
    public class TimeAdjustments
    {
        public TimeAdjustment Earliest { get; set; }
        public TimeAdjustment Earlier { get; set; }
        public TimeAdjustment Later { get; set; }
        public TimeAdjustment Latest { get; set; }
    }

    public class TimeAdjustment
    {
        public string Date { get; set; }
        public string Time { get; set; }
        public string TimeIs { get; set; }
        public string Uri { get; set; }
    }

    //GET /Journey/JourneyResults Journey Planner

    public class ItineraryResult : JourneyResult
    {
        public List<Journey> Journeys { get; set; }
        public List<Line> Lines { get; set; }
        public JourneyPlannerCycleHireDockingStationData CycleHireDockingStationData { get; set; }
        public List<string> StopMessages { get; set; }
    }

    public class Journey
    {
        public DateTime StartDateTime { get; set; }

        //Total travel time in minutes
        public int Duration { get; set; }

        public DateTime ArrivalDateTime { get; set; }

        public List<Leg> Legs { get; set; }

        public JourneyFare Fare { get; set; }
    }

    /// <summary>
    /// The parameterless constructor leaves every property at its default (null). The other sets
    /// all four properties, and both dates may be null.
    /// </summary>
    public class PlannedWork
    {
        public PlannedWork()
        {

        }
        public PlannedWork(string id, string description, DateTime? createdDateTime, DateTime? lastUpdateDateTime)
        {
            Id = id;
            Description = description;
            CreatedDateTime = createdDateTime;
            LastUpdateDateTime = lastUpdateDateTime;
        }
        public string Id { get; set; }

        public string Description { get; set; }

        public DateTime? CreatedDateTime { get; set; }

        public DateTime? LastUpdateDateTime { get; set; }
    }

    public class Path
    {
        /// <summary>
        /// StopPoints starts as an empty list, so it can be enumerated without a null check unless
        /// it is reassigned. Elevation is not set and stays null.
        /// </summary>
        public Path()
        {
            StopPoints = new List<Identifier>();
        }

        public string LineString { get; set; }

        public IEnumerable<Identifier> StopPoints { get; set; }

        public List<JpElevation> Elevation { get; set; }
    }

    public class Obstacle
    {
        public string Type { get; set; }

        public string Incline { get; set; }

        public int StopId { get; set; }

        public string Position { get; set; }
    }

    public class JourneyFare
    {
        public int TotalCost { get; set; }

        public List<Fare> Fares { get; set; }

        public List<FareCaveat> Caveats { get; set; }
    }

    public class FareCaveat
    {
        public string Text { get; set; }

        public string Type { get; set; }
    }

    public class FareTap
    {
        public string AtcoCode { get; set; }

        public FareTapDetails TapDetails { get; set; }
    }

    public class FareTapDetails
    {
        public string ModeType { get; set; }

        public string ValidationType { get; set; }

        public string HostDeviceType { get; set; }

        public string BusRouteId { get; set; }

        public int NationalLocationCode { get; set; }

        public DateTime TapTimestamp { get; set; }
    }

    public class Instruction
    {
        /// <summary>
        /// Steps starts empty so callers can add to it at once; Summary and Detailed stay null.
        /// </summary>
        public Instruction()
        {
            Steps = new List<InstructionStep>();
        }
        public string Summary { get; set; }
        public string Detailed { get; set; }

        public List<InstructionStep> Steps { get; set; }
    }

    public class PathAttribute
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class Point
    {
        public double Lat { get; set; }
        public double Lon { get; set; }
    }

    public class RouteOption
    {
        /// <summary>
        /// Directions starts empty while Id and Name stay null.
        /// </summary>
        public RouteOption()
        {
            Directions = new List<string>();
        }
        /// <summary>
        /// Directions keeps the reference it is given, so it is null if null is passed.
        /// </summary>
        public RouteOption(string name, IEnumerable<string> directions)
        {
            Name = name;
            Directions = directions;
        }
        public RouteOption(string Id, 
            string name, 
            IEnumerable<string> directions, string lineStatus, string lineStatusDetail)
        {
            this.Id = Id;
            this.Name = name;
            this.Directions = directions;
        }

        public string Id {get;set;}
        public string Name { get; set; }

        public IEnumerable<string> Directions { get; set; }
        
        /// <summary>
        /// No constructor sets LineIdentifier; it stays null until it is assigned.
        /// </summary>
        public Identifier LineIdentifier {get;set;}

        /// <summary>
        /// Id is already a string, so its invariant-culture ToString returns it unchanged; a null
        /// Id throws. Example: Id "12", Name "N" gives an Identifier with Id "12", Type
        /// "RouteOption" and Uri "/RouteOption/12".
        /// </summary>
        public Identifier ToIdentifier()
        {
            return new Identifier()
            {
                Id = Id.ToString(System.Globalization.CultureInfo.InvariantCulture),
                Name = Name,
                Type = nameof(RouteOption), 
                Uri = "/RouteOption/" + Id
            };
        }
    }

}
