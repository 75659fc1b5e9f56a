// Stand-in for Android.Support.V7.Widget.RecyclerView, its layout managers and ItemTouchHelper.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Support.V7.Widget
{
    /// <summary>Stand-in for RecyclerView: binds every row whenever its adapter changes.</summary>
    public class RecyclerView : ViewGroup
    {
        Adapter _adapter;
        internal readonly List<ViewHolder> Holders = new List<ViewHolder>();
        internal readonly List<ItemDecoration> Decorations = new List<ItemDecoration>();

        public RecyclerView(Context context) : base(context)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public LayoutManager GetLayoutManager() => Layout;

        internal LayoutManager Layout { get; private set; }

        public void SetLayoutManager(LayoutManager layout) => Layout = layout;

        public Adapter GetAdapter() => _adapter;

        public void SetAdapter(Adapter adapter)
        {
            _adapter?.Detach(this);
            _adapter = adapter;
            adapter?.Attach(this);
            Rebuild();
        }

        public bool NestedScrollingEnabled { get; set; } = true;

        public void AddItemDecoration(ItemDecoration decor) => Decorations.Add(decor);

        internal Helper.ItemTouchHelper TouchHelper { get; set; }

        /// <summary>Asks the adapter for every row: a holder per row, bound with its position.</summary>
        internal void Rebuild()
        {
            // Every change here recreates and binds a holder for every row, while the library
            // recycles holders and binds only the rows in view.
            RemoveAllViews();
            Holders.Clear();
            if (_adapter == null)
            {
                return;
            }
            var count = _adapter.ItemCount;
            for (var i = 0; i < count; i++)
            {
                var holder = _adapter.OnCreateViewHolder(this, _adapter.GetItemViewType(i));
                holder.LayoutPosition = i;
                holder.ItemViewType = _adapter.GetItemViewType(i);
                Holders.Add(holder);
                AddView(holder.ItemView);
                _adapter.OnBindViewHolder(holder, i);
            }
        }

        /// <summary>Stand-in for RecyclerView.ViewHolder.</summary>
        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView;
            }

            public View ItemView { get; }

            public int LayoutPosition { get; internal set; } = -1;

            /// <summary>
            /// Always the layout position here, while the library can report a different adapter
            /// position, or -1, while updates are pending.
            /// </summary>
            public int AdapterPosition => LayoutPosition;

            public int ItemViewType { get; internal set; }
        }

        /// <summary>Stand-in for RecyclerView.Adapter.</summary>
        public abstract class Adapter : Java.Lang.Object
        {
            readonly List<RecyclerView> _views = new List<RecyclerView>();

            public abstract int ItemCount { get; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual int GetItemViewType(int position) => 0;

            public virtual long GetItemId(int position) => -1;

            internal void Attach(RecyclerView v) => _views.Add(v);

            internal void Detach(RecyclerView v) => _views.Remove(v);

            void Changed()
            {
                foreach (var v in _views.ToList())
                {
                    v.Rebuild();
                }
            }

            public void NotifyDataSetChanged() => Changed();

            public void NotifyItemChanged(int position) => Changed();

            public void NotifyItemInserted(int position) => Changed();

            public void NotifyItemRemoved(int position) => Changed();

            public void NotifyItemMoved(int fromPosition, int toPosition) => Changed();

            public void NotifyItemRangeChanged(int positionStart, int itemCount) => Changed();
        }

        /// <summary>Stand-in for RecyclerView.LayoutManager.</summary>
        public abstract class LayoutManager : Java.Lang.Object
        {
        }

        /// <summary>Stand-in for RecyclerView.ItemDecoration.</summary>
        public abstract class ItemDecoration : Java.Lang.Object
        {
        }

        /// <summary>Stand-in for RecyclerView.LayoutParams.</summary>
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    /// <summary>Stand-in for LinearLayoutManager.</summary>
    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Vertical = 1;
        public const int Horizontal = 0;

        public LinearLayoutManager(Context context)
        {
        }

        /// <summary>
        /// reverseLayout is ignored here, whereas the library lays rows out from the end when it is
        /// true.
        /// </summary>
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
            Orientation = orientation;
        }

        public int Orientation { get; set; } = Vertical;
    }

    /// <summary>Stand-in for GridLayoutManager.</summary>
    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : base(context)
        {
            SpanCount = spanCount;
        }

        public int SpanCount { get; set; }

        public void SetSpanSizeLookup(SpanSizeLookup spanSizeLookup) => Lookup = spanSizeLookup;

        internal SpanSizeLookup Lookup { get; private set; }

        /// <summary>Stand-in for GridLayoutManager.SpanSizeLookup.</summary>
        public abstract class SpanSizeLookup : Java.Lang.Object
        {
            public abstract int GetSpanSize(int position);
        }
    }

    /// <summary>Stand-in for DividerItemDecoration.</summary>
    public class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        public const int Vertical = 1;
        public const int Horizontal = 0;

        /// <summary>
        /// Draws no dividers and ignores the orientation here, unlike the library.
        /// </summary>
        public DividerItemDecoration(Context context, int orientation)
        {
        }
    }
}

namespace Android.Support.V7.Widget.Helper
{
    /// <summary>Stand-in for ItemTouchHelper: the host's swipe and move commands call its callback.</summary>
    public class ItemTouchHelper : RecyclerView.ItemDecoration
    {
        public const int Up = 1;
        public const int Down = 2;
        public const int Left = 4;
        public const int Right = 8;
        public const int Start = 16;
        public const int End = 32;

        internal readonly Callback TouchCallback;

        public ItemTouchHelper(Callback callback)
        {
            TouchCallback = callback;
        }

        public void AttachToRecyclerView(RecyclerView recyclerView)
        {
            if (recyclerView != null)
            {
                recyclerView.TouchHelper = this;
            }
        }

        /// <summary>Stand-in for ItemTouchHelper.Callback.</summary>
        public abstract class Callback : Java.Lang.Object
        {
            public abstract int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder);

            public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);

            public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);

            public virtual void ClearView(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
            {
            }

            public virtual bool IsLongPressDragEnabled => true;

            public virtual bool IsItemViewSwipeEnabled => true;

            /// <summary>
            /// Swipe flags go only in the low byte here, while the library also puts them in bits 8
            /// to 15 and puts swipe and drag flags together in the low byte, so drag Up|Down (3)
            /// with swipe Left (4) gives 196612 here but 197639 in the library.
            /// </summary>
            public static int MakeMovementFlags(int dragFlags, int swipeFlags) => dragFlags << 16 | swipeFlags;
        }

        /// <summary>Stand-in for ItemTouchHelper.SimpleCallback.</summary>
        public abstract class SimpleCallback : Callback
        {
            readonly int _drag;
            readonly int _swipe;

            protected SimpleCallback(int dragDirs, int swipeDirs)
            {
                _drag = dragDirs;
                _swipe = swipeDirs;
            }

            public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder) => MakeMovementFlags(_drag, _swipe);
        }
    }
}
