using System;
using System.Collections.Generic;

namespace BusArrivals.Core.Tfl.Api.JourneyPlanner
{
    /// <summary>
    /// One part of a journey on a single mode. Duration is in minutes and Distance in metres; Path
    /// holds "[[lat,lon],...]" and the stops passed.
    /// </summary>
    public class Leg
    {
        public DateTime DepartureTime { get; set; }

        public DateTime ArrivalTime { get; set; }

        public int Duration { get; set; }

        public double Distance { get; set; }

        public Identifier Mode { get; set; }

        public Instruction Instruction { get; set; }

        public StopPoint DeparturePoint { get; set; }

        public Path Path { get; set; }

        public List<RouteOption> RouteOptions { get; set; }

        public bool IsDisrupted { get; set; }
    }
}
