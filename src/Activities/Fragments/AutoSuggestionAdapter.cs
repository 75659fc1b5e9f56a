/*
 * Backs a ListView with a plain list of strings, drawing each one in the platform's single-line
 * list item layout. SetItems replaces the whole list but does not notify the view, so callers
 * follow it with NotifyDataSetChanged.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;

namespace BusArrivals.Activities.Fragments
{
    public class AutoSuggestionAdapter : BaseAdapter<string>
    {
        /// <summary>
        /// Created once in the constructor and only cleared and refilled after that, so the list
        /// instance is never swapped.
        /// </summary>
        List<string> _items;
        Activity context;
        public AutoSuggestionAdapter(Activity context)
        {
            this.context = context;
            _items = new List<string>();
        }

        public void SetItems(IEnumerable<string> items)
        {
            this._items.Clear();
            this._items.AddRange(items);
        }

        public override long GetItemId(int position)
        {
            // The row's position doubles as its id, so an id refers to a different string after
            // SetItems.
            return position;
        }

        public override string this[int position]
        {
            get { return _items[position]; }
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null) // no view to re-use, create new
                view = context.LayoutInflater.Inflate(Android.Resource.Layout.SimpleListItem1, null);
            view.FindViewById<TextView>(Android.Resource.Id.Text1).Text = _items[position];
            return view;
        }
    }
}
