/*
 * A RecyclerView holder for child rows, adding nothing to its base.
 */
using Android.Views;
using Android.Support.V7.Widget;

namespace BusArrivals.Components.ExpandableRecycleView
{
	public class ChildViewHolder : RecyclerView.ViewHolder
	{
		public ChildViewHolder(View itemView) : base(itemView)
		{
			
		}
	}
}
