/*
 * Loads a bundled stop database once and answers offline lookups over it: text search, NaPTAN and
 * CRS lookups, bounding-box queries and operator-code mapping. Every public lookup checks _init
 * and, if it is false, calls EnsureInitialized, which under a lock reads the gzipped stop rows,
 * then the n-gram table, then the flat index array, and only then sets _init. The n-gram table
 * maps each three-character gram to a slice of that flat array, whose values are positions in
 * _stopsList, so the three files must match the same filtered row order. All state is static and
 * shared by every caller.
 */
using Android.Content;
using Android.Content.Res;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using BusArrivals.Core.Tfl;
using Newtonsoft.Json;
using System;
using System.IO;
using System.IO.Compression;

namespace BusArrivals.Core.Search
{
    public static class Searcher
    {
        /// <summary>
        /// Lowercased line names containing at least one digit, used by Search to tell line tokens
        /// such as "n29" apart from place words.
        /// </summary>
        private static HashSet<string> _allLines;
        /// <summary>
        /// Maps each gram to (start, count) within JoinnedIndexes; for example (120, 3) means
        /// entries 120, 121 and 122 hold the positions of stops containing that gram.
        /// </summary>
        private static Dictionary<string, (int, int)> _ngrams;
        /// <summary>
        /// Flat stop positions decoded from two-byte values, so it can address at most 65536 stops.
        /// </summary>
        private static int[] JoinnedIndexes;
        /// <summary>
        /// Rows kept from all.dat in file order; positions in this list are what the index files
        /// and search scores refer to.
        /// </summary>
        private static List<CachedStopPoint> _stopsList;
        private static Dictionary<string, CachedStopPoint> _naptanDictionary;
        private static Dictionary<string, CachedStopPoint> _crsDictionary;
        private static Dictionary<string, string> _naptanCrsMapping;
        static AssetManager _asset;
        private static object _locker = new object();
        /// <summary>
        /// Set last inside the lock, after all three loads finish; public methods read it without
        /// the lock and fall through to EnsureInitialized, which checks it again under the lock.
        /// </summary>
        private static bool _init = false;

        /// <summary>
        /// Maps two-letter operator codes to line ids; lookups are case-sensitive.
        /// </summary>
        public static Dictionary<string, string> darwinTflLineMappings = new Dictionary<string, string>()
        {
            { "VT", "avanti-west-coast"},
            { "CC", "c2c"},
            { "CH", "chiltern-railways"},
            { "EM", "east-midlands-railway"},
            { "XC", "cross-country"},
            { "HT", "first-hull-trains"},
            { "TP", "first-transpennine-express"},
            { "GX", "gatwick-express"},
            { "GC", "grand-central"},
            { "LE", "greater-anglia"},
            { "GN", "great-northern"},
            { "GW", "great-western-railway"},
            { "HX", "heathrow-express"},
            { "IL", "island-line"},
            { "GR", "london-north-eastern-railway"},
            { "ME", "merseyrail"},
            { "NT", "northern-rail"},
            { "SR", "scotrail"},
            { "SE", "southeastern"},
            { "SN", "southern"},
            { "SW", "south-western-railway"},
            { "TL", "thameslink"},
            { "AW", "transport-for-wales"},
            { "LM", "west-midlands-trains"},
            { "XR", "tfl-rail"},
            { "LO", "london-overground"},
        };

        /// <summary>
        /// The check inside the lock stops two concurrent first callers from loading twice. If any
        /// load throws, _init stays false and the next call starts over, since ReadItems recreates
        /// its collections.
        /// </summary>
        private static void EnsureInitialized(AssetManager asset)
        {
            lock (_locker)
            {
                if (_init)
                {
                    return;
                }

                // Stored for the three readers below, which open their asset files through it.
                _asset = asset;
                ReadItems();
                BuildN_gramIndices();
                ReadJoinedIndexesBytes();
                _init = true;
            }
        }

