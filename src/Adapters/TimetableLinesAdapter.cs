using System;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace BusArrivals.Adapters
{
    /// <summary>
    /// Binds the lines of a stop as tappable cells of the timetable dialog.
    /// </summary>
    public class TimetableLinesAdapter : RecyclerViewAdapterBase<TimetableLine>
    {
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).
                        Inflate(Resource.Layout.TimetableLineItem, parent, false);

            return new TimetableLineViewHolder(itemView, OnItemClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as TimetableLineViewHolder;
            vh.Name.Text = Items[position].Name;
        }

        private class TimetableLineViewHolder : RecyclerView.ViewHolder
        {
            public TextView Name { get; private set; }

            public TimetableLineViewHolder(View itemView, Action<int> itemListener) : base(itemView)
            {
                Name = itemView.FindViewById<TextView>(Resource.Id.textLineName);
                itemView.Click += (sender, e) => itemListener(LayoutPosition);
            }
        }
    }

    /// <summary>
    /// A line of the timetable dialog: the TfL line id and the name shown.
    /// </summary>
    public class TimetableLine
    {
        public string NameId { get; set; }
        public string Name { get; set; }
    }
}
