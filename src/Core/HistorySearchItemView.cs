using System;

namespace BusArrivals.Core
{
    /// <summary>
    /// A place in the journey planner's list: an autocomplete prediction, or a place picked before
    /// with its coordinates, so it can be picked again without fetching it. Equal when the place
    /// ids match.
    /// </summary>
    public class HistorySearchItemView : IEquatable<HistorySearchItemView>
    {
        public string PlaceId { get; set; }
        public string FirstLine { get; set; }
        public string SecondLine { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }

        public bool Equals(HistorySearchItemView other)
        {
            return other != null && other.PlaceId == PlaceId;
        }
    }
}