        private static void ReadItems()
        {
            _allLines = new HashSet<string>();
            _stopsList = new List<CachedStopPoint>();

            string line = "";
            // Each row is pipe-separated: name, NaPTAN id, lat, lon, type code, stop letter,
            // comma-separated lines, towards, SMS code and CRS.
            using (GZipStream decompressionStream = new GZipStream(_asset.Open("all.dat"), CompressionMode.Decompress))
            using (var streamReader = new StreamReader(decompressionStream))
            {
                while ((line = streamReader.ReadLine()) != null)
                {
                    var split = line.Split('|', StringSplitOptions.None);
                    string stopType;
                    // Only type codes 1, 2 and 4 are kept; any other row is skipped before it is
                    // added, which shifts the positions of all later stops in _stopsList.
                    switch (split[4])
                    {
                        case "1":
                            stopType = "NaptanPublicBusCoachTram";
                            break;
                        case "2":
                            stopType = "NaptanMetroStation";
                            break;
                        case "4":
                            stopType = "NaptanRailStation";
                            break;
                        default:
                            continue;
                    }

                    // Coordinates are parsed with the invariant culture so a dot decimal reads the
                    // same on devices whose locale uses a comma; an unparsable value throws and
                    // aborts loading.
                    var stopPoint = new CachedStopPoint
                    {
                        CommonName = split[0],
                        NaptanId = split[1],
                        Lat = double.Parse(split[2],CultureInfo.InvariantCulture),
                        Lon = double.Parse(split[3],CultureInfo.InvariantCulture),
                        StopType = stopType,
                        StopLetter = split[5],
                        Lines = split[6],
                        Towards = split[7],
                        SmsCode = split[8],
                        Crs = split[9]
                    };

                    _stopsList.Add(stopPoint);

                    var lineNames = stopPoint.Lines.Split(',', StringSplitOptions.RemoveEmptyEntries);
                    foreach (var name in lineNames)
                    {
                        // Only names containing a digit become searchable line names, so "N29"
                        // adds "n29" while a name such as "Victoria" stays a place word for
                        // Search.
                        if (name.Where(x => char.IsDigit(x)).Any())
                            _allLines.Add(name.ToLower());
                    }
                }
            }
            // ToDictionary throws on a repeated key, so NaPTAN ids must be unique across kept rows
            // and CRS codes unique among rows that have one.
            _naptanCrsMapping = _stopsList.Where(x => !string.IsNullOrEmpty(x.Crs)).ToDictionary(x => x.NaptanId, x => x.Crs);
            _naptanDictionary = _stopsList.ToDictionary(x => x.NaptanId);
            _crsDictionary = _stopsList.Where(x => !string.IsNullOrEmpty(x.Crs)).ToDictionary(x => x.Crs);
        }

