using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;

namespace BusArrivals.Adapters
{
    /// <summary>
    /// RecyclerView adapter over a list of items. Every change to the list notifies the
    /// RecyclerView, and row taps and icon taps are raised with the row's position.
    /// </summary>
    public abstract class RecyclerViewAdapterBase<T> : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;

        public event EventHandler<int> ItemImageClick;

        /// <summary>
        /// The list given to SetItems itself, not a copy.
        /// </summary>
        public List<T> Items { get; private set; } = new List<T>();

        public override int ItemCount => Items.Count;

        public void SetItems(List<T> items)
        {
            Items = items ?? new List<T>();
            NotifyDataSetChanged();
        }

        public void UpdateItem(T item, int position)
        {
            Items[position] = item;
            NotifyItemChanged(position);
        }

        public void RemoveItem(int position)
        {
            Items.RemoveAt(position);
            NotifyItemRemoved(position);
        }

        public void ClearItems()
        {
            Items.Clear();
            NotifyDataSetChanged();
        }

        protected void OnItemClick(int position)
        {
            ItemClick?.Invoke(this, position);
        }

        protected void OnItemImageClick(int position)
        {
            ItemImageClick?.Invoke(this, position);
        }
    }
}
