// Stand-in for Android.Widget's adapter views: ListView, ExpandableListView, Spinner and their adapters.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>Stand-in for android.database.DataSetObserver's role: adapters tell their views.</summary>
    internal interface IAdapterObserver
    {
        void OnChanged();
    }

    /// <summary>Stand-in for android.widget.Adapter.</summary>
    public interface IAdapter
    {
        int Count { get; }
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    /// <summary>Stand-in for android.widget.ListAdapter.</summary>
    public interface IListAdapter : IAdapter
    {
    }

    /// <summary>Stand-in for android.widget.SpinnerAdapter.</summary>
    public interface ISpinnerAdapter : IAdapter
    {
    }

    /// <summary>Stand-in for android.widget.BaseAdapter.</summary>
    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        readonly List<IAdapterObserver> _observers = new List<IAdapterObserver>();

        public abstract int Count { get; }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual void NotifyDataSetChanged()
        {
            foreach (var o in _observers.ToList())
            {
                o.OnChanged();
            }
        }

        internal void Observe(IAdapterObserver o)
        {
            if (!_observers.Contains(o))
            {
                _observers.Add(o);
            }
        }
    }

    /// <summary>Stand-in for Xamarin's typed BaseAdapter.</summary>
    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position) => null;
    }

    /// <summary>Stand-in for android.widget.ArrayAdapter: one TextView row per item.</summary>
    public class ArrayAdapter<T> : BaseAdapter<T>
    {
        readonly Context _context;
        readonly int _resource;
        readonly List<T> _items;

        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects)
        {
            _context = context;
            _resource = textViewResourceId;
            _items = objects.ToList();
        }

        public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : this(context, textViewResourceId, (IList<T>)objects)
        {
        }

        public override T this[int position] => _items[position];

        public override int Count => _items.Count;

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(_context).Inflate(_resource, parent, false);
            // When the row is not itself a TextView, this stub looks for the text1 child.
            // Android's ArrayAdapter, built without a field id, throws IllegalStateException for a
            // row that is not a TextView.
            var text = view as TextView ?? view.FindViewById<TextView>(Android.Resource.Id.Text1);
            // A null item gives an empty text here. Android's ArrayAdapter calls toString on the
            // item and throws NullPointerException for null.
            text.Text = _items[position]?.ToString();
            return view;
        }
    }

    /// <summary>Stand-in for android.widget.AdapterView: rows built from the adapter.</summary>
    public abstract class AdapterView : ViewGroup, IAdapterObserver
    {
        internal readonly List<View> Rows = new List<View>();

        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        internal abstract IAdapter RawAdapter { get; }

        public void OnChanged() => Rebuild();

        /// <summary>Asks the adapter for every row again.</summary>
        internal virtual void Rebuild()
        {
            // Every row is built at once and convertView is always null. Android's ListView and
            // Spinner build only the rows on screen and hand recycled views back to the adapter.
            RemoveAllViews();
            Rows.Clear();
            var adapter = RawAdapter;
            if (adapter == null)
            {
                return;
            }
            for (var i = 0; i < adapter.Count; i++)
            {
                var row = adapter.GetView(i, null, this);
                Rows.Add(row);
                AddView(row);
            }
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        /// <summary>A tap on row n.</summary>
        internal virtual bool PerformItemClick(int position)
        {
            if (ItemClick == null || position < 0 || position >= Rows.Count)
            {
                return false;
            }
            ItemClick(this, new ItemClickEventArgs(this, Rows[position], position, RawAdapter.GetItemId(position)));
            return true;
        }

        /// <summary>Stand-in for AdapterView.OnItemSelectedListener.</summary>
        public interface IOnItemSelectedListener
        {
            void OnItemSelected(AdapterView parent, View view, int position, long id);
            void OnNothingSelected(AdapterView parent);
        }

        /// <summary>Stand-in for AdapterView.ItemClickEventArgs.</summary>
        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }

        /// <summary>Stand-in for AdapterView.ItemSelectedEventArgs.</summary>
        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }
    }

    /// <summary>Stand-in for android.widget.ListView.</summary>
    public class ListView : AdapterView
    {
        IListAdapter _adapter;

        public ListView(Context context) : base(context)
        {
        }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public IListAdapter Adapter
        {
            get { return _adapter; }
            set
            {
                _adapter = value;
                (value as BaseAdapter)?.Observe(this);
                Rebuild();
            }
        }

        internal override IAdapter RawAdapter => _adapter;

        public void SetAdapter(IListAdapter adapter) => Adapter = adapter;
    }

    /// <summary>Stand-in for android.widget.Spinner: selects item 0 when given items (posted).</summary>
    public class Spinner : AdapterView
    {
        ISpinnerAdapter _adapter;
        IOnItemSelectedListener _listener;
        int _selected = -1;

        public Spinner(Context context) : base(context)
        {
        }

        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Spinner(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public ISpinnerAdapter Adapter
        {
            get { return _adapter; }
            set
            {
                _adapter = value;
                (value as BaseAdapter)?.Observe(this);
                _selected = -1;
                Rebuild();
                if (value != null && value.Count > 0)
                {
                    _selected = 0;
                    App.StandIn.Post(() =>
                    {
                        if (_adapter == value && _selected >= 0)
                        {
                            FireSelected();
                        }
                    });
                }
            }
        }

        internal override IAdapter RawAdapter => _adapter;

        /// <summary>android:entries="@array/x" gives the spinner its items.</summary>
        internal override void ApplyAttributes(IAttributeSet attrs)
        {
            base.ApplyAttributes(attrs);
            var entries = attrs.GetAttributeValue(null, "entries");
            var items = entries == null ? null : Content.Res.Resources.Value("string-array", entries.Split('/').Last());
            if (items != null)
            {
                Adapter = new ArrayAdapter<string>(Context, Android.Resource.Layout.SimpleSpinnerDropDownItem, items.Split('\n'));
            }
        }

        public IOnItemSelectedListener OnItemSelectedListener
        {
            get { return _listener; }
            set { _listener = value; }
        }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected
        {
            add
            {
                var l = _listener as SelectedListener ?? new SelectedListener();
                l.Handler += value;
                _listener = l;
            }
            remove
            {
                if (_listener is SelectedListener l)
                {
                    l.Handler -= value;
                }
            }
        }

        public int SelectedItemPosition => _selected;

        public long SelectedItemId => _selected < 0 || _adapter == null ? long.MinValue : _adapter.GetItemId(_selected);

        public View SelectedView => _selected >= 0 && _selected < Rows.Count ? Rows[_selected] : null;

        public virtual void SetSelection(int position) => Select(position);

        public virtual void SetSelection(int position, bool animate) => Select(position);

        void Select(int position)
        {
            if (_adapter == null || position < 0 || position >= _adapter.Count || position == _selected)
            {
                return;
            }
            // The listener is called at once here. Android's Spinner records the new selection and
            // reports it after the next layout pass.
            _selected = position;
            FireSelected();
        }

        void FireSelected() => _listener?.OnItemSelected(this, SelectedView, _selected, SelectedItemId);

        sealed class SelectedListener : Java.Lang.Object, IOnItemSelectedListener
        {
            public EventHandler<ItemSelectedEventArgs> Handler;

            public void OnItemSelected(AdapterView parent, View view, int position, long id) => Handler?.Invoke(parent, new ItemSelectedEventArgs(parent, view, position, id));

            public void OnNothingSelected(AdapterView parent)
            {
            }
        }
    }

    /// <summary>Stand-in for android.widget.ExpandableListAdapter.</summary>
    public interface IExpandableListAdapter
    {
        int GroupCount { get; }
        int GetChildrenCount(int groupPosition);
        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        long GetChildId(int groupPosition, int childPosition);
        long GetGroupId(int groupPosition);
    }

    /// <summary>Stand-in for android.widget.BaseExpandableListAdapter.</summary>
    public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        readonly List<IAdapterObserver> _observers = new List<IAdapterObserver>();

        public abstract int GroupCount { get; }

        public abstract bool HasStableIds { get; }

        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);

        public abstract long GetChildId(int groupPosition, int childPosition);

        public abstract int GetChildrenCount(int groupPosition);

        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);

        public abstract Java.Lang.Object GetGroup(int groupPosition);

        public abstract long GetGroupId(int groupPosition);

        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);

        public abstract bool IsChildSelectable(int groupPosition, int childPosition);

        public virtual void NotifyDataSetChanged()
        {
            foreach (var o in _observers.ToList())
            {
                o.OnChanged();
            }
        }

        internal void Observe(IAdapterObserver o)
        {
            if (!_observers.Contains(o))
            {
                _observers.Add(o);
            }
        }
    }

    /// <summary>Stand-in for android.widget.ExpandableListView: group rows, and child rows of expanded groups.</summary>
    public class ExpandableListView : ListView
    {
        IExpandableListAdapter _expandable;
        readonly HashSet<int> _expanded = new HashSet<int>();
        internal readonly List<Tuple<int, int>> RowPositions = new List<Tuple<int, int>>();

        public ExpandableListView(Context context) : base(context)
        {
        }

        public ExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ExpandableListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public void SetAdapter(IExpandableListAdapter adapter)
        {
            _expandable = adapter;
            (adapter as BaseExpandableListAdapter)?.Observe(this);
            Rebuild();
        }

        public IExpandableListAdapter ExpandableListAdapter => _expandable;

        internal override void Rebuild()
        {
            if (_expandable == null)
            {
                base.Rebuild();
                return;
            }
            RemoveAllViews();
            Rows.Clear();
            RowPositions.Clear();
            _expanded.RemoveWhere(g => g >= _expandable.GroupCount);
            for (var g = 0; g < _expandable.GroupCount; g++)
            {
                var open = _expanded.Contains(g);
                Add(_expandable.GetGroupView(g, open, null, this), g, -1);
                if (!open)
                {
                    continue;
                }
                var count = _expandable.GetChildrenCount(g);
                for (var c = 0; c < count; c++)
                {
                    Add(_expandable.GetChildView(g, c, c == count - 1, null, this), g, c);
                }
            }
        }

        void Add(View row, int group, int child)
        {
            Rows.Add(row);
            RowPositions.Add(Tuple.Create(group, child));
            AddView(row);
        }

        public bool ExpandGroup(int groupPos)
        {
            var added = _expanded.Add(groupPos);
            Rebuild();
            return added;
        }

        public bool CollapseGroup(int groupPos)
        {
            var removed = _expanded.Remove(groupPos);
            Rebuild();
            return removed;
        }

        public bool IsGroupExpanded(int groupPosition) => _expanded.Contains(groupPosition);

        public event EventHandler<ChildClickEventArgs> ChildClick;

        public event EventHandler<GroupClickEventArgs> GroupClick;

        internal override bool PerformItemClick(int position)
        {
            if (_expandable == null)
            {
                return base.PerformItemClick(position);
            }
            if (position < 0 || position >= Rows.Count)
            {
                return false;
            }
            var p = RowPositions[position];
            var row = Rows[position];
            if (p.Item2 < 0)
            {
                var e = new GroupClickEventArgs(this, row, p.Item1, _expandable.GetGroupId(p.Item1));
                GroupClick?.Invoke(this, e);
                if (!e.Handled)
                {
                    if (IsGroupExpanded(p.Item1))
                    {
                        CollapseGroup(p.Item1);
                    }
                    else
                    {
                        ExpandGroup(p.Item1);
                    }
                }
                return true;
            }
            // ChildClick's Handled is ignored and true is always returned. Android returns the
            // child click listener's result, or false when no listener is set.
            var ce = new ChildClickEventArgs(this, row, p.Item1, p.Item2, _expandable.GetChildId(p.Item1, p.Item2));
            ChildClick?.Invoke(this, ce);
            return true;
        }

        /// <summary>Stand-in for ExpandableListView.ChildClickEventArgs.</summary>
        public class ChildClickEventArgs : EventArgs
        {
            public ChildClickEventArgs(ExpandableListView parent, View clickedView, int groupPosition, int childPosition, long id)
            {
                Parent = parent;
                ClickedView = clickedView;
                GroupPosition = groupPosition;
                ChildPosition = childPosition;
                Id = id;
            }

            public ExpandableListView Parent { get; }

            public View ClickedView { get; }

            public int GroupPosition { get; }

            public int ChildPosition { get; }

            public long Id { get; }

            public bool Handled { get; set; }
        }

        /// <summary>Stand-in for ExpandableListView.GroupClickEventArgs.</summary>
        public class GroupClickEventArgs : EventArgs
        {
            public GroupClickEventArgs(ExpandableListView parent, View clickedView, int groupPosition, long id)
            {
                Parent = parent;
                ClickedView = clickedView;
                GroupPosition = groupPosition;
                Id = id;
            }

            public ExpandableListView Parent { get; }

            public View ClickedView { get; }

            public int GroupPosition { get; }

            public long Id { get; }

            public bool Handled { get; set; }
        }
    }
}
