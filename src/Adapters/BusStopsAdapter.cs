/*
 * Shows a list of matched stops in a RecyclerView, one row per MatchedStop from the base class's
 * Items. OnCreateViewHolder inflates a row, keeps the parent's Context and builds a
 * StopsViewHolder wired to the base class's click actions. OnBindViewHolder then fills the row's
 * texts and picks a badge from the stop type. Creation must run before any bind, because binding
 * reads the stored Context to resolve drawables.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Support.V7.Content.Res;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using BusArrivals.Core.Tfl.Api;

namespace BusArrivals.Adapters
{
    public class BusStopsAdapter : RecyclerViewAdapterBase<MatchedStop>
    {
        /// <summary>
        /// Set in OnCreateViewHolder and read in OnBindViewHolder for AppCompatResources lookups;
        /// it is null until the first holder is created.
        /// </summary>
        Context context;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            this.context = parent.Context;

            // attachToRoot is false: parent only supplies layout parameters, and the RecyclerView
            // adds the row itself.
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.StopItem, parent, false);

            return new StopsViewHolder(itemView, OnItemClick, OnItemImageClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as StopsViewHolder;
            var stop = Items[position];

            vh.AvText.Text = stop.StopLetter;
            vh.FirstLine.Text = stop.Name;
            vh.SecondLine.Text = string.Join("•", stop.Lines.Select(x => x.Name));
            vh.SecondLine.SetCompoundDrawablesRelativeWithIntrinsicBounds(AppCompatResources.GetDrawable(context, Resource.Drawable.ic_account_balance_black_24dp_small), null, null, null);
            vh.Icon.SetImageDrawable(null);
            // Every bind clears the icon's image and sets this background, and the favourite
            // branch below then replaces it, so a recycled row never keeps the favourite look of
            // an earlier stop.
            vh.Icon.Background = AppCompatResources.GetDrawable(context, 17301514);

            if (stop.IsFavourite)
            {
                vh.Icon.Background = AppCompatResources.GetDrawable(context, 17301516);
            }

            // Stop types are matched as exact strings. A bus stop keeps its stop letter over the
            // bus badge and returns early, while metro and rail stations clear the letter.
            if (stop.StopType == "NaptanPublicBusCoachTram")
            {
                vh.AvatarImage.Background = AppCompatResources.GetDrawable(context, Resource.Drawable.ic_badge_bus_24dp);
                return;
            }

            if (stop.StopType == "NaptanMetroStation")
            {
                vh.AvatarImage.Background = AppCompatResources.GetDrawable(context, Resource.Drawable.ic_badge_tube_24dp);
                vh.AvText.Text = "";
                return;
            }

            if (stop.StopType == "NaptanRailStation")
            {
                vh.AvatarImage.Background = AppCompatResources.GetDrawable(context, Resource.Drawable.NationalRailBackgroundShape);
                vh.AvText.Text = "";                
            }
        }

        private class StopsViewHolder : RecyclerView.ViewHolder
        {
            public TextView AvText { get; private set; }
            public TextView FirstLine { get; private set; }
            public TextView SecondLine { get; private set; }
            public ImageView AvatarImage { get; private set; }
            public ImageView Icon { get; private set; }

            public StopsViewHolder(View itemView, Action<int> itemListener, Action<int> imageListener) : base(itemView)
            {
                AvatarImage = itemView.FindViewById<ImageView>(Resource.Id.avatar_image);
                AvText = itemView.FindViewById<TextView>(Resource.Id.avatar_text);
                FirstLine = itemView.FindViewById<TextView>(Resource.Id.firstline);
                SecondLine = itemView.FindViewById<TextView>(Resource.Id.secondline);
                Icon = itemView.FindViewById<ImageView>(Resource.Id.avatar_icon);
                // LayoutPosition is read when the click happens, not when the handler is attached,
                // so a recycled holder reports the row it currently shows.
                Icon.Click += (sender, e) => imageListener(LayoutPosition);
                itemView.Click += (sender, e) => itemListener(LayoutPosition);
            }
        }
    }
}
