using System.Text.RegularExpressions;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;

namespace BusArrivals.Infrastructure
{
    public static class Utilities
    {
        /// <summary>
        /// Gives TfL's line id for a shown line name: lower case, with every run of other
        /// characters turned into one dash, so "N5" gives "n5" and "Hammersmith &amp; City" gives
        /// "hammersmith-city".
        /// </summary>
        public static string LineNameToLineId(string lineName)
        {
            return Regex.Replace(lineName.ToLowerInvariant(), "[^a-z0-9]+", "-").Trim('-');
        }

        public static ISpanned FromHtml(string html)
        {
            return Html.FromHtml(html ?? string.Empty);
        }

        /// <summary>
        /// Draws the text in white, centred, on a copy of the drawable, e.g. a stop letter on a
        /// bus stop marker.
        /// </summary>
        public static BitmapDrawable WriteOnDrawable(Context context, int drawableId, string text)
        {
            var bitmap = BitmapFactory.DecodeResource(context.Resources, drawableId).Copy(Bitmap.Config.Argb8888, true);

            var paint = new Paint();
            paint.Color = Color.White;
            paint.TextSize = 12 * context.Resources.DisplayMetrics.Density;
            paint.TextAlign = Paint.Align.Center;

            var canvas = new Canvas(bitmap);
            canvas.DrawText(text ?? string.Empty, bitmap.Width / 2f, bitmap.Height / 2f, paint);

            return new BitmapDrawable(context.Resources, bitmap);
        }
    }
}
