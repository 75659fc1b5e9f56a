/*
 * Reads live train data for one station from the Darwin live departure board service and turns it
 * into the app's own models. GetDarwinArrivalsDeparturesAsync runs a blocking fetch of the
 * arrivals and departures boards on a worker thread and merges them into one list keyed by service
 * id. It returns null if anything throws. GetServiceDetailsAsync fetches one service's calling
 * points in travel order and returns a result object holding either the list or the caught
 * exception. Each call builds its own client with a 30-second timeout and an endpoint that can be
 * overridden from the environment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BusArrivals.uk.co.nationalrail.realtime.lite;
using Newtonsoft.Json;

namespace BusArrivals.Core.Tfl
{
    public static class DarwinApi
    {
        private const string darwinToken = "YOUR_DARWIN_ACCESS_TOKEN";

        public static async Task<DarwinStopPrediction> GetDarwinArrivalsDeparturesAsync(string crs)
        {
            try
            {
                // Task.Run moves the synchronous web service calls off the caller's thread; any
                // exception from the fetch or the merge is swallowed and reported as a null
                // result.
                return await Task.Run(() => GetDarwinArrivalsDepartures(crs));
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        private static DarwinStopPrediction GetDarwinArrivalsDepartures(string crs)
        {
            // Create the web service object and specify the access token
            LiveDepartureBoardClient ldbWs = new LiveDepartureBoardClient
            {
                Timeout = 30000,
                AccessTokenValue = new AccessToken { TokenValue = darwinToken }
            };
            // If DARWIN_LDB_URL is set it replaces the client's built-in endpoint; otherwise the
            // default stays.
            ldbWs.Url = Environment.GetEnvironmentVariable("DARWIN_LDB_URL") ?? ldbWs.Url;
            // try arrivals first
            var arrivals = ldbWs.GetArrBoardWithDetails(20, crs, "", FilterType.to, 0, 120);
            // Both boards are requested with 20 rows, no filter station, zero offset and a
            // 120-minute window.
            var departs = ldbWs.GetDepBoardWithDetails(20, crs, "", FilterType.from, 0, 120);
            return MergeDepartsArrivals(arrivals, departs);
        }

        /// <summary>
        /// Arrivals are added first. A departure whose service id is already present only fills
        /// that item's Etd and Std when they are blank; any other departure is appended. For
        /// example, a through train arriving 10:02 and leaving 10:04 appears once, with Sta 10:02
        /// from arrivals and Std 10:04 taken from departures.
        /// </summary>
        private static DarwinStopPrediction MergeDepartsArrivals(StationBoardWithDetails2 arrivals,
            StationBoardWithDetails2 departs)
        {
            var result = new List<DarwinStopPredictionItem>();

            if (arrivals.trainServices != null)
            {
                var arr = arrivals.trainServices.Select(x => TrainServiceToViewModel(x));
                result.AddRange(arr);
            }

            if (departs.trainServices != null)
            {
                foreach (var item in departs.trainServices)
                {
                    // The lookup is a linear scan of the merged list, so with 20 rows on each
                    // board it makes at most 400 comparisons.
                    if (!result.Any(x => x.ServiceID == item.serviceID))
                    {
                        result.Add(TrainServiceToViewModel(item));
                    }
                    else
                    {
                        var arrItem = result.First(x => x.ServiceID == item.serviceID);
                        if (string.IsNullOrWhiteSpace(arrItem.Etd))
                        {
                            arrItem.Etd = item.etd;
                        }

                        if (string.IsNullOrWhiteSpace(arrItem.Std))
                        {
                            arrItem.Std = item.std;
                        }
                    }
                }
            }


            // Station-level fields, including the NRCC message text, come from the arrivals board
            // only; the departure board's header fields are not used.
            return new DarwinStopPrediction
            {
                AreServicesAvailable = arrivals.areServicesAvailable,
                Crs = arrivals.crs,
                GeneratedAt = arrivals.generatedAt,
                LocationName = arrivals.locationName,
                NrccMessages = arrivals.nrccMessages?.Select(x => x.Value).ToArray(),
                PlatformAvailable = arrivals.platformAvailable,
                Predictions = result
            };
        }

        /// <summary>
        /// Copies the service fields one to one. Only the first entry of the origin and destination
        /// lists is kept, and an empty or missing list gives null.
        /// </summary>
        private static DarwinStopPredictionItem TrainServiceToViewModel(ServiceItemWithCallingPoints1 srv)
        {
            return new DarwinStopPredictionItem
            {
                AdhocAlerts = srv.adhocAlerts,
                CancelReason = srv.cancelReason,
                ServiceID = srv.serviceID,
                DelayReason = srv.delayReason,
                Eta = srv.eta,
                Etd = srv.etd,
                Sta = srv.sta,
                Std = srv.std,
                IsCancelled = srv.isCancelled,
                Length = srv.length,
                Operator = srv.@operator,
                OperatorCode = srv.operatorCode,
                Platform = srv.platform,
                Rsid = srv.rsid,
                Destination = srv.destination?.Any() == true
                    ? new DarwinStop
                    {
                        AssocIsCancelled = srv.destination[0].assocIsCancelled,
                        Crs = srv.destination[0].crs,
                        FutureChangeTo = srv.destination[0].futureChangeTo,
                        LocationName = srv.destination[0].locationName,
                        Via = srv.destination[0].via
                    }
                    : null,
                Origin = srv.origin?.Any() == true
                    ? new DarwinStop
                    {
                        AssocIsCancelled = srv.origin[0].assocIsCancelled,
                        Crs = srv.origin[0].crs,
                        FutureChangeTo = srv.origin[0].futureChangeTo,
                        LocationName = srv.origin[0].locationName,
                        Via = srv.origin[0].via
                    }
                    : null
            };
        }



        public static async Task<DarwinApiResult<List<DarwinLinePrediction>>> GetServiceDetailsAsync(string serviceId)
        {
            // GetServiceDetails catches its own exceptions and puts them in the result, so this
            // task completes normally when the service call fails.
            return await Task.Run(() => GetServiceDetails(serviceId));
        }

        private static DarwinApiResult<List<DarwinLinePrediction>> GetServiceDetails(string serviceId)
        {
            try
            {
                // Create the web service object and specify the access token
                LiveDepartureBoardClient ldbWs = new LiveDepartureBoardClient
                {
                    Timeout = 30000,
                    AccessTokenValue = new AccessToken { TokenValue = darwinToken }
                };
                ldbWs.Url = Environment.GetEnvironmentVariable("DARWIN_LDB_URL") ?? ldbWs.Url;

                var serviceDetails = ldbWs.GetServiceDetails(serviceId);
                // The raw service details are serialised to JSON and written to the console before
                // they are mapped.
                string json = JsonConvert.SerializeObject(serviceDetails);
                Console.WriteLine(json);
                var list = new List<DarwinLinePrediction>();

                // Only the first calling-point list is used for both previous and subsequent
                // stops. For example, previous A and B, this station C and subsequent D give A, B
                // (both Previous), C, D.
                if (serviceDetails.previousCallingPoints != null && serviceDetails.previousCallingPoints.Length > 0)
                {
                    list.AddRange(serviceDetails.previousCallingPoints[0].callingPoint.Select(x =>
                        new DarwinLinePrediction { Name = x.locationName, Crs = x.crs, Time = x.st, Previous = true }));
                }

                // The queried station sits between the two lists, timed by its scheduled arrival
                // sta, with Previous left false.
                list.Add(new DarwinLinePrediction
                {
                    Name = serviceDetails.locationName,
                    Crs = serviceDetails.crs,
                    Time = serviceDetails.sta
                });
                if (serviceDetails.subsequentCallingPoints != null && serviceDetails.subsequentCallingPoints.Length > 0)
                {
                    list.AddRange(serviceDetails.subsequentCallingPoints[0].callingPoint.Select(x =>
                        new DarwinLinePrediction { Name = x.locationName, Crs = x.crs, Time = x.st }));
                }

                return new DarwinApiResult<List<DarwinLinePrediction>> { Success = list };
            }
            catch (System.Exception e)
            {
                // Errors come back inside the result instead of being thrown; Success stays null,
                // so IsSuccess is false.
                return new DarwinApiResult<List<DarwinLinePrediction>> { Exception = e };
            }
        }
    }
}
