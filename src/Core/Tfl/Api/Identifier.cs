namespace BusArrivals.Core.Tfl.Api
{
    /// <summary>
    /// A reference to a line, mode or stop as the service names it.
    /// </summary>
    public class Identifier
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Uri { get; set; }

        public string Type { get; set; }
    }
}
