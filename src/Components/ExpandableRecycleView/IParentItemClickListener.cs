/*
 * Callback told the position of a parent row that was clicked.
 */
namespace BusArrivals.Components.ExpandableRecycleView
{
    public interface IParentItemClickListener
    {
        void OnParentItemClickListener(int position);
    }
}
