/*
 * Binds StopPoint items into the same row_stoppoints layout that RadarStopPointAdapter uses.
 * OnCreateViewHolder inflates the row and passes the base adapter's OnItemClick and
 * OnItemImageClick into StopsViewHolder, which reports the clicked LayoutPosition.
 * OnBindViewHolder takes the direction text from GetTowardsDirection() and resets the star and
 * icon on each bind.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Support.V7.Content.Res;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using BusArrivals.Adapters;
using BusArrivals.Core.Tfl.Api;
using System;


namespace BusArrivals.Activities.Fragments
{
    public class StopPointAdapter : RecyclerViewAdapterBase<StopPoint>
    {
        Context context;
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // The context is captured here and reused by OnBindViewHolder for AppCompatResources
            // lookups, because binding always follows holder creation in RecyclerView.
            context = parent.Context;
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.row_stoppoints, parent, false);

            return new StopsViewHolder(itemView, OnItemClick, OnItemImageClick);
        }


        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as StopsViewHolder;

            var item = Items[position];

            vh.AvText.Text = item.StopLetter;

            vh.FirstLine.Text = item.CommonName;

            var items = item.GetLineNames();
            // GetLineNames() results are joined with "•" into one line, for example ["N5", "24"]
            // becomes "N5•24"; an empty result leaves the line blank apart from the bus icon.
            vh.SecondLine.Text = string.Join("•", items);

            vh.SecondLine.SetCompoundDrawablesRelativeWithIntrinsicBounds(AppCompatResources.GetDrawable(context, Resource.Drawable.ic_bus), null, null, null);
           // The drawable is cleared and the background set to the empty star before the favourite
           // check, so a recycled holder never carries a filled star over to a stop that is not a
           // favourite.
           vh.ImageView.SetImageDrawable(null);
            vh.ImageView.Background = AppCompatResources.GetDrawable(context, Android.Resource.Drawable.ButtonStar);
            vh.ThirdLine.Text = "Towards: " + item.GetTowardsDirection();

            if (item.IsFavourite)
            {
                vh.ImageView.Background = AppCompatResources.GetDrawable(context, Android.Resource.Drawable.ButtonStarBigOn);
            }

            // Tube and rail rows show an icon only, so the stop letter set above is cleared. Other
            // stop types get no background, so a recycled holder's icon does not stay.
            if (item.StopType == "NaptanPublicBusCoachTram")
            {
                vh.Av.Background = AppCompatResources.GetDrawable(context, Resource.Drawable.busstop);
            }
            else if (item.StopType == "NaptanMetroStation")
            {
                vh.Av.Background = AppCompatResources.GetDrawable(context, Resource.Drawable.ic_tfl_tube);
                vh.AvText.Text = "";
            }
            else if (item.StopType == "NaptanRailStation")
            {
                vh.Av.Background = AppCompatResources.GetDrawable(context, Resource.Drawable.ic_train_black);
                vh.AvText.Text = "";
            }
            else
            {
                vh.Av.Background = null;
            }

        }

        /// <summary>
        /// Caches the six row views for rebinding. Both click lambdas pass the holder's
        /// LayoutPosition at click time to the listeners from OnCreateViewHolder, so the fragment
        /// indexes Items with the row's current position.
        /// </summary>
        class StopsViewHolder : RecyclerView.ViewHolder
        {
            public TextView AvText { get; private set; }
            public TextView FirstLine { get; private set; }
            public TextView SecondLine { get; private set; }
            public TextView ThirdLine { get; private set; }
            public ImageView Av { get; private set; }
            public ImageView ImageView { get; private set; }

            public StopsViewHolder(View itemView, Action<int> itemListener, Action<int> imageListener) : base(itemView)
            {
                Av = itemView.FindViewById<ImageView>(Resource.Id.busLineAvURL);
                AvText = itemView.FindViewById<TextView>(Resource.Id.stopLetter);
                FirstLine = itemView.FindViewById<TextView>(Resource.Id.stopName);
                SecondLine = itemView.FindViewById<TextView>(Resource.Id.line1);
                ThirdLine = itemView.FindViewById<TextView>(Resource.Id.towards);
                ImageView = itemView.FindViewById<ImageView>(Resource.Id.imgFav);

                ImageView.Click += (sender, e) => imageListener(base.LayoutPosition);
                itemView.Click += (sender, e) => itemListener(base.LayoutPosition);
            }
        }
    }
}
