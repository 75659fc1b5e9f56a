/*
 * Renders each planned journey as a row with its total duration and a horizontal strip of per-leg
 * indicators. OnCreateViewHolder inflates the row and records the context and screen density that
 * OnBindViewHolder and the Create* helpers later use to build views in code. For each leg,
 * OnBindViewHolder compares the mode id with the Modes constants and picks a builder: line badges
 * for tube, overground, DLR and river-bus legs, an icon with line names for buses, a walking icon,
 * or the mode name as plain text, with a bullet between consecutive legs.
 */
using Android.Content;
using Android.Support.V7.Content.Res;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using BusArrivals.Core.Model;
using BusArrivals.Core.Tfl.Api.JourneyPlanner;
using System;
using System.Collections.Generic;
using System.Linq;
using Console = System.Console;

namespace BusArrivals.Adapters
{
    public class JourneysAdapter : RecyclerViewAdapterBase<Journey>
    {
        /// <summary>
        /// Caches the row's subviews so binding does not search the view tree each time, and
        /// forwards row clicks to the listener given at creation.
        /// </summary>
        class JourneyViewHolder : RecyclerView.ViewHolder
        {
            public LinearLayout LinearLayoutModes { get; private set; }
            public TextView TotalTime { get; private set; }
            public TextView TextViewSpan { get; private set; }
            public JourneyViewHolder (Android.Views.View itemView, Action<int> itemListener) : base (itemView)
            {
                TotalTime = itemView.FindViewById<TextView>(Resource.Id.TotalDuration);
                LinearLayoutModes = itemView.FindViewById<LinearLayout>(Resource.Id.LinearLayoutModes);
                TextViewSpan = itemView.FindViewById<TextView>(Resource.Id.TextViewSpan);

                // LayoutPosition is read when the click happens, so the listener receives the
                // row's current position even after items shift.
                itemView.Click += (sender, e) => itemListener(base.LayoutPosition);
            }
        }

        /// <summary>
        /// Mode ids matched against leg.Mode.Id with ordinal, case-sensitive string equality; any
        /// id not listed, or listed but without its own branch such as coach or tram, falls through
        /// to the plain-text case.
        /// </summary>
        class Modes
        {
            public const string Bus = "bus";
            public const string Tube = "tube";
            public const string Coach = "coach";
            public const string Dlr = "dlr";
            public const string NatRail = "national-rail";
            public const string Overground = "overground";
            public const string Tflrail = "tflrail";
            public const string Tram = "tram";
            public const string Walking = "walking";
            public const string RiverBus = "river-bus";
        }

        Context context;
        /// <summary>
        /// Screen density factor used to turn dp into pixels; for example, at density 2.0 the 4 dp
        /// margins become 8 px.
        /// </summary>
        float _scale;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Both fields are overwritten on every holder creation; binding and the helpers read
            // them, relying on RecyclerView to create a holder before binding one.
            context = parent.Context;
            _scale = context.Resources.DisplayMetrics.Density;

