/*
 * Callback pair told the position of a row when it expands or collapses.
 */
namespace BusArrivals.Components.ExpandableRecycleView
{
    public interface IExpandCollapseListener
    {
        void OnRecyclerViewItemExpanded(int position);

        void OnRecyclerViewItemCollapsed(int position);
    }
}
