using System;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace BusArrivals.Adapters
{
    /// <summary>
    /// Binds the other stops of a timetable with the minutes it takes to reach each of them.
    /// </summary>
    public class TimetableDistancesAdapter : RecyclerViewAdapterBase<TimetableDistanceItem>
    {
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).
                        Inflate(Resource.Layout.TimetableDistanceItem, parent, false);

            return new TimetableDistanceViewHolder(itemView, OnItemClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as TimetableDistanceViewHolder;
            var item = Items[position];
            vh.StopName.Text = item.StopName;
            vh.Minutes.Text = item.Minutes + " min";
        }

        private class TimetableDistanceViewHolder : RecyclerView.ViewHolder
        {
            public TextView StopName { get; private set; }
            public TextView Minutes { get; private set; }

            public TimetableDistanceViewHolder(View itemView, Action<int> itemListener) : base(itemView)
            {
                StopName = itemView.FindViewById<TextView>(Resource.Id.textStopName);
                Minutes = itemView.FindViewById<TextView>(Resource.Id.textMinutes);
                itemView.Click += (sender, e) => itemListener(LayoutPosition);
            }
        }
    }

    /// <summary>
    /// A stop and the minutes to reach it from the timetable's stop.
    /// </summary>
    public class TimetableDistanceItem
    {
        public string StopName { get; set; }
        public int Minutes { get; set; }
    }
}