            //Setup your layout here
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.JourneyItem, parent, false);
            return new JourneyViewHolder(itemView, OnItemClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            JourneyViewHolder myHolder = holder as JourneyViewHolder;

            var item = Items[position];

            var totalTime = "Total Time: " + item.Duration;
            myHolder.TotalTime.Text = totalTime;

            // Recycled holders still contain the previous journey's leg views, so the strip is
            // cleared first; without this, indicators would pile up across rebinds.
            myHolder.LinearLayoutModes.RemoveAllViews();

            for (int i = 0; i < item.Legs.Count; i++)
            {
                var containerView = LayoutInflater.From(context).Inflate(Resource.Layout.JourneyLeg, null, false);

                var leg = item.Legs[i];

                if (leg.Mode.Id == Modes.Tube || leg.Mode.Id == Modes.Overground || leg.Mode.Id == Modes.Dlr || leg.Mode.Id == Modes.RiverBus)
                {
                    View tubeView = null;
                    // lineIds is null when the leg has no route options, and then neither branch
                    // runs, so no badge is added for the leg; an empty list behaves the same.
                    var lineIds = leg.RouteOptions?.Select(x => x.LineIdentifier.Id).ToList();

                    if (lineIds?.Count == 1)
                    {
                        tubeView = CreateSingleTubeView(lineIds[0], leg.IsDisrupted);
                    }
                    else if (lineIds?.Count > 1)
                    {
                        tubeView = CreateMultiTubeView(lineIds, leg.IsDisrupted);
                    }

                    if (tubeView != null)
                        myHolder.LinearLayoutModes.AddView(tubeView);
                }
                else if (leg.Mode.Id == Modes.Bus)
                {
                    // Any exception while building the bus view is written to the console together
                    // with the leg and then rethrown unchanged.
                    try
                    {
                        var lineNames = leg.RouteOptions?.Select(x => x.LineIdentifier.Name).ToList();

                        var textViewBus = CreateBusTextView(lineNames);
                        myHolder.LinearLayoutModes.AddView(textViewBus);

                    }
                    catch
                    {
                        Console.WriteLine(leg);
                        throw;
                    }
                }
                else if (leg.Mode.Id == Modes.Walking)
                {
                    var imageView = CreateImage();
                    imageView.Background = AppCompatResources.GetDrawable(context, Resource.Drawable.person_walking);
                    myHolder.LinearLayoutModes.AddView(imageView);
                }
                else
                {
                    var textView = new TextView(context);
                    var lp = new LinearLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.WrapContent, Android.Views.ViewGroup.LayoutParams.WrapContent);

                    // Other modes, such as coach, national rail or tram, show the mode's display
                    // name with 4 dp margins on each side.
                    lp.LeftMargin = (int)(4 * _scale);
                    lp.RightMargin = (int)(4 * _scale);

                    textView.LayoutParameters = lp;

                    textView.Text = leg.Mode.Name;
                    myHolder.LinearLayoutModes.AddView(textView);
                }

                // Bullets go only between legs, so three legs give two separators; a separator is
                // added even when the preceding rail leg produced no badge.
                if (i < item.Legs.Count -1)
                {
                    var lp = new LinearLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.MatchParent);

                    lp.LeftMargin = (int)(4 * _scale);
                    lp.RightMargin = (int)(4 * _scale);

                    var separatorView = new TextView(context);
                    separatorView.LayoutParameters = lp;

                    separatorView.Text = "•";

                    myHolder.LinearLayoutModes.AddView(separatorView);
                }
            }
        }

        /// <summary>
        /// Shows one badge per line in the TubeMultiLine layout, which holds five fixed slots; line
        /// ids past the fifth get no badge.
        /// </summary>
        private View CreateMultiTubeView(List<string> lineIds, bool isDisrupted)
        {
            int[] ids = new[] { Resource.Id.TubeLineImageView1, Resource.Id.TubeLineImageView2, Resource.Id.TubeLineImageView3, Resource.Id.TubeLineImageView4, Resource.Id.TubeLineImageView5 };

            var view = LayoutInflater.From(context).Inflate(Resource.Layout.TubeMultiLine, null, false);

            for (int i = 0; i < lineIds.Count && i < ids.Length; i++)
            {
                int resId = TubeResourceMappings.GetImageResourceId(lineIds[i]);

                ImageView tubeImage = view.FindViewById<ImageView>(ids[i]);
                tubeImage.Visibility = ViewStates.Visible;

                // A result of 0 leaves the slot visible but without a background image.
                if (resId != default) tubeImage.Background = AppCompatResources.GetDrawable(context, resId);
            }

            // The disruption marker applies to the whole leg, not to individual lines.
            var imageLine = view.FindViewById<ImageView>(Resource.Id.MultiLineIsDisrupted);
            imageLine.Visibility = isDisrupted ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
            return view;
        }

        /// <summary>
        /// Builds the badge for a leg served by exactly one line, showing the line image, plus the
        /// disruption marker only when the leg is disrupted.
        /// </summary>
        private Android.Views.View CreateSingleTubeView(string lineId, bool isDisrupted)
        {
            var view = LayoutInflater.From(context).Inflate(Resource.Layout.TubeLine, null, false);
            int resId = TubeResourceMappings.GetImageResourceId(lineId);

            ImageView tubeImage = view.FindViewById<ImageView>(Resource.Id.TubeLineImageView1);
            tubeImage.Visibility = ViewStates.Visible;

            // When no image resource maps to the line id, the image is left unset.
            if (resId != default) tubeImage.SetImageResource(resId);

            var imageLine = view.FindViewById<ImageView>(Resource.Id.LineIsDisrupted);
            imageLine.Visibility = isDisrupted ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;

            return view;
        }

        /// <summary>
        /// Shows the bus icon at the start of the text, followed by the route names separated by
        /// spaces; for example, routes 38 and 73 give "38 73".
        /// </summary>
        private TextView CreateBusTextView(List<string> lineNames)
        {
            var textView = new TextView(context);
            var lp = new LinearLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.WrapContent, Android.Views.ViewGroup.LayoutParams.WrapContent);
            textView.LayoutParameters = lp;
            textView.Visibility = Android.Views.ViewStates.Visible;
            textView.SetCompoundDrawablesRelativeWithIntrinsicBounds(AppCompatResources.GetDrawable(context, Resource.Drawable.ic_bus_24), null, null, null);
            textView.Text = string.Join(" ", lineNames);
            return textView;
        }

        private ImageView CreateImage()
        {
            var imageView = new ImageView(context);
            var lp = new LinearLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.MatchParent);
            imageView.LayoutParameters = lp;
            // Converts 24 dp to pixels and adds 0.5 so the truncating cast rounds to nearest; at
            // density 1.33 that is 31.92 + 0.5, giving 32 px.
            imageView.LayoutParameters.Height = (int)((24 * _scale) + 0.5);
            imageView.LayoutParameters.Width = (int)((24 * _scale) + 0.5);
            imageView.Visibility = Android.Views.ViewStates.Visible;
            return imageView;
        }

        private class LegViewModel
        {
        }
    }
}
