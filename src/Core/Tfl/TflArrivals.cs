using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using BusArrivals.Core.Tfl.Api;
using BusArrivals.Core.Tfl.Api.JourneyPlanner;
using Newtonsoft.Json;

namespace BusArrivals.Core.Tfl
{
    /// <summary>
    /// Static client of the TfL Unified API at the TFL_API_URL setting, or TfL's own address when it
    /// is unset. A service error body fills ApiError and any other failure fills Exception; only the
    /// two stop point lookups throw.
    /// </summary>
    public static class TflArrivals
    {
        private const string DefaultTflApiUrl = "https://api.tfl.gov.uk";
        private const string StatusModes = "tube,dlr,overground,tflrail,national-rail,bus";

        private static readonly HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private static string BaseUrl => (Environment.GetEnvironmentVariable("TFL_API_URL") ?? DefaultTflApiUrl).TrimEnd('/');

        /// <summary>
        /// Returns the stop point with its Children, as the service gives it: a child id gives its
        /// station. Throws when the stop cannot be had.
        /// </summary>
        public static async Task<StopPoint> GetStopPointInfo(string id)
        {
            var result = await GetAsync<StopPoint>("/StopPoint/" + Uri.EscapeDataString(id));
            if (!result.IsSuccess)
            {
                throw new HttpRequestException(result.ErrorMessage ?? "No stop point " + id, result.Exception);
            }
            return result.Success;
        }

        /// <summary>
        /// Returns the stop point whose NaptanId is naptan, found in the returned stop or among its
        /// children. Throws when there is none.
        /// </summary>
        public static async Task<StopPoint> GetStopPointInfoExact(string naptan)
        {
            var stopPoint = await GetStopPointInfo(naptan);
            return FindStopPoint(stopPoint, naptan) ?? throw new KeyNotFoundException("No stop point " + naptan);
        }

        private static StopPoint FindStopPoint(StopPoint stopPoint, string naptan)
        {
            if (stopPoint.NaptanId == naptan || stopPoint.Id == naptan)
            {
                return stopPoint;
            }
            return stopPoint.Children?.Select(x => FindStopPoint(x, naptan)).FirstOrDefault(x => x != null);
        }

        /// <summary>
        /// Arrivals at the stop and its children, soonest first.
        /// </summary>
        public static async Task<ApiResult<List<Prediction>>> GetPredictionAtStop(string naptan)
        {
            var result = await GetAsync<List<Prediction>>("/StopPoint/" + Uri.EscapeDataString(naptan) + "/Arrivals");
            if (result.Success != null)
            {
                result.Success = InArrivalOrder(result.Success);
            }
            return result;
        }

        public static Task<ApiResult<List<StopDisruption>>> DisruptionForStop(string naptan)
        {
            return GetAsync<List<StopDisruption>>("/StopPoint/" + Uri.EscapeDataString(naptan) + "/Disruption");
        }

        /// <summary>
        /// A null or empty direction asks for both directions ("all").
        /// </summary>
        public static Task<ApiResult<RouteSequence>> GetBusRoute(string lineId, string direction)
        {
            var dir = string.IsNullOrEmpty(direction) ? "all" : direction;
            return GetAsync<RouteSequence>("/Line/" + Uri.EscapeDataString(lineId) + "/Route/Sequence/" + Uri.EscapeDataString(dir));
        }

        /// <summary>
        /// The vehicle's coming stops in order, kept to lineId when one is given.
        /// </summary>
        public static async Task<ApiResult<List<Prediction>>> GetVehiclePredictions(string vehicleId, string lineId)
        {
            var result = await GetAsync<List<Prediction>>("/Vehicle/" + Uri.EscapeDataString(vehicleId) + "/Arrivals");
            if (result.Success != null)
            {
                result.Success = InArrivalOrder(result.Success.Where(x => string.IsNullOrEmpty(lineId) || string.Equals(x.LineId, lineId, StringComparison.OrdinalIgnoreCase)));
            }
            return result;
        }

        /// <summary>
        /// A null or empty direction lets the service pick the direction that serves the stop.
        /// </summary>
        public static Task<ApiResult<TimetableResponse>> GetTimetable(string lineId, string naptanId, string direction)
        {
            var path = "/Line/" + Uri.EscapeDataString(lineId) + "/Timetable/" + Uri.EscapeDataString(naptanId);
            if (!string.IsNullOrEmpty(direction))
            {
                path += "?direction=" + Uri.EscapeDataString(direction);
            }
            return GetAsync<TimetableResponse>(path);
        }

        /// <summary>
        /// Statuses now, or for the period from start to end when both are given (local times).
        /// </summary>
        public static Task<ApiResult<List<Line>>> GetLinesStatus(CancellationToken ct, DateTime? start = null, DateTime? end = null)
        {
            var path = "/Line/Mode/" + StatusModes + "/Status";
            if (start.HasValue && end.HasValue)
            {
                path += "/" + start.Value.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture) + "/to/" + end.Value.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
            }
            return GetAsync<List<Line>>(path, ct);
        }

        /// <summary>
        /// Journeys from now between two points; modes is a comma-separated list of TfL mode names
        /// such as "bus,tube", and null or empty means every mode.
        /// </summary>
        public static Task<ApiResult<ItineraryResult>> GetJourneyPlanner(double fromLat, double fromLon, double toLat, double toLon, string modes)
        {
            var path = "/Journey/JourneyResults/" + Coordinates(fromLat, fromLon) + "/to/" + Coordinates(toLat, toLon);
            if (!string.IsNullOrEmpty(modes))
            {
                path += "?mode=" + Uri.EscapeDataString(modes);
            }
            return GetAsync<ItineraryResult>(path);
        }

        public static Task<ApiResult<SearchResponse>> SearchBusStops(string query, CancellationToken ct)
        {
            return GetAsync<SearchResponse>("/StopPoint/Search/" + Uri.EscapeDataString(query), ct);
        }

        private static string Coordinates(double lat, double lon)
        {
            return lat.ToString(CultureInfo.InvariantCulture) + "," + lon.ToString(CultureInfo.InvariantCulture);
        }

        private static List<Prediction> InArrivalOrder(IEnumerable<Prediction> predictions)
        {
            return predictions.OrderBy(x => int.TryParse(x.TimeToStation, out var seconds) ? seconds : int.MaxValue).ToList();
        }

        /// <summary>
        /// A cancelled token ends in Exception, like any other failure.
        /// </summary>
        private static async Task<ApiResult<T>> GetAsync<T>(string path, CancellationToken ct = default(CancellationToken))
        {
            var result = new ApiResult<T>();
            try
            {
                using (var response = await _httpClient.GetAsync(BaseUrl + path, ct))
                {
                    var json = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        result.Success = JsonConvert.DeserializeObject<T>(json);
                    }
                    else
                    {
                        result.ApiError = ReadApiError(json);
                        if (result.ApiError == null)
                        {
                            result.Exception = new HttpRequestException("The service answered " + (int)response.StatusCode + " " + response.ReasonPhrase);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                result.Exception = e;
            }
            return result;
        }

        private static ApiError ReadApiError(string json)
        {
            try
            {
                var apiError = JsonConvert.DeserializeObject<ApiError>(json);
                return apiError?.Message != null ? apiError : null;
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
