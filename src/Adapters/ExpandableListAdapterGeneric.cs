using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using BusArrivals.ViewModel;

namespace BusArrivals.Adapters
{
    /// <summary>
    /// Expandable list adapter over a shared list of groups, read directly so a caller's change
    /// shows after NotifyDataSetChanged. Subclasses build the group and child rows.
    /// </summary>
    public abstract class ExpandableListAdapterGeneric<TKey, TValue> : BaseExpandableListAdapter
    {
        protected readonly LayoutInflater _LayoutInflater;
        protected readonly IList<Groupped<TKey, TValue>> _Groups;

        protected ExpandableListAdapterGeneric(LayoutInflater layoutInflater, IList<Groupped<TKey, TValue>> groups)
        {
            _LayoutInflater = layoutInflater;
            _Groups = groups;
        }

        public override int GroupCount => _Groups.Count;

        public override bool HasStableIds => false;

        public override int GetChildrenCount(int groupPosition) => _Groups[groupPosition].Elements.Count;

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition) => null;

        public override long GetChildId(int groupPosition, int childPosition) => childPosition;

        public override Java.Lang.Object GetGroup(int groupPosition) => null;

        public override long GetGroupId(int groupPosition) => groupPosition;

        public override bool IsChildSelectable(int groupPosition, int childPosition) => true;

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            return GetTheChildView(groupPosition, childPosition, isLastChild, convertView, parent);
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            return GetTheGroupView(groupPosition, isExpanded, convertView, parent);
        }

        protected abstract View GetTheChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);

        protected abstract View GetTheGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
    }
}
