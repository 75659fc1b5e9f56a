// Replacement of TfL's Unified API for local runs and tests: the loopback HTTP server and the answers it computes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace TflApi
{
    /// <summary>
    /// Serves the TfL endpoints the app calls on http://127.0.0.1:port/, every answer worked out from
    /// the data, the request and the clock (London local time).
    /// </summary>
    public class TflServer
    {
        const double WalkMetresPerMinute = 80, MaxWalkMetres = 1500;
        static readonly TimeZoneInfo London = TimeZoneInfo.FindSystemTimeZoneById("Europe/London");

        readonly HttpListener _listener = new HttpListener();
        public readonly TflData Data;
        public int Port { get; }
        public string BaseUrl => "http://127.0.0.1:" + Port + "/";

        /// <summary>The clock, in UTC; tests may set it.</summary>
        public Func<DateTime> UtcNow { get; set; } = () => DateTime.UtcNow;

        public TflServer(int port, string dataDir = null)
        {
            Port = port;
            Data = new TflData(dataDir ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"));
            _listener.Prefixes.Add(BaseUrl);
        }

        /// <summary>A loopback port nobody listens on right now.</summary>
        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = await _listener.GetContextAsync(); }
                    catch { break; }
                    _ = Task.Run(() => Handle(ctx));
                }
            });
        }

        public void Stop()
        {
            _listener.Stop();
            _listener.Close();
        }

        void Handle(HttpListenerContext ctx)
        {
            var path = ctx.Request.Url.AbsolutePath;
            int status = 200;
            object body;
            try
            {
                var seg = path.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
                // Only the direction and mode query parameters are read, and the HTTP method is
                // never checked; every other query parameter is ignored, so no option that the TfL
                // API accepts on these endpoints changes an answer here.
                body = Route(seg, ctx.Request.QueryString["direction"], ctx.Request.QueryString["mode"], path);
            }
            catch (NotFound e)
            {
                status = 404;
                body = Error(404, "NotFound", "EntityNotFoundException", path, e.Message);
            }
            catch (Exception e)
            {
                status = 500;
                body = Error(500, "InternalServerError", e.GetType().Name, path, e.Message);
            }
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        class NotFound : Exception
        {
            public NotFound(string message) : base(message) { }
        }

        object Error(int code, string status, string type, string path, string message) => new
        {
            timestampUtc = Iso(UtcNow()),
            exceptionType = type,
            httpStatusCode = code,
            httpStatus = status,
            relativeUri = path,
            message
        };

        object Route(string[] s, string direction, string mode, string path)
        {
            bool Is(int i, string v) => s.Length > i && string.Equals(s[i], v, StringComparison.OrdinalIgnoreCase);
            var now = Local(UtcNow());
            if (Is(0, "StopPoint") && s.Length == 3 && Is(1, "Search"))
                return Search(s[2]);
            if (Is(0, "StopPoint") && s.Length == 2)
                return StopPointJson(FindStop(s[1]).Top, true);
            if (Is(0, "StopPoint") && s.Length == 3 && Is(2, "Arrivals"))
                return Arrivals(FindStop(s[1]), now);
            if (Is(0, "StopPoint") && s.Length == 3 && Is(2, "Disruption"))
                return Disruptions(FindStop(s[1]), now);
            if (Is(0, "Line") && s.Length == 5 && Is(2, "Route") && Is(3, "Sequence"))
                return Sequence(FindLine(s[1]), s[4]);
            if (Is(0, "Line") && s.Length == 4 && Is(2, "Timetable"))
                return Timetable(FindLine(s[1]), FindStop(s[3]), direction);
            if (Is(0, "Line") && Is(1, "Mode") && Is(3, "Status") && (s.Length == 4 || s.Length == 7 && Is(5, "to")))
                return Status(s[2].Split(','), s.Length == 4 ? now : Parse(s[4]), s.Length == 4 ? now : Parse(s[6]), now);
            if (Is(0, "Vehicle") && s.Length == 3 && Is(2, "Arrivals"))
                return s[1].Split(',').SelectMany(v => VehicleArrivals(v.Trim(), now)).ToList();
            // Journeys are always planned from the server clock's current time, because the date,
            // time and timeIs parameters that TfL's journey planner accepts are never read.
            if (Is(0, "Journey") && Is(1, "JourneyResults") && s.Length == 5 && Is(3, "to"))
                return Journeys(Point(s[2]), Point(s[4]), mode, now);
            throw new NotFound("No such endpoint: " + path);
        }

        Stop FindStop(string id) => Data.Stops.TryGetValue(id, out var stop) ? stop : throw new NotFound("The following stop point is not recognised: " + id);

        Line FindLine(string id) => Data.FindLine(id) ?? throw new NotFound("The following line id is not recognised: " + id);

        static DateTime Parse(string s) => DateTime.Parse(s, CultureInfo.InvariantCulture);

        static double[] Point(string s) => s.Split(',').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();

        static DateTime Local(DateTime utc) => TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utc, DateTimeKind.Utc), London);

        static DateTime Utc(DateTime local) =>
            TimeZoneInfo.ConvertTimeToUtc(London.IsInvalidTime(local) ? local.AddHours(1) : local, London);

        static string Iso(DateTime utc) => utc.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);

        static string IsoLocal(DateTime local) => local.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);

        static string Short(string name) => name.Replace(" Underground Station", "").Replace(" Rail Station", "");

        static IEnumerable<Line> LinesOf(Stop stop) => stop.Lines.Concat(stop.Children.SelectMany(x => x.Lines)).Distinct();

        static string[] ModesOf(Stop stop)
        {
            var modes = LinesOf(stop).Select(x => x.Mode).Distinct().ToArray();
            if (modes.Length > 0)
                return modes;
            return new[] { stop.Type.Contains("Rail") ? "national-rail" : stop.Type.Contains("Metro") ? "tube" : "bus" };
        }

        static object Identifier(Line line) => new { id = line.Id, name = line.Name };

        object StopPointJson(Stop stop, bool children) => new
        {
            naptanId = stop.Id,
            id = stop.Id,
            commonName = stop.Name,
            lat = stop.Lat,
            lon = stop.Lon,
            stopType = stop.Type,
            stopLetter = stop.Letter,
            smsCode = stop.Sms,
            modes = ModesOf(stop),
            lines = LinesOf(stop).Select(Identifier).ToList(),
            lineModeGroups = LinesOf(stop).GroupBy(x => x.Mode).Select(g => new { modeName = g.Key, lineIdentifier = g.Select(x => x.Id).ToList() }).ToList(),
            additionalProperties = string.IsNullOrEmpty(stop.Towards) ? new object[0] : new object[]
            {
                new { category = "Direction", key = "Towards", value = stop.Towards }
            },
            children = children ? stop.Children.Select(x => StopPointJson(x, true)).ToList() : new List<object>()
        };

        object MatchedStop(Stop stop) => new
        {
            id = stop.Id,
            name = stop.Name,
            lat = stop.Lat,
            lon = stop.Lon,
            stopLetter = stop.Letter,
            stopType = stop.Type,
            towards = stop.Towards,
            modes = ModesOf(stop),
            lines = LinesOf(stop).Select(Identifier).ToList()
        };

        object Search(string query) 
        {
            // The search is a plain case-insensitive substring test on the names of top-level
            // stops, with no paging and no filtering by mode; TfL's StopPoint search accepts
            // options such as modes and maxResults, which are ignored here.
            var matches = Data.TopStops.Where(x => x.Name.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0).Select(MatchedStop).ToList();
            return new { query, total = matches.Count, matches };
        }

        /// <summary>Every (route, stop index) that calls at the stop, at one of its children, or at that platform.</summary>
        IEnumerable<(Route, int)> Calls(Stop stop)
        {
            var targets = new HashSet<Stop>(stop.Children) { stop };
            foreach (var route in Data.Lines.SelectMany(x => x.Routes))
                for (var i = 0; i < route.Stops.Count; i++)
                    if (targets.Contains(route.Stops[i]) || route.Platforms[i] != null && targets.Contains(route.Platforms[i]))
                        yield return (route, i);
        }

        object Prediction(Trip trip, int i, DateTime now, bool vehicleFeed = false)
        {
            var route = trip.Route;
            var stop = route.Stops[i];
            var at = Utc(trip.At(i));
            var nowUtc = Utc(now);
            return new
            {
                id = string.Join("-", route.Line.Id, route.Direction, trip.ServiceDay.ToString("yyyyMMdd"), trip.Number, i),
                vehicleId = trip.VehicleId,
                naptanId = stop.Id,
                stationName = stop.Name,
                lineId = route.Line.Id,
                lineName = route.Line.Name,
                platformName = vehicleFeed && stop.VehicleFeedNoLetter ? "null" : route.Platforms[i]?.Platform ?? stop.Letter ?? "",
                direction = route.Direction,
                destinationName = route.Destination.Name,
                timestamp = Iso(nowUtc),
                timeToStation = (int)Math.Round((at - nowUtc).TotalSeconds),
                currentLocation = Location(trip, now),
                towards = string.IsNullOrEmpty(stop.Towards) ? Short(route.Destination.Name) : stop.Towards,
                expectedArrival = Iso(at),
                timeToLive = Iso(at.AddSeconds(30)),
                modeName = route.Line.Mode
            };
        }

        static string Location(Trip trip, DateTime now)
        {
            var stops = trip.Route.Stops;
            var j = Enumerable.Range(0, stops.Count).LastOrDefault(x => trip.At(x) <= now);
            if (trip.Departure > now || (now - trip.At(j)).TotalSeconds < 30 || j == stops.Count - 1)
                return "At " + stops[trip.Departure > now ? 0 : j].Name;
            return "Between " + stops[j].Name + " and " + stops[j + 1].Name;
        }

        List<object> Arrivals(Stop stop, DateTime now)
        {
            var until = now.AddMinutes(30);
            var list = new List<(double, object)>();
            foreach (var (route, i) in Calls(stop))
                foreach (var trip in Data.Trips(route, now, until))
                    if (trip.At(i) >= now && trip.At(i) <= until)
                        list.Add(((trip.At(i) - now).TotalSeconds, Prediction(trip, i, now)));
            return list.OrderBy(x => x.Item1).Select(x => x.Item2).ToList();
        }

        List<object> VehicleArrivals(string vehicleId, DateTime now)
        {
            foreach (var line in Data.Lines)
            {
                if (!vehicleId.StartsWith(line.Fleet) || vehicleId.Length != line.Fleet.Length + 2 || !int.TryParse(vehicleId.Substring(line.Fleet.Length), out var n) || n / 50 > 1)
                    continue;
                var route = line.Routes[n / 50];
                var trip = Data.Trips(route, now, now.AddHours(3)).FirstOrDefault(x => x.VehicleId == vehicleId);
                if (trip != null)
                    return Enumerable.Range(0, route.Stops.Count).Where(i => trip.At(i) >= now).Select(i => Prediction(trip, i, now, true)).ToList();
            }
            return new List<object>();
        }

        List<object> Disruptions(Stop stop, DateTime now)
        {
            var stops = new HashSet<Stop>(stop.Children) { stop };
            // Each active disruption window yields an object with only a description field,
            // whereas TfL's disrupted points also carry fields such as the affected stop and the
            // start and end dates.
            return Data.StopDisruptions.Where(x => stops.Contains(x.Stop)).SelectMany(x => x.Window.Occurrences(now, now).Select(o => (object)new
            {
                description = x.Description
            })).ToList();
        }

        static string LineString(IEnumerable<Stop> stops, bool lonFirst) =>
            "[" + string.Join(",", stops.Select(x => "[" + (lonFirst ? TflData.Num(x.Lon) + "," + TflData.Num(x.Lat) : TflData.Num(x.Lat) + "," + TflData.Num(x.Lon)) + "]")) + "]";

        object Sequence(Line line, string direction)
        {
            var routes = line.Routes.Where(x => direction.Equals("all", StringComparison.OrdinalIgnoreCase) || x.Direction.Equals(direction, StringComparison.OrdinalIgnoreCase)).ToList();
            if (routes.Count == 0)
                throw new NotFound("The following direction is not recognised: " + direction);
            return new
            {
                lineId = line.Id,
                lineName = line.Name,
                direction = direction.ToLowerInvariant(),
                lineStrings = routes.Select(r => "[" + LineString(r.Stops, true) + "]").ToList(),
                stopPointSequences = routes.Select(r => new
                {
                    lineId = line.Id,
                    direction = r.Direction,
                    branchId = r.DirIndex,
                    stopPoint = r.Stops.Select(MatchedStop).ToList()
                }).ToList(),
                orderedLineRoutes = routes.Select(r => new
                {
                    name = r.Stops[0].Name + " &rarr; " + r.Destination.Name,
                    naptanIds = r.Stops.Select(x => x.Id).ToList(),
                    serviceType = "Regular"
                }).ToList()
            };
        }

        object Timetable(Line line, Stop stop, string direction)
        {
            var routes = line.Routes.Where(r => r.Stops.Contains(stop) && (string.IsNullOrEmpty(direction) || r.Direction.Equals(direction, StringComparison.OrdinalIgnoreCase)))
                .OrderBy(r => r.Destination == stop ? 1 : 0).ToList();
            if (routes.Count == 0)
                return new { lineId = line.Id, lineName = line.Name, direction, statusErrorMessage = stop.Name + " is not a stop of the " + line.Name + " line" + (string.IsNullOrEmpty(direction) ? "" : " going " + direction) + "." };
            var route = routes[0];
            var index = route.Stops.IndexOf(stop);
            var offset = route.Offsets[index];
            object Journey(int m) => new { hour = ((m + offset) / 60).ToString(), minute = ((m + offset) % 60).ToString(), intervalId = 0 };
            return new
            {
                lineId = line.Id,
                lineName = line.Name,
                direction = route.Direction,
                stops = route.Stops.Select(MatchedStop).ToList(),
                timetable = new
                {
                    departureStopId = stop.Id,
                    routes = new[]
                    {
                        new
                        {
                            stationIntervals = new[]
                            {
                                new
                                {
                                    id = "0",
                                    intervals = Enumerable.Range(index + 1, route.Stops.Count - index - 1)
                                        .Select(j => new { stopId = route.Stops[j].Id, timeToArrival = route.Offsets[j] - offset }).ToList()
                                }
                            },
                            schedules = TflData.DayTypes.Select(d => TflData.DepartureMinutes(line, d).ToList()).Select((m, d) => new
                            {
                                name = TflData.DayTypes[d],
                                knownJourneys = m.Select(Journey).ToList(),
                                firstJourney = m.Count > 0 ? Journey(m[0]) : null,
                                lastJourney = m.Count > 0 ? Journey(m[m.Count - 1]) : null
                            }).ToList()
                        }
                    }
                },
                statusErrorMessage = (string)null
            };
        }

        List<object> Status(string[] modes, DateTime from, DateTime to, DateTime now)
        {
            return Data.Lines.Where(x => modes.Contains(x.Mode, StringComparer.OrdinalIgnoreCase)).Select(line =>
            {
                var statuses = Data.StatusesOf(line, from, to).OrderBy(x => x.Item1.Severity).Select(x => (object)new
                {
                    statusSeverity = x.Item1.Severity,
                    statusSeverityDescription = x.Item1.Description,
                    disruption = new
                    {
                        category = x.Item1.Category,
                        description = x.Item1.Reason
                    }
                }).ToList();
                if (statuses.Count == 0)
                    statuses.Add(new { statusSeverity = 10, statusSeverityDescription = "Good Service" });
                return (object)new
                {
                    id = line.Id,
                    name = line.Name,
                    modeName = line.Mode,
                    lineStatuses = statuses
                };
            }).ToList();
        }

        static int WalkMinutes(double metres) => metres < 20 ? 0 : (int)Math.Ceiling(metres / WalkMetresPerMinute);

        static object Place(string name, double lat, double lon) => new
        {
            commonName = name,
            lat,
            lon
        };

        static object Leg(DateTime dep, DateTime arr, object from, object to, string mode, string summary, string detailed,
            string lineString, IEnumerable<object> stopPoints, IEnumerable<object> routeOptions, double distance, bool disrupted) => new
        {
            duration = (int)(arr - dep).TotalMinutes,
            instruction = new { summary, detailed },
            departureTime = IsoLocal(dep),
            arrivalTime = IsoLocal(arr),
            departurePoint = from,
            arrivalPoint = to,
            path = new { lineString, stopPoints = stopPoints.ToList() },
            routeOptions = routeOptions.ToList(),
            mode = new { id = mode, name = mode },
            distance = Math.Round(distance),
            isDisrupted = disrupted
        };

        static object Walk(DateTime dep, string fromName, double fromLat, double fromLon, string toName, double toLat, double toLon)
        {
            var metres = TflData.Distance(fromLat, fromLon, toLat, toLon);
            return Leg(dep, dep.AddMinutes(WalkMinutes(metres)), Place(fromName, fromLat, fromLon), Place(toName, toLat, toLon), "walking",
                "Walk to " + toName, "Walk to " + toName,
                "[[" + TflData.Num(fromLat) + "," + TflData.Num(fromLon) + "],[" + TflData.Num(toLat) + "," + TflData.Num(toLon) + "]]",
                new object[0], new object[0], metres, false);
        }

        static string Label(Line line) => line.Mode == "bus" ? line.Name + " bus" : line.Mode == "tube" ? line.Name + " line" : line.Name;

        object Journeys(double[] from, double[] to, string mode, DateTime now)
        {
            var modes = (mode ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToList();
            var fromName = TflData.Num(from[0]) + ", " + TflData.Num(from[1]);
            var toName = TflData.Num(to[0]) + ", " + TflData.Num(to[1]);
            var journeys = new List<(DateTime start, DateTime end, List<object> legs)>();
            // At most one journey is built per line, and each rides a single route with no change
            // of vehicle; TfL's planner can combine several lines with interchanges between them.
            foreach (var line in Data.Lines.Where(x => modes.Count == 0 || modes.Contains(x.Mode)))
            {
                (Trip trip, int i, int j, DateTime start, DateTime end)? best = null;
                foreach (var route in line.Routes)
                    for (var i = 0; i < route.Stops.Count - 1; i++)
                    {
                        var board = route.Stops[i];
                        var walk1 = TflData.Distance(from[0], from[1], board.Lat, board.Lon);
                        if (walk1 > MaxWalkMetres)
                            continue;
                        var ready = now.AddMinutes(WalkMinutes(walk1));
                        var trip = Data.Trips(route, ready, ready.AddHours(2)).FirstOrDefault(x => x.At(i) >= ready);
                        if (trip == null)
                            continue;
                        for (var j = i + 1; j < route.Stops.Count; j++)
                        {
                            var walk2 = TflData.Distance(route.Stops[j].Lat, route.Stops[j].Lon, to[0], to[1]);
                            var end = trip.At(j).AddMinutes(WalkMinutes(walk2));
                            if (walk2 <= MaxWalkMetres && (best == null || end < best.Value.end))
                                best = (trip, i, j, trip.At(i).AddMinutes(-WalkMinutes(walk1)), end);
                        }
                    }
                if (best == null)
                    continue;
                var (t, bi, bj, start, finish) = best.Value;
                var r = t.Route;
                var legs = new List<object>();
                var a = r.Stops[bi];
                var b = r.Stops[bj];
                if (WalkMinutes(TflData.Distance(from[0], from[1], a.Lat, a.Lon)) > 0)
                    legs.Add(Walk(start, fromName, from[0], from[1], a.Name, a.Lat, a.Lon));
                var rideStops = r.Stops.Skip(bi).Take(bj - bi + 1).ToList();
                var rideMetres = rideStops.Zip(rideStops.Skip(1), (x, y) => TflData.Distance(x.Lat, x.Lon, y.Lat, y.Lon)).Sum();
                legs.Add(Leg(t.At(bi), t.At(bj), Place(a.Name, a.Lat, a.Lon), Place(b.Name, b.Lat, b.Lon), line.Mode,
                    Label(line) + " to " + b.Name, Label(line) + " towards " + Short(r.Destination.Name),
                    LineString(rideStops, false),
                    rideStops.Skip(1).Select(x => new { id = x.Id, name = x.Name }),
                    new object[] { new { name = line.Name, lineIdentifier = Identifier(line) } },
                    rideMetres, Data.StatusesOf(line, now, now).Any(x => x.Item1.Severity < 10)));
                if (WalkMinutes(TflData.Distance(b.Lat, b.Lon, to[0], to[1])) > 0)
                    legs.Add(Walk(t.At(bj), b.Name, b.Lat, b.Lon, toName, to[0], to[1]));
                journeys.Add((start, finish, legs));
            }
            if (journeys.Count == 0)
            {
                var walk = TflData.Distance(from[0], from[1], to[0], to[1]);
                journeys.Add((now, now.AddMinutes(WalkMinutes(walk)), new List<object> { Walk(now, fromName, from[0], from[1], toName, to[0], to[1]) }));
            }
            return new
            {
                journeys = journeys.OrderBy(x => x.end - x.start).ThenBy(x => x.end).Select(x => new
                {
                    startDateTime = IsoLocal(x.start),
                    duration = (int)(x.end - x.start).TotalMinutes,
                    arrivalDateTime = IsoLocal(x.end),
                    legs = x.legs
                }).ToList()
            };
        }
    }
}
