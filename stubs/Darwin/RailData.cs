// Replacement of the live departure board service for local runs and tests: the rail data and the
// calls worked out from it (stations, operators, service patterns running at a headway).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Darwin
{
    public class Call
    {
        public string Crs;
        public int Minutes;
        public string Platform;
    }

    public class Pattern
    {
        public string Id;
        public string Operator;
        public int First;
        public int Last;
        public int Headway;
        public int Coaches;
        public List<Call> Calls;
    }

    /// <summary>One train of a pattern, leaving its origin at Departs (London local time).</summary>
    public class Run
    {
        public Pattern Pattern;
        public DateTime Departs;

        public DateTime At(int index) => Departs.AddMinutes(Pattern.Calls[index].Minutes);

        public int IndexOf(string crs) => Pattern.Calls.FindIndex(c => c.Crs == crs);

        public string Rsid => Pattern.Operator + ((Departs.Hour * 60 + Departs.Minute - Pattern.First) / Pattern.Headway + 1).ToString("D4") + "00";

        /// <summary>The id of this run as seen from one station: pattern, origin date and time, station.</summary>
        public string ServiceId(string crs) => $"{Pattern.Id}-{Departs:yyyyMMdd}-{Departs:HHmm}-{crs}";
    }

    public class RailData
    {
        public readonly Dictionary<string, string> Stations = new Dictionary<string, string>();
        public readonly Dictionary<string, string> Operators = new Dictionary<string, string>();
        public readonly List<Pattern> Patterns = new List<Pattern>();
        public readonly List<KeyValuePair<string, string>> Messages = new List<KeyValuePair<string, string>>();

        public static RailData Load(string path)
        {
            var data = new RailData();
            foreach (var line in File.ReadAllLines(path).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")))
            {
                var f = line.Split('|');
                switch (f[0])
                {
                    case "station": data.Stations[f[1]] = f[2]; break;
                    case "operator": data.Operators[f[1]] = f[2]; break;
                    case "message": data.Messages.Add(new KeyValuePair<string, string>(f[1], f[2])); break;
                    case "service":
                        data.Patterns.Add(new Pattern
                        {
                            Id = f[1], Operator = f[2], First = Minutes(f[3]), Last = Minutes(f[4]),
                            Headway = int.Parse(f[5]), Coaches = int.Parse(f[6]),
                            Calls = f[7].Split(' ').Select(c => c.Split(':'))
                                .Select(c => new Call { Crs = c[0], Minutes = int.Parse(c[1]), Platform = c[2] }).ToList()
                        });
                        break;
                    default: throw new InvalidDataException("Unknown line in rail data: " + line);
                }
            }
            return data;
        }

        private static int Minutes(string hhmm) => int.Parse(hhmm.Substring(0, 2)) * 60 + int.Parse(hhmm.Substring(3, 2));

        /// <summary>Every run leaving its origin on the service days before, of and after the given time.</summary>
        public IEnumerable<Run> RunsAround(DateTime time)
        {
            foreach (var p in Patterns)
                for (var day = time.Date.AddDays(-1); day <= time.Date.AddDays(1); day = day.AddDays(1))
                    for (var m = p.First; m <= p.Last; m += p.Headway)
                        yield return new Run { Pattern = p, Departs = day.AddMinutes(m) };
        }

        /// <summary>The run a service id names, or null when there is no such run.</summary>
        public Run FindRun(string serviceId, out string crs)
        {
            crs = null;
            var f = (serviceId ?? "").Split('-');
            if (f.Length != 4 || !DateTime.TryParseExact(f[1] + f[2], "yyyyMMddHHmm", CultureInfo.InvariantCulture,
                    DateTimeStyles.None, out var departs))
                return null;
            var p = Patterns.FirstOrDefault(x => x.Id == f[0]);
            var m = departs.Hour * 60 + departs.Minute;
            if (p == null || m < p.First || m > p.Last || (m - p.First) % p.Headway != 0 || p.Calls.All(c => c.Crs != f[3]))
                return null;
            crs = f[3];
            return new Run { Pattern = p, Departs = departs };
        }
    }
}
