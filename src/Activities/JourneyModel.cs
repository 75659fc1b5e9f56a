using Newtonsoft.Json;

namespace BusArrivals.Activities
{
    /// <summary>
    /// The two ends of a planned journey, with the names shown for them.
    /// </summary>
    public class JourneyModel
    {
        public string StartName { get; set; }
        public string EndName { get; set; }
        public JourneyLocation StartLocation { get; set; }
        public JourneyLocation EndLocation { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static JourneyModel FromJson(string json)
        {
            return JsonConvert.DeserializeObject<JourneyModel>(json);
        }
    }

    public class JourneyLocation
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
