// Stand-in for the Play services ads banner (Android.Gms.Ads): it shows no ad and only keeps its view state.
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Android.Gms.Ads
{
    /// <summary>Stand-in for com.google.android.gms.ads.AdView: an empty frame.</summary>
    public class AdView : FrameLayout
    {
        public AdView(Context context) : base(context)
        {
        }

        public AdView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
