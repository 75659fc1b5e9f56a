using Android.Content;
using Android.Widget;

namespace BusArrivals.Infrastructure
{
    public static class HtmlToTextView
    {
        /// <summary>
        /// Shows the HTML in the text view as formatted text.
        /// </summary>
        public static void Convert(string html, TextView textView, Context context)
        {
            textView.TextFormatted = Utilities.FromHtml(html);
        }
    }
}
