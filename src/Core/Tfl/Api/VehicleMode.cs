/*
 * Travel modes with fixed numeric values. Where a Description attribute is present, it holds a
 * lowercase text name; modes without one carry no text, so any lookup of that text must handle its
 * absence.
 */
using System.ComponentModel;

namespace BusArrivals.Core.Tfl.Api
{
    public enum VehicleMode
    {
        Unknown = 0,
        [Description("bus")]
        Bus = 1,
        [Description("cable-car")]
        CableCar = 2,
        Coach = 3,
        Cycle = 4,
        CycleHire = 5,
        [Description("dlr")]
        Dlr = 6,
        InterchangeKeepSitting = 7,
        [Description("national-rail")]
        NationalRail = 8,
        [Description("overground")]
        Overground = 9,
        ReplacementBus = 10,
        RiverBus = 11,
        RiverTour = 12,
        Taxi = 13,
        [Description("tflrail")]
        TflRail = 14,
        Tram = 15,
        [Description("tube")]
        Tube = 16,
        Walking = 17,
    }
}
