using System.Collections.Generic;

namespace BusArrivals.Core.Tfl.Api
{
    /// <summary>
    /// A line's route for one direction or both: the ordered stop ids of each variant, the stops
    /// of each branch and the shape of each, where LineStrings hold "[[[lon,lat],...]]".
    /// </summary>
    public class RouteSequence
    {
        public List<OrderedRoute> OrderedLineRoutes { get; set; }

        public List<StopPointSequence> StopPointSequences { get; set; }

        public string[] LineStrings { get; set; }
    }
}
