/*
 * Lists past searches in a RecyclerView. Each HistorySearchItemView from the base class's Items is
 * bound to a row's two text lines, and the row and its icon forward clicks, with the row's
 * position, to the base class's item and image actions.
 */
using System;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using BusArrivals.Activities;
using BusArrivals.Core;
using BusArrivals.Infrastructure;

namespace BusArrivals.Adapters
{
    public class HistoryPlacesAdapter : RecyclerViewAdapterBase<HistorySearchItemView>
    {
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // No Context is stored here, because binding sets only text and needs no drawables.
            View itemView = LayoutInflater.From(parent.Context).
                        Inflate(Resource.Layout.HistoryPlacesItem, parent, false);

            return new HistoryPlacesViewHolder(itemView, OnItemClick, OnItemImageClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as HistoryPlacesViewHolder;
            var place = Items[position];

            vh.FirstLine.Text = place.FirstLine;
            vh.SecondLine.Text = place.SecondLine;
        }

        private class HistoryPlacesViewHolder : RecyclerView.ViewHolder
        {
            public TextView FirstLine { get; private set; }
            public TextView SecondLine { get; private set; }
            public ImageView Icon { get; private set; }

            public HistoryPlacesViewHolder(View itemView, Action<int> itemListener, Action<int> imageListener) : base(itemView)
            {
                FirstLine = itemView.FindViewById<TextView>(Resource.Id.firstline);
                SecondLine = itemView.FindViewById<TextView>(Resource.Id.secondline);
                Icon = itemView.FindViewById<ImageView>(Resource.Id.icon);
                // Positions are read as LayoutPosition when the click happens, so a recycled
                // holder reports the row it now shows rather than the one it was created for.
                itemView.Click += (sender, e) => itemListener(LayoutPosition);
                Icon.Click += (sender, e) => imageListener(LayoutPosition);
            }
        }
    }
}