        private static void BuildN_gramIndices()
        {
            using (var streamReader = new StreamReader(_asset.Open("indices.txt")))
            {
                var all = streamReader.ReadToEnd();
                // Splitting on both "\r" and "\n" with empty entries removed accepts LF or CRLF
                // endings; each row is "gram start count", and a later repeat of a gram overwrites
                // the earlier one.
                var split = all.Split(new string[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                _ngrams = new Dictionary<string, (int, int)>();
                foreach (var item in split)
                {
                    var data = item.Split(' ');
                    _ngrams[data[0]] = (int.Parse(data[1]), int.Parse(data[2]));
                }
            }
        }

        private static void ReadJoinedIndexesBytes()
        {
            // The whole file is copied out, since a single Read call may return fewer bytes than
            // the file holds.
            using (var stream = _asset.Open("indices_bytes.txt"))
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                var buffer = memory.ToArray();
                var r = buffer.Length;
                JoinnedIndexes = new int[r / 2];
                for (int i = 0; i < r; i += 2)
                {
                    // Each byte pair is a big-endian unsigned value: bytes 0x01 and 0x2C give
                    // 1*256+44 = 300, meaning _stopsList[300]. The file is expected to hold an
                    // even number of bytes.
                    JoinnedIndexes[i / 2] = (buffer[i] * 256 + buffer[i + 1]);
                }
            }
        }

        /// <summary>
        /// Task.Run keeps first-use loading off the calling thread; the result is null when the
        /// NaPTAN id has no recorded CRS.
        /// </summary>
        public static async Task<string> GetCrsFromNaptan(string naptan, AssetManager asset)
        {
            if (!_init)
                await Task.Run(() => EnsureInitialized(asset));

            if (_naptanCrsMapping.ContainsKey(naptan))
                return _naptanCrsMapping[naptan];

            return null;
        }

        /// <summary>
        /// Lowercases and left-pads with length-1 underscores so the word's start forms its own
        /// grams: "Bank" becomes "__bank", giving "__b", "_ba", "ban" and "ank". Inputs of one
        /// character or fewer yield a single padded gram; there is no right padding, and spaces in
        /// a multi-word query stay inside grams.
        /// </summary>
        private static List<string> GetN_Grams(string word, int length = 3)
        {
            word = word.ToLower().PadLeft(word.Length + length - 1, '_');
            if (word.Length <= length)
                return new List<string> { word };
            var ret = new List<string>();
            for (int i = 0; i <= word.Length - length; i++)
            {
                ret.Add(word.Substring(i, length));
            }
            return ret;
        }

        /// <summary>
        /// Unlike the async lookups, this loads synchronously on the caller's thread on first use.
        /// Stops are ranked by how many query grams they match, optionally narrowed by line tokens.
        /// </summary>
        public static List<CachedStopPoint> Search(string search, AssetManager asset)
        {
            if (!_init)
            {
                EnsureInitialized(asset);
            }
            List<string> lineNames = new List<string>();
            // An empty separator array splits on whitespace. Tokens found in _allLines become line
            // filters and the rest are rejoined as the text query, so "n29 wood green" gives
            // filter "n29" and text "wood green".
            var searchParts = search.Split(new char[] { }, StringSplitOptions.RemoveEmptyEntries);
            search = "";
            foreach (var item in searchParts)
            {
                if (_allLines.Contains(item.ToLower()))
                {
                    lineNames.Add(item.ToLower());
                }
                else
                {
                    search += item + " ";
                }
            }
            search = search.Trim();

            //Special search on sms code
            var smsDigit = searchParts.FirstOrDefault(x => x.Length == 5 && x.All(y => char.IsDigit(y)));
            if (smsDigit != null)
            {
                var smsStop = _stopsList.FirstOrDefault(x => x.SmsCode == smsDigit);
                if (smsStop != null)
                    return new List<CachedStopPoint> { smsStop };
            }
            var scores = new Dictionary<int, int>();
            if (!string.IsNullOrWhiteSpace(search))
            {

                // Every gram occurrence adds one to each stop in its slice, so a stop matching
                // three of the four grams of "bank" scores 3; a gram repeated in the query counts
                // again.
                var ngrams = GetN_Grams(search);
                foreach (var ngram in ngrams)
                {
                    if (_ngrams.ContainsKey(ngram))
                    {
                        var item = _ngrams[ngram];
                        for (int i = item.Item1; i < item.Item1 + item.Item2; i++)
                        {
                            if (!scores.ContainsKey(JoinnedIndexes[i]))
                            {
                                scores[JoinnedIndexes[i]] = 1;
                            }
                            else
                            {
                                scores[JoinnedIndexes[i]]++;
                            }
                        }
                    }
                }
            }

            if (lineNames.Any())
            {
                // With only line tokens, every stop serving all requested lines gets score 1, so
                // results come from a full scan rather than the gram index.
                if (string.IsNullOrEmpty(search))
                {
                    for (int i = 0; i < _stopsList.Count; i++)
                    {
                        var stopLines = _stopsList[i].GetLineNames().Select(x => x.ToLower()).ToHashSet();
                        bool mapMatches = true;
                        foreach (var item in lineNames)
                        {
                            if (!stopLines.Contains(item))
                            {
                                mapMatches = false;
                                break;
                            }
                        }
                        if (mapMatches && stopLines.Any())
                        {
                            scores[i] = 1;
                        }
                    }
                }
                else
                {
                    // Keys are copied first because removing entries from a dictionary while
                    // enumerating it throws; a scored stop is dropped as soon as it lacks any
                    // requested line.
                    var keys = scores.Keys.ToArray();
                    foreach (var keyIndex in keys)
                    {
                        var stopLines = _stopsList[keyIndex].GetLineNames().Select(x => x.ToLower()).ToHashSet();
                        foreach (var item in lineNames)
                        {
                            if (!stopLines.Contains(item))
                            {
                                scores.Remove(keyIndex);
                                break;
                            }
                        }
                    }
                }
            }

            // Because count is compared after each add starting from zero, at most 502 stops are
            // returned, highest scores first. An empty query with no line tokens gives an empty
            // list.
            var ordered = scores.OrderByDescending(x => x.Value).ToArray();
            var toReturn = new List<CachedStopPoint>();
            int count = 0;
            foreach (var item in ordered)
            {
                toReturn.Add(_stopsList[item.Key]);
                if (count++ > 500)
                    break;
            }
            return toReturn;
        }

        /// <summary>
        /// Returns null for an unknown NaPTAN id; a null id makes ContainsKey throw.
        /// </summary>
        public static async Task<CachedStopPoint> GetCachedStopPointAsync(string naptan, AssetManager asset)
        {
            if (!_init)
                await Task.Run(() => EnsureInitialized(asset));

            if (_naptanDictionary.ContainsKey(naptan))
                return _naptanDictionary[naptan];

            return null;
        }

        /// <summary>
        /// Only rows that had a non-empty CRS are in this lookup, so other stations return null.
        /// </summary>
        public static async Task<CachedStopPoint> GetCachedStopPointCrsAsync(string crs, AssetManager asset)
        {
            if (!_init)
                await Task.Run(() => EnsureInitialized(asset));

            if (_crsDictionary.ContainsKey(crs))
                return _crsDictionary[crs];

            return null;
        }

        /// <summary>
        /// A stop is kept unless its latitude is strictly beyond both corner latitudes on one side,
        /// or its longitude strictly beyond both corner longitudes; edges are included and swapping
        /// the corners gives the same result. After loading, every stop is scanned synchronously.
        /// </summary>
        public static async Task<List<CachedStopPoint>> GetNearStopsOffline(AssetManager assets, double neLat, double neLon, double swLat, double swLon)
        {
            if (!_init)
                await Task.Run(() => EnsureInitialized(assets));

            var ret = new List<CachedStopPoint>();
            foreach (var stop in _stopsList)
            {
                if (stop.Lat > neLat && stop.Lat > swLat)
                    continue;
                if (stop.Lat < neLat && stop.Lat < swLat)
                    continue;
                if (stop.Lon > neLon && stop.Lon > swLon)
                    continue;
                if (stop.Lon < neLon && stop.Lon < swLon)
                    continue;

                ret.Add(stop);
            }

            return ret;
        }

        /// <summary>
        /// Unknown ids are skipped without error; results follow the order of naptanIds and repeat
        /// for repeated ids.
        /// </summary>
        public static async Task<List<CachedStopPoint>> GetStopPointsAsync(AssetManager assets, List<string> naptanIds)
        {
            if (!_init)
                await Task.Run(() => EnsureInitialized(assets));

            var ret = new List<CachedStopPoint>();
            foreach (var naptan in naptanIds)
            {
                if (_naptanDictionary.ContainsKey(naptan))
                    ret.Add(_naptanDictionary[naptan]);
            }
            return ret;
        }
        /// <summary>
        /// Returns null for a code absent from darwinTflLineMappings; a null code makes ContainsKey
        /// throw.
        /// </summary>
        public static string GetTflLineFromDarwin(string darwinOperatorCode)
        {
            if (darwinTflLineMappings.ContainsKey(darwinOperatorCode))
                return darwinTflLineMappings[darwinOperatorCode];

            return null;
        }

    }
}
