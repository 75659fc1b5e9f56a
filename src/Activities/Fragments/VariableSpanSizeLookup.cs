using System;
using Android.Support.V7.Widget;

namespace BusArrivals.Activities.Fragments
{
	/// <summary>
	/// Allows the choice of span size dependent on position in recycler view.
	/// </summary>
	public class VariableSpanSizeLookup : GridLayoutManager.SpanSizeLookup
	{
		/// <summary>
		/// Receives an adapter position and must return a span between 1 and the grid's span count.
		/// </summary>
		private readonly Func<int, int> _getSpanSizeFunc;

		public VariableSpanSizeLookup(Func<int, int> getSpanSizeFunc)
		{
			_getSpanSizeFunc = getSpanSizeFunc;
		}

		public override int GetSpanSize(int position)
		{
			return _getSpanSizeFunc(position);
		}
	}
}
