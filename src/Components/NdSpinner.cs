/*
 * A Spinner whose SetSelection overloads also notify the item-selected listener when the chosen
 * position is already selected, a case the base Spinner does not report.
 */
using Android.Content;
using Android.Widget;
using Android.Util;

namespace BusArrivals.Components
{
	public class NdSpinner : Spinner
	{

	    public NdSpinner(Context context) : base(context){}

	    public NdSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
	    {
	    }

	    public NdSpinner(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
	    {
	    }

	    public override void SetSelection (int position)
	    {
	        // This is read before the base call because afterwards the position matches the
	        // requested one, which would hide whether it changed.
	        bool sameSelected = position == this.SelectedItemPosition;
	        base.SetSelection (position);
	        if (sameSelected) {

	            this.OnItemSelectedListener.OnItemSelected (this, this.SelectedView, position, this.SelectedItemId);
	        }
	    }

	    public override void  SetSelection(int position, bool animate)
	    {
	        bool sameSelected = position == this.SelectedItemPosition;
	        base.SetSelection(position, animate);
	        if (sameSelected) {

	            this.OnItemSelectedListener.OnItemSelected (this, this.SelectedView, position, this.SelectedItemId);
	        }
	    }
	}
}
