/*
 * Renders timetable rows of two kinds: a ListItem whose type is Header gets the group layout and a
 * title, and any other item gets the timetable item layout. GetItemViewType maps each position to
 * one of the two constants. OnCreateViewHolder picks the layout from that value, and
 * OnBindViewHolder copies the item's Text into the matching holder.
 */
using System;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using BusArrivals.Adapters;

namespace BusArrivals.Activities.Fragments
{
	public class TimetableAdapter : RecyclerViewAdapterBase<ListItem>
	{
		/// <summary>
		/// Values returned by GetItemViewType; OnCreateViewHolder returns null for any other value.
		/// </summary>
		private const int SUB_ITEM_TYPE = 0;
		private const int HEADER_TYPE = 1;

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			if (viewType == SUB_ITEM_TYPE)
			{
				var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.timetable_item, parent, false);
				return new SubItemViewHolder(view, OnItemClick);
			}
			else if (viewType == HEADER_TYPE)
			{
				var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.group_timetable_item, parent, false);
				return new HeaderViewHolder(view);
			}

			return null;
		}

		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
			var itemViewType = GetItemViewType(position);
			if (itemViewType == SUB_ITEM_TYPE)
			{
				var vh = holder as SubItemViewHolder;
				vh.Info.Text = Items[position].Text;
			}
			else
			{
				var vh = holder as HeaderViewHolder;
				vh.Title.Text = Items[position].Text;
			}
		}

		public override int GetItemViewType(int position)
		{
			var item = Items[position];
			if (item.ListItemType == ListItemType.Header)
				return HEADER_TYPE;

			return SUB_ITEM_TYPE;
		}

		private class SubItemViewHolder : RecyclerView.ViewHolder
		{
			public TextView Info { get; private set; }

			public SubItemViewHolder(View itemView, Action<int> itemListener) : base(itemView)
			{
				Info = itemView.FindViewById<TextView>(Resource.Id.textListitem);

				// LayoutPosition is read at click time, so OnItemClick gets the row's current
				// index; header rows get no click handler.
				itemView.Click += (sender, e) => itemListener(LayoutPosition);
			}
		}

		private class HeaderViewHolder : RecyclerView.ViewHolder
		{
			public TextView Title { get; private set; }

			public HeaderViewHolder(View itemView) : base(itemView)
			{
				Title = itemView.FindViewById<TextView>(Resource.Id.textListitemgroup);
			}
		}
	}
}
