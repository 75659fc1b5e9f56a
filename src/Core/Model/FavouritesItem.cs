/*
 * Holds one stop's settable details: its NaPTAN id, display names, platform, direction text, stop
 * type and served line names.
 */
namespace BusArrivals.Core.Model
{
    public class FavouritesItem
    {
        public string[] LineNames { get; set; }
        public string NaptanId { get; set; }
        public string PlatformName { get; set; }
        public string FriendlyName { get; set; }
        public string Towards { get; set; }
        public string StationName { get; set; }
        public string StopType { get; set; }
    }

}
