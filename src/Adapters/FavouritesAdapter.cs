/*
 * Shows saved favourites in a RecyclerView, one row per FavouritesItem from the base class's
 * Items. OnCreateViewHolder inflates the row, keeps the parent's Context and wires the row and its
 * icon to the base class's click actions through FavouritesViewHolder. OnBindViewHolder fills the
 * name, lines and direction, and picks a badge from the stop type, using the stored Context for
 * drawables.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V7.Content.Res;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using BusArrivals.Core.Model;

namespace BusArrivals.Adapters
{
    public class FavouritesAdapter : RecyclerViewAdapterBase<FavouritesItem>
    {
        /// <summary>
        /// Captured on each OnCreateViewHolder; every bind depends on it for AppCompatResources
        /// lookups.
        /// </summary>
        Context context;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            this.context = parent.Context;

            View itemView = LayoutInflater.From(parent.Context).
                        Inflate(Resource.Layout.FavouritesItem, parent, false);

            return new FavouritesViewHolder(itemView, OnItemClick, OnItemImageClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as FavouritesViewHolder;
            var favourite = Items[position];
            
            vh.AvText.Text = favourite.PlatformName;
            vh.FirstLine.Text = favourite.FriendlyName;
            // A favourite whose friendly name is null or empty falls back to its station name,
            // e.g. FriendlyName "" and StationName "Oxford Circus" shows "Oxford Circus".
            if (string.IsNullOrEmpty(favourite.FriendlyName))
            {
                vh.FirstLine.Text = favourite.StationName;
            }
            // Line names are joined with a bullet, e.g. N8 and 55 give "N8•55".
            vh.SecondLine.Text = string.Join("•", favourite.LineNames);
            vh.SecondLine.SetCompoundDrawablesRelativeWithIntrinsicBounds(AppCompatResources.GetDrawable(context, Resource.Drawable.ic_account_balance_black_24dp_small), null, null, null);
            vh.ThirdLine.Text = "Towards: " + favourite.Towards;
            // The prefix is always set, so the row is hidden when Towards is null or empty rather
            // than showing a bare "Towards: ".
            vh.ThirdLine.Visibility = String.IsNullOrEmpty(favourite.Towards) ? ViewStates.Gone : ViewStates.Visible;

            // A null platform name is shown as empty text.
            var text = favourite.PlatformName ?? "";
            vh.AvText.Text = text;
            // Exact, case-sensitive match on three known stop types; any other type sets no badge
            // here.
            if (favourite.StopType == "NaptanPublicBusCoachTram")
            {
                vh.AvatarImage.Background = AppCompatResources.GetDrawable(context, Resource.Drawable.ic_badge_bus_24dp);
            }
            else if(favourite.StopType == "NaptanMetroStation")
            {
                vh.AvatarImage.Background = AppCompatResources.GetDrawable(context, Resource.Drawable.ic_badge_tube_24dp);
            }
            else if(favourite.StopType == "NaptanRailStation")
            {
                vh.AvatarImage.Background = AppCompatResources.GetDrawable(context, Resource.Drawable.NationalRailBackgroundShape);
            }
        }

        public class FavouritesViewHolder : RecyclerView.ViewHolder
        {
            public TextView AvText { get; private set; }
            public TextView FirstLine { get; private set; }
            public TextView SecondLine { get; private set; }
            public TextView ThirdLine { get; private set; }
            public ImageView AvatarImage { get; private set; }
            public ImageView Icon { get; private set; }

            public FavouritesViewHolder(View itemView, Action<int> itemListener, Action<int> imageListener) : base(itemView)
            {
                AvatarImage = itemView.FindViewById<ImageView>(Resource.Id.avatar_image);
                AvText = itemView.FindViewById<TextView>(Resource.Id.avatar_text);
                FirstLine = itemView.FindViewById<TextView>(Resource.Id.firstline);
                SecondLine = itemView.FindViewById<TextView>(Resource.Id.secondline);
                ThirdLine = itemView.FindViewById<TextView>(Resource.Id.thirdline);
                Icon = itemView.FindViewById<ImageView>(Resource.Id.avatar_icon);
                Icon.Click += (sender, e) => imageListener(LayoutPosition);
                // Both handlers pass LayoutPosition, read when the click happens, so recycled rows
                // report their current position.
                itemView.Click += (sender, e) => itemListener(LayoutPosition);
            }
        }
    }
}
