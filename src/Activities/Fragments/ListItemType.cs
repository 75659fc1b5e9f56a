/*
 * Tells a plain list row apart from a header row.
 */
namespace BusArrivals.Activities.Fragments
{
    public enum ListItemType
    {
        SimpleItem = 0,
        Header = 1,
    }
}
