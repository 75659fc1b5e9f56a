/*
 * Binds arrival predictions to list rows showing platform, station name and an estimated arrival
 * clock time, forwarding row clicks by their current layout position.
 */
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using BusArrivals.Core.Tfl.Api;
using System;


namespace BusArrivals.Adapters
{
    public class PredictionsAdapter : RecyclerViewAdapterBase<Prediction>
    {
        class StopsViewHolder : RecyclerView.ViewHolder
        {
            public TextView AvText { get; private set; }
            public TextView FirstLine { get; private set; }
            public TextView SecondLine { get; private set; }
            public ImageView AvatarImage { get; private set; }
            public StopsViewHolder(View itemView, Action<int> itemListener) : base(itemView)
            {
                
                AvatarImage = itemView.FindViewById<ImageView>(Resource.Id.AvatarImage);
                AvText = itemView.FindViewById<TextView>(Resource.Id.AvText);
                FirstLine = itemView.FindViewById<TextView>(Resource.Id.FirstLine);
                SecondLine = itemView.FindViewById<TextView>(Resource.Id.SecondLine);

                itemView.Click += (sender, e) => itemListener(base.LayoutPosition);
            }

        }

        Context context;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            context = parent.Context;

            //Setup your layout here
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.predictionitem, parent, false);
            return new StopsViewHolder(itemView, OnItemClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            StopsViewHolder myHolder = holder as StopsViewHolder;
            var item = Items[position];
            myHolder.AvText.Text = item.PlatformName;
            myHolder.FirstLine.Text = item.StationName;

            // TimeToStation holds whole seconds as text; int.Parse throws if it is not an integer.
            var seconds = int.Parse(item.TimeToStation);
            // The arrival time comes from the device clock at bind time, so it shifts whenever the
            // row is rebound; 90 seconds at 14:05:40 gives 14:07:10, shown as "14:07".
            var arivalTime = DateTime.Now.AddSeconds(seconds);

            // HH:mm gives a 24-hour clock and drops the seconds.
            myHolder.SecondLine.Text = "Estimated " + arivalTime.ToString("HH:mm");
        }
    }

}
