/*
 * A CoordinatorLayout behavior that shifts its child vertically by half of how far a bottom-sheet
 * dependency's top sits above the parent's bottom, but only while the sheet is at or below its
 * peek line.
 */
using System;
using Android.Content;
using Android.Support.Design.Widget;
using Android.Util;
using Android.Views;
using Android.Support.V4.View;

namespace BusArrivals.Adapters
{


	// this class moves the map up as the bottom sheet is expanded

    [global::Android.Runtime.Register ("BusArrivals.Adapters.CollapseBehavior")]
	public class CollapseBehavior : CoordinatorLayout.Behavior
	{
		public CollapseBehavior (Context context, IAttributeSet attrs) : base(context, attrs)
		{

		}
		public override Boolean OnDependentViewChanged (CoordinatorLayout parent, Java.Lang.Object child, View dependency)
		{

			if (IsBottomSheet (dependency)) {
				BottomSheetBehavior bsb = (BottomSheetBehavior)((CoordinatorLayout.LayoutParams)dependency.LayoutParameters).Behavior;

				int peekHeight = bsb.PeekHeight;
				// A negative peek height falls back to 9/16 of the parent's height, e.g. 900 for a
				// 1600-pixel parent.
				int peek = peekHeight >= 0 ? peekHeight : (int)(parent.Height * 1d / 16 * 9);

				if (dependency.Top >= peek) {
					var translation = (dependency.Top - parent.Height);

					// Example: a parent of 1600 and a sheet top of 1000 give -600, so the child
					// moves up by 300.
					ViewCompat.SetTranslationY ((View)child, translation / 2);

					return true;
				}
			}




			return false;
		}

		private static Boolean IsBottomSheet (View view)
		{
			var lp = view.LayoutParameters;
			return lp is CoordinatorLayout.LayoutParams && ((CoordinatorLayout.LayoutParams)lp).Behavior is BottomSheetBehavior;
		}
	}
}
