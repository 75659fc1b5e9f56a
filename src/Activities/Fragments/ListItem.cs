/*
 * A text row for the timetable list, marked as header or simple item.
 */
namespace BusArrivals.Activities.Fragments
{
	public class ListItem
	{
		public string Text { get; set; }
		public ListItemType ListItemType { get; set; }
	}
}
