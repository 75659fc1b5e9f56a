// Replacement of TfL's Unified API for local runs and tests: the stops, lines, timetables and statuses of data/tfl.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TflApi
{
    /// <summary>A stop point: station or bus stop area (with children), platform or bus stop.</summary>
    public class Stop
    {
        public string Id, Name, Type, Letter, Sms, Towards, Platform;
        /// <summary>The vehicle feed sends "null" as this stop's letter, as TfL's does for some stops.</summary>
        public bool VehicleFeedNoLetter;
        public double Lat, Lon;
        public Stop Parent;
        public List<Stop> Children = new List<Stop>();
        public List<Line> Lines = new List<Line>();
        public Stop Top => Parent ?? this;
    }

    /// <summary>One direction of a line: ordered stops with minutes from the origin.</summary>
    public class Route
    {
        public Line Line;
        public string Direction;
        public int DirIndex;
        public List<Stop> Stops = new List<Stop>();
        public List<int> Offsets = new List<int>();
        /// <summary>Platform child per stop for tube lines, else null.</summary>
        public List<Stop> Platforms = new List<Stop>();
        public int Duration => Offsets[Offsets.Count - 1];
        public Stop Destination => Stops[Stops.Count - 1];
    }

    public class Line
    {
        public string Id, Name, Mode, Fleet;
        public List<Route> Routes = new List<Route>();
        /// <summary>Day type name -> first departure, last departure (minutes after the service day's midnight), headway.</summary>
        public Dictionary<string, int[]> Days = new Dictionary<string, int[]>();
        public int FleetSize;
    }

    /// <summary>A weekly validity window, local London time.</summary>
    public class Window
    {
        public HashSet<DayOfWeek> Days;
        public int From, To;

        /// <summary>The occurrences ([start, end), local) that overlap [a, b]; a == b asks for the one holding that instant.</summary>
        public IEnumerable<(DateTime, DateTime)> Occurrences(DateTime a, DateTime b)
        {
            for (var d = a.Date.AddDays(-1); d <= b.Date && d <= a.Date.AddDays(62); d = d.AddDays(1))
            {
                if (Days.Count > 0 && !Days.Contains(d.DayOfWeek))
                    continue;
                var s = d.AddMinutes(From);
                var e = d.AddMinutes(To);
                if (a == b ? s <= a && a < e : s < b && e > a)
                    yield return (s, e);
            }
        }
    }

    public class LineStatusDef
    {
        public Line Line;
        public int Severity;
        public string Description, Category, Reason;
        public Window Window;
    }

    public class StopDisruptionDef
    {
        public Stop Stop;
        public string Description;
        public Window Window;
    }

    /// <summary>One run of a vehicle along a route, starting at Departure (local) from the origin.</summary>
    public class Trip
    {
        public Route Route;
        public DateTime ServiceDay, Departure;
        public int Number;
        public string VehicleId => Route.Line.Fleet + (Route.DirIndex * 50 + Number % Route.Line.FleetSize).ToString("D2");
        public DateTime At(int index) => Departure.AddMinutes(Route.Offsets[index]);
    }

    public class TflData
    {
        /// <summary>
        /// Only these three schedule names exist here, whereas TfL's timetables can also name
        /// others, such as a separate Friday or night schedule. A line whose data uses any other
        /// name gets no departures on any date.
        /// </summary>
        public static readonly string[] DayTypes = { "Monday - Friday", "Saturday", "Sunday" };
        public static readonly string[] Directions = { "outbound", "inbound" };

        public readonly Dictionary<string, Stop> Stops = new Dictionary<string, Stop>(StringComparer.OrdinalIgnoreCase);
        public readonly List<Stop> TopStops = new List<Stop>();
        public readonly List<Line> Lines = new List<Line>();
        public readonly List<LineStatusDef> Statuses = new List<LineStatusDef>();
        public readonly List<StopDisruptionDef> StopDisruptions = new List<StopDisruptionDef>();

        public TflData(string dataDir)
        {
            var root = JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "tfl.json")));
            foreach (JObject s in root["stops"])
            {
                var stop = ReadStop(s, null);
                TopStops.Add(stop);
                foreach (JObject c in (JArray)s["children"] ?? new JArray())
                    stop.Children.Add(ReadStop(c, stop));
            }
            foreach (JObject l in root["lines"])
                Lines.Add(ReadLine(l));
            foreach (JObject s in root["statuses"])
                Statuses.Add(new LineStatusDef
                {
                    Line = FindLine((string)s["line"]),
                    Severity = (int)s["severity"],
                    Description = (string)s["description"],
                    Category = (string)s["category"],
                    Reason = (string)s["reason"],
                    Window = ReadWindow(s)
                });
            foreach (JObject s in root["stopDisruptions"])
                StopDisruptions.Add(new StopDisruptionDef { Stop = Stops[(string)s["stop"]], Description = (string)s["description"], Window = ReadWindow(s) });
        }

        Stop ReadStop(JObject s, Stop parent)
        {
            var stop = new Stop
            {
                Id = (string)s["id"],
                Name = (string)s["name"] ?? parent?.Name,
                Type = (string)s["type"] ?? "NaptanPublicBusCoachTram",
                Lat = (double)s["lat"],
                Lon = (double)s["lon"],
                Letter = (string)s["letter"],
                Sms = (string)s["sms"],
                Towards = (string)s["towards"],
                VehicleFeedNoLetter = (bool?)s["vehicleFeedNoLetter"] ?? false,
                Parent = parent
            };
            Stops.Add(stop.Id, stop);
            return stop;
        }

        Line ReadLine(JObject l)
        {
            var line = new Line { Id = (string)l["id"], Name = (string)l["name"], Mode = (string)l["mode"], Fleet = (string)l["fleet"] };
            foreach (var p in (JObject)l["days"])
                line.Days[p.Key] = new[] { Minutes((string)p.Value[0]), Minutes((string)p.Value[1]), (int)p.Value[2] };
            var outbound = ((JArray)l["outbound"]).Select(x => (Stops[(string)x[0]], (int)x[1])).ToList();
            var inbound = l["inbound"] is JArray a
                ? a.Select(x => (Stops[(string)x[0]], (int)x[1])).ToList()
                : outbound.Select((x, i) => (x.Item1, i == outbound.Count - 1 ? 0 : outbound[i + 1].Item2)).Reverse().ToList();
            var platforms = (JArray)l["platforms"];
            foreach (var (dir, legs) in new[] { (0, outbound), (1, inbound) })
            {
                var route = new Route { Line = line, Direction = Directions[dir], DirIndex = dir };
                var offset = 0;
                foreach (var (stop, minutes) in legs)
                {
                    offset += minutes;
                    route.Stops.Add(stop);
                    route.Offsets.Add(offset);
                    route.Platforms.Add(platforms == null ? null : AddPlatform(stop, (string)platforms[dir], line));
                    if (!stop.Lines.Contains(line))
                        stop.Lines.Add(line);
                    if (stop.Parent != null && !stop.Parent.Lines.Contains(line))
                        stop.Parent.Lines.Add(line);
                }
                line.Routes.Add(route);
            }
            var longest = line.Routes.Max(x => x.Duration);
            line.FleetSize = (int)Math.Ceiling((longest + 30.0) / line.Days.Values.Min(x => x[2])) + 1;
            return line;
        }

        /// <summary>A platform child of a station, one per line and direction, numbered in the station.</summary>
        Stop AddPlatform(Stop station, string bound, Line line)
        {
            var number = station.Children.Count + 1;
            var platform = new Stop
            {
                Id = "9400" + station.Id.Substring(4) + number,
                Name = station.Name,
                Type = "NaptanMetroPlatform",
                Lat = station.Lat,
                Lon = station.Lon,
                Platform = bound + " - Platform " + number,
                Parent = station
            };
            platform.Lines.Add(line);
            station.Children.Add(platform);
            Stops.Add(platform.Id, platform);
            return platform;
        }

        static Window ReadWindow(JObject s)
        {
            var days = ((string)s["days"]).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(d => Enum.GetValues(typeof(DayOfWeek)).Cast<DayOfWeek>().First(x => x.ToString().StartsWith(d.Trim())));
            return new Window { Days = new HashSet<DayOfWeek>(days), From = Minutes((string)s["from"]), To = Minutes((string)s["to"]) };
        }

        static int Minutes(string hhmm)
        {
            var p = hhmm.Split(':');
            return int.Parse(p[0]) * 60 + int.Parse(p[1]);
        }

        public Line FindLine(string id) => Lines.FirstOrDefault(x => string.Equals(x.Id, id, StringComparison.OrdinalIgnoreCase));

        public static string DayType(DateTime day) =>
            day.DayOfWeek == DayOfWeek.Saturday ? DayTypes[1] : day.DayOfWeek == DayOfWeek.Sunday ? DayTypes[2] : DayTypes[0];

        /// <summary>Departure minutes (after the service day's midnight) of a line on a day type.</summary>
        public static IEnumerable<int> DepartureMinutes(Line line, string dayType)
        {
            if (!line.Days.TryGetValue(dayType, out var d))
                yield break;
            for (var m = d[0]; m <= d[1]; m += d[2])
                yield return m;
        }

        /// <summary>The statuses of a line valid at some moment of [a, b] (local; a == b for one instant).</summary>
        public IEnumerable<(LineStatusDef, List<(DateTime, DateTime)>)> StatusesOf(Line line, DateTime a, DateTime b) =>
            Statuses.Where(x => x.Line == line).Select(x => (x, x.Window.Occurrences(a, b).ToList())).Where(x => x.Item2.Count > 0);

        /// <summary>A closure (severity 5 or worse) stops the line's trips while it holds.</summary>
        bool Closed(Line line, DateTime at) => StatusesOf(line, at, at).Any(x => x.Item1.Severity <= 5);

        /// <summary>Trips of a route that start from the day before from's day to the day after to's day, in order.</summary>
        public IEnumerable<Trip> Trips(Route route, DateTime from, DateTime to)
        {
            for (var day = from.Date.AddDays(-1); day <= to.Date.AddDays(1); day = day.AddDays(1))
            {
                var number = 0;
                foreach (var m in DepartureMinutes(route.Line, DayType(day)))
                {
                    var trip = new Trip { Route = route, ServiceDay = day, Departure = day.AddMinutes(m), Number = number++ };
                    if (trip.At(route.Stops.Count - 1) >= from && trip.Departure <= to && !Closed(route.Line, trip.Departure))
                        yield return trip;
                }
            }
        }

        public static double Distance(double lat1, double lon1, double lat2, double lon2)
        {
            const double r = 6371000;
            double rad(double x) => x * Math.PI / 180;
            var dLat = rad(lat2 - lat1);
            var dLon = rad(lon2 - lon1);
            var h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(rad(lat1)) * Math.Cos(rad(lat2)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * r * Math.Asin(Math.Sqrt(h));
        }

        public static string Num(double x) => x.ToString("0.#####", CultureInfo.InvariantCulture);
    }
}
