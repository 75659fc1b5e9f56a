/*
 * Shows the legs of one planned journey in a RecyclerView, one row per Leg from the base class's
 * Items. OnCreateViewHolder inflates the row and keeps the parent's Context. OnBindViewHolder
 * fills times, names and duration, hands the instruction summary to HtmlToTextView, and picks the
 * mode icon and timeline style through two helpers keyed on the mode name. For legs that are not
 * walking, tapping the duration text expands or collapses a list of the leg's stops through a
 * handler kept on the holder.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V7.Content.Res;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using BusArrivals.Core.Tfl.Api.JourneyPlanner;
using BusArrivals.Infrastructure;
using System.Linq;
using Android.Text.Style;
using Android.Text;
using Android.Graphics.Fonts;

namespace BusArrivals.Adapters
{
    public class JourneyLegsAdapter : RecyclerViewAdapterBase<Core.Tfl.Api.JourneyPlanner.Leg>
    {
        /// <summary>
        /// Set in OnCreateViewHolder and used while binding for HtmlToTextView and drawable
        /// lookups.
        /// </summary>
        private Context context;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            context = parent.Context;

            View itemView = LayoutInflater.From(parent.Context).
                        Inflate(Resource.Layout.JourneyLegItem, parent, false);

            return new JourneyLegViewHolder(itemView, OnItemClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as JourneyLegViewHolder;
            var leg = Items[position];

            // 24-hour format, e.g. a quarter past two in the afternoon shows as "14:15".
            vh.StartTime.Text = leg.DepartureTime.ToString("HH:mm");
            vh.LegStartName.Text = leg.DeparturePoint.CommonName;
            // The summary is passed with the target view and the stored Context; rendering is left
            // to HtmlToTextView.
            HtmlToTextView.Convert(leg.Instruction.Summary, vh.Description, context);

            // Walking legs show a distance and other legs a stop count: Distance 450 gives "450
            // metres", and a bus leg with six stop points gives "6 stops".
            vh.Duration.Text = (leg.Mode.Name == "walking") ? $"{leg.Distance} metres" : $"{leg.Path.StopPoints.Count()} stops";
            // Duration is shown in minutes, e.g. 12 gives "(12 minutes)".
            vh.DurationTime.Text = $"({leg.Duration} minutes)";

            SetTranportMode(vh.TransportMode, leg.Mode.Name);
            SetTimelineMode(vh.Timeline, leg.Mode.Name);


            // Walking legs never get the chevron, stop text or toggle; these are set only on the
            // non-walking branch, and a rebound holder drops those of the leg it showed before.
            vh.Duration.Click -= vh.Toggle;
            vh.Toggle = null;
            vh.Stops.Visibility = ViewStates.Gone;
            vh.Duration.SetCompoundDrawablesRelativeWithIntrinsicBounds(null, null, null, null);
            if (leg.Mode.Name != "walking")
            {
                vh.Duration.SetCompoundDrawablesRelativeWithIntrinsicBounds(AppCompatResources.GetDrawable(context, Resource.Drawable.ic_chevron_down_black_24dp), null, null, null);
                // Each stop name gets a bullet and sits on its own line, e.g. stops A and B give
                // "• A" and "• B" separated by the platform newline.
                var stopPoints = leg.Path.StopPoints.Select(x => "• " + x.Name);
                vh.Stops.Text = string.Join(System.Environment.NewLine, stopPoints);

                // The resets above leave the stops hidden with the down chevron, so the first tap
                // shows them and swaps to the up chevron; each later tap reverses the state.
                vh.Toggle = (o, e) =>
                {
                    if (vh.Stops.Visibility == ViewStates.Visible)
                    {
                        vh.Stops.Visibility = ViewStates.Gone;
                        vh.Duration.SetCompoundDrawablesRelativeWithIntrinsicBounds(AppCompatResources.GetDrawable(context, Resource.Drawable.ic_chevron_down_black_24dp), null, null, null);
                    }
                    else
                    {
                        vh.Stops.Visibility = ViewStates.Visible;
                        vh.Duration.SetCompoundDrawablesRelativeWithIntrinsicBounds(AppCompatResources.GetDrawable(context, Resource.Drawable.ic_chevron_up_black_24dp), null, null, null);
                    }
                };
                vh.Duration.Click += vh.Toggle;
            }
        }

        /// <summary>
        /// Mode names are matched exactly: walking, bus and tube each set their icon image, and any
        /// other name only clears the view's background.
        /// </summary>
        void SetTranportMode(ImageView imageView, string mode)
        {
            switch (mode)
            {
                case "walking":
                    imageView.SetImageResource(Resource.Drawable.ic_action_directions_walk);
                    break;
                case "bus":
                    imageView.SetImageResource(Resource.Drawable.ic_badge_bus_24dp);
                    break;
                case "tube":
                    imageView.SetImageResource(Resource.Drawable.ic_badge_tube_24dp);
                    break;
                default:
                    imageView.Background = null;
                    break;
            }
        }

        /// <summary>
        /// Walking legs get a dotted line, and every other mode, known or not, gets a solid one.
        /// </summary>
        void SetTimelineMode(View view, string mode)
        {
            switch (mode)
            {
                case "walking":
                    view.SetBackgroundResource(Resource.Drawable.dotted_vertical_line);
                    break;
                case "bus":
                    view.SetBackgroundResource(Resource.Drawable.vertical_line);
                    break;
                case "tube":
                    view.SetBackgroundResource(Resource.Drawable.vertical_line);
                    break;
                default:
                    view.SetBackgroundResource(Resource.Drawable.vertical_line);
                    break;
            }
        }

        void SetSpannable(TextView textView, string text)
        {
            text = "this is intial text erte rtert ert erter t eert ";

            var spannable = new SpannableStringBuilder();
            string coloredText = "this is colored";

            spannable.Append(text);
            int start = spannable.Length();
            spannable.Append(coloredText);
            int end = spannable.Length();
            spannable.SetSpan(new ForegroundColorSpan(new Color(255, 00, 00, 149)), start, end, SpanTypes.ExclusiveExclusive);

            spannable.SetSpan(new StyleSpan(TypefaceStyle.Italic), start, end, SpanTypes.ExclusiveExclusive);


            textView.TextFormatted = spannable;
        }

        private class JourneyLegViewHolder : RecyclerView.ViewHolder
        {
            public TextView StartTime { get; private set; }
            public TextView LegStartName { get; private set; }
            public TextView Description { get; private set; }
            public TextView Duration { get; private set; }
            public TextView DurationTime { get; private set; }
            public TextView Stops{ get; private set; }
            public ImageView TransportMode { get; private set; }
            public FrameLayout Timeline { get; private set; }
            /// <summary>
            /// Holds the exact delegate subscribed to Duration.Click. A new lambda would not
            /// compare equal, so unsubscribing needs this stored reference.
            /// </summary>
            public EventHandler Toggle { get; set; }

            public JourneyLegViewHolder(View itemView, Action<int> itemListener) : base(itemView)
            {
                StartTime = itemView.FindViewById<TextView>(Resource.Id.leg_time_departure);
                LegStartName = itemView.FindViewById<TextView>(Resource.Id.leg_start_name);
                Description = itemView.FindViewById<TextView>(Resource.Id.leg_description);
                Duration = itemView.FindViewById<TextView>(Resource.Id.leg_duration);
                DurationTime = itemView.FindViewById<TextView>(Resource.Id.leg_duration_time);
                TransportMode = itemView.FindViewById<ImageView>(Resource.Id.transport_mode);
                Stops = itemView.FindViewById<TextView>(Resource.Id.leg_stops);
                Timeline = itemView.FindViewById<FrameLayout>(Resource.Id.timeline_layout);

                // Row clicks pass LayoutPosition, read at click time; this holder takes no image
                // listener.
                itemView.Click += (sender, e) => itemListener(LayoutPosition);
            }
        }
    }
}
