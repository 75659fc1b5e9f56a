using System;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;

namespace BusArrivals.Adapters
{
    /// <summary>
    /// Touch callback for a list: dragging moves the row in the adapter and reports the whole move
    /// once the row is dropped; a swipe to the right asks for removal and a swipe to the left for
    /// renaming. What happens then is up to the handlers.
    /// </summary>
    public class SwipeCallback<T> : ItemTouchHelper.SimpleCallback
    {
        private readonly RecyclerViewAdapterBase<T> _adapter;
        private int _dragFrom = -1;
        private int _dragTo = -1;

        public event EventHandler<MovedItemEventArgs> ItemMoved;

        public event EventHandler<int> ItemRemoving;

        public event EventHandler<int> ItemRenaming;

        public SwipeCallback(RecyclerViewAdapterBase<T> adapter)
            : base(ItemTouchHelper.Up | ItemTouchHelper.Down, ItemTouchHelper.Left | ItemTouchHelper.Right)
        {
            _adapter = adapter;
        }

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
        {
            int from = viewHolder.LayoutPosition;
            int to = target.LayoutPosition;
            if (_dragFrom < 0)
            {
                _dragFrom = from;
            }
            _dragTo = to;

            var item = _adapter.Items[from];
            _adapter.Items.RemoveAt(from);
            _adapter.Items.Insert(to, item);
            _adapter.NotifyItemMoved(from, to);
            return true;
        }

        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {
            if (direction == ItemTouchHelper.Right)
            {
                ItemRemoving?.Invoke(this, viewHolder.LayoutPosition);
            }
            else
            {
                ItemRenaming?.Invoke(this, viewHolder.LayoutPosition);
            }
        }

        /// <summary>
        /// Called when the row is let go, after a drag or a swipe.
        /// </summary>
        public override void ClearView(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            base.ClearView(recyclerView, viewHolder);

            int from = _dragFrom;
            int to = _dragTo;
            _dragFrom = -1;
            _dragTo = -1;
            if (from >= 0 && from != to)
            {
                ItemMoved?.Invoke(this, new MovedItemEventArgs(from, to));
            }
        }
    }

    public class MovedItemEventArgs : EventArgs
    {
        public MovedItemEventArgs(int oldPosition, int newPosition)
        {
            OldPosition = oldPosition;
            NewPosition = newPosition;
        }

        public int OldPosition { get; private set; }

        public int NewPosition { get; private set; }
    }
}
