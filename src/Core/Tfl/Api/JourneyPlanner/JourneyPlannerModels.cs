namespace BusArrivals.Core.Tfl.Api.JourneyPlanner
{
    /// <summary>
    /// Parts of a journey result that the app reads nothing from.
    /// </summary>
    public class JpElevation
    {
    }

    public class InstructionStep
    {
    }

    public class Fare
    {
    }

    public class JourneyPlannerCycleHireDockingStationData
    {
    }
}
