/*
 * Adapter for a list of Line values with two row kinds, item and group, told apart by the view
 * type codes ITEM and GROUP. By view type, OnCreateViewHolder keeps the parent's Context and
 * either inflates the item layout with click forwarding or inflates the group layout with just a
 * title. GetItemViewType decides which type each position gets.
 */
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using System;
using BusArrivals.Core.Tfl;
using Android.Support.V7.Content.Res;

namespace BusArrivals.Adapters
{
    public class LineStatusAdapter : RecyclerViewAdapterBase<Line>
    {
        Context context;
        /// <summary>
        /// View type codes passed from GetItemViewType to OnCreateViewHolder; any value other than
        /// ITEM takes the group branch.
        /// </summary>
        private const int ITEM = 0;
        private const int GROUP = 1;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            this.context = parent.Context;

            if (viewType == ITEM)
            {
                View itemView = LayoutInflater.From(parent.Context).
                        Inflate(Resource.Layout.LineStatusItem, parent, false);

                return new ItemViewHolder(itemView, OnItemClick, OnItemImageClick);
            }
            else
            {
                View itemView = LayoutInflater.From(parent.Context).
                        Inflate(Resource.Layout.LineStatusGroup, parent, false);

                return new GroupViewHolder(itemView);
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {

        }

        /// <summary>
        /// Returns ITEM for every position, so each row is created from the item layout as an
        /// ItemViewHolder.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return ITEM;
        }

        private class ItemViewHolder : RecyclerView.ViewHolder
        {
            public TextView AvText { get; private set; }
            public TextView FirstLine { get; private set; }
            public TextView SecondLine { get; private set; }
            public ImageView AvatarImage { get; private set; }
            public ImageView Icon { get; private set; }

            public ItemViewHolder(View itemView, Action<int> itemListener, Action<int> imageListener) : base(itemView)
            {
                AvatarImage = itemView.FindViewById<ImageView>(Resource.Id.avatar_image);
                AvText = itemView.FindViewById<TextView>(Resource.Id.avatar_text);
                FirstLine = itemView.FindViewById<TextView>(Resource.Id.firstline);
                SecondLine = itemView.FindViewById<TextView>(Resource.Id.secondline);
                Icon = itemView.FindViewById<ImageView>(Resource.Id.avatar_icon);
                Icon.Click += (sender, e) => imageListener(LayoutPosition);
                // Icon and row clicks forward LayoutPosition, read when clicked, to the base
                // class's image and item actions.
                itemView.Click += (sender, e) => itemListener(LayoutPosition);
            }
        }

        private class GroupViewHolder : RecyclerView.ViewHolder
        {
            public TextView Title { get; private set; }

            /// <summary>
            /// Group rows only look up their title and attach no click handlers.
            /// </summary>
            public GroupViewHolder(View itemView) : base(itemView)
            {
                Title = itemView.FindViewById<TextView>(Resource.Id.status_group_title);
            }
        }
    }
}
