/*
 * Lists journey settings as checkable rows, one JourneySettingsItem each from the base class's
 * Items. Binding shows the item's name, image and checked flag, and a row tap toggles both the
 * checkbox and the item. The items therefore carry the user's current choices.
 */
using System;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using BusArrivals.Core.Tfl;
using BusArrivals.Core.Tfl.Api.JourneyPlanner;

namespace BusArrivals.Adapters
{
    public class JourneySettingsAdapter : RecyclerViewAdapterBase<JourneySettingsItem>
    {
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From (parent.Context).
                        Inflate (Resource.Layout.JourneySettingsItem, parent, false);

            return new JourneySettingsViewHolder(itemView, OnItemClick);
        }
 
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as JourneySettingsViewHolder;
            var journey = Items[position];
            vh.TextView.Text = journey.Name;
            // The checkbox is set from the item on every bind, so a recycled row shows this item's
            // state and not the previous one's.
            vh.CheckBox.Checked = journey.Checked;

            // Tapping the row flips the checkbox and writes the new value back to the item, so the
            // item always holds the state shown on screen. A rebound holder drops the handler of
            // the item it showed before.
            vh.LinearLayout.Click -= vh.Toggle;
            // The handler captures this bind's journey, so a tap updates the item shown now; e.g.
            // an unchecked item becomes checked on screen and in the list at once.
            vh.Toggle = (o, e) =>
            {
                vh.CheckBox.Checked = !vh.CheckBox.Checked;
                journey.Checked = vh.CheckBox.Checked;
            };
            vh.LinearLayout.Click += vh.Toggle;

            vh.Image.SetImageResource(journey.ImageResourceId);
        }

        private class JourneySettingsViewHolder : RecyclerView.ViewHolder
        {
            public LinearLayout LinearLayout { get; private set; }
            public AppCompatImageView Image { get; private set; }
            public TextView TextView { get; private set; }

            public CheckBox CheckBox { get; private set; }

            public EventHandler Toggle { get; set; }

            public JourneySettingsViewHolder(View itemView, Action<int> itemListener) : base(itemView)
            {
                LinearLayout = itemView.FindViewById<LinearLayout>(Resource.Id.journey_settings_item);
                Image = itemView.FindViewById<AppCompatImageView>(Resource.Id.journey_settings_ting);
                TextView = itemView.FindViewById<TextView>(Resource.Id.journey_settings_text);
                CheckBox = itemView.FindViewById<CheckBox>(Resource.Id.journey_settings_checkbox);
            }
        }
    }

    /// <summary>
    /// Plain data for one settings row. Checked is written by the row's tap handler, and
    /// ImageResourceId must be a drawable resource id because it is passed to SetImageResource.
    /// </summary>
    public class JourneySettingsItem
    {
        public string Name { get; set; }
        public string TflId { get; set; }
        public bool Checked { get; set; }
        public int ImageResourceId { get; set; }
        public int SettingId { get; set; }
    }
}
