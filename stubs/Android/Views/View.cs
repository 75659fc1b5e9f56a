// Stand-in for android.view.View and ViewGroup: objects that keep their state and raise their events.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Views
{
    /// <summary>Stand-in of the view visibilities.</summary>
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    /// <summary>Stand-in of android.view.ViewParent.</summary>
    public interface IViewParent
    {
    }

    /// <summary>Stand-in for android.view.View.</summary>
    public class View : Java.Lang.Object
    {
        IOnClickListener _clickListener;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context)
        {
        }

        public Context Context { get; }

        public virtual int Id { get; set; }

        public virtual ViewStates Visibility { get; set; }

        public virtual bool Enabled { get; set; } = true;

        public virtual bool Selected { get; set; }

        public Java.Lang.Object Tag { get; set; }

        public Drawable Background { get; set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public IViewParent Parent { get; internal set; }

        public int PaddingLeft { get; private set; }

        public int PaddingTop { get; private set; }

        public int PaddingRight { get; private set; }

        public int PaddingBottom { get; private set; }

        public float TranslationY { get; set; }

        /// <summary>
        /// Height starts at 1920 in this stub. Android reports a height of 0 until a layout pass
        /// has measured the view.
        /// </summary>
        public virtual int Height { get; internal set; } = 1920;

        public virtual int Top { get; internal set; }

        /// <summary>Set by a layout's android:clickable="false": a finger's tap on it reaches its parent.</summary>
        internal bool PassesTouch { get; private set; }

        /// <summary>What the host prints for a view kind it does not know; null prints nothing more.</summary>
        public virtual string StandInState => null;

        public event EventHandler Click
        {
            add
            {
                var l = _clickListener as ClickListener ?? new ClickListener();
                l.Handler += value;
                _clickListener = l;
            }
            remove
            {
                if (_clickListener is ClickListener l)
                {
                    l.Handler -= value;
                }
            }
        }

        public virtual bool PerformClick()
        {
            if (_clickListener == null)
            {
                return false;
            }
            _clickListener.OnClick(this);
            return true;
        }

        internal bool HasClickListener => _clickListener != null && !(_clickListener is ClickListener c && c.Handler == null);

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);

        public void SetBackgroundResource(int resid) => Background = Drawable.FromId(resid);

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        public View FindViewById(int id) => FindViewTraversal(id);

        /// <summary>
        /// Views start with an Id of 0 here, and an id of 0 never matches. Android starts views at
        /// NO_ID (-1) and returns null when that id is looked up.
        /// </summary>
        internal virtual View FindViewTraversal(int id) => id == Id && id != 0 ? this : null;

        /// <summary>Reads the layout XML attributes this view keeps.</summary>
        internal virtual void ApplyAttributes(IAttributeSet attrs)
        {
            switch (attrs.GetAttributeValue(null, "visibility"))
            {
                case "gone": Visibility = ViewStates.Gone; break;
                case "invisible": Visibility = ViewStates.Invisible; break;
            }
            if (attrs.GetAttributeValue(null, "enabled") == "false")
            {
                Enabled = false;
            }
            PassesTouch = attrs.GetAttributeValue(null, "clickable") == "false";
        }

        /// <summary>
        /// The body is empty in this stub, unlike Android, which schedules a new measure and layout
        /// pass for the view tree.
        /// </summary>
        public void RequestLayout()
        {
        }

        /// <summary>Stand-in of View.OnClickListener.</summary>
        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        sealed class ClickListener : Java.Lang.Object, IOnClickListener
        {
            public EventHandler Handler;

            public void OnClick(View v) => Handler?.Invoke(v, EventArgs.Empty);
        }
    }

    /// <summary>Stand-in for android.view.ViewGroup.</summary>
    public class ViewGroup : View, IViewParent
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public int ChildCount => _children.Count;

        internal IReadOnlyList<View> Children => _children;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public virtual void AddView(View child) => AddView(child, -1);

        public virtual void AddView(View child, int index)
        {
            // A child that already has a parent is moved here. Android throws
            // IllegalStateException until the caller has removed the child from its old parent.
            if (child.Parent is ViewGroup old)
            {
                old.RemoveView(child);
            }
            // An index above the child count appends in this stub, unlike Android, which throws
            // IndexOutOfBoundsException. A negative index appends in both.
            if (index < 0 || index > _children.Count)
            {
                _children.Add(child);
            }
            else
            {
                _children.Insert(index, child);
            }
            child.Parent = this;
        }

        public virtual void AddView(View child, LayoutParams lp)
        {
            child.LayoutParameters = lp;
            AddView(child);
        }

        public virtual void RemoveView(View child)
        {
            if (_children.Remove(child))
            {
                child.Parent = null;
            }
        }

        public virtual void RemoveAllViews()
        {
            foreach (var c in _children)
            {
                c.Parent = null;
            }
            _children.Clear();
        }

        internal virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new MarginLayoutParams(LayoutInflater.Size(attrs, "layout_width"), LayoutInflater.Size(attrs, "layout_height"));

        internal virtual void OnFinishInflate()
        {
        }

        internal override View FindViewTraversal(int id)
        {
            var self = base.FindViewTraversal(id);
            if (self != null)
            {
                return self;
            }
            foreach (var c in _children.ToList())
            {
                var found = c.FindViewTraversal(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>Stand-in for ViewGroup.LayoutParams.</summary>
        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        /// <summary>Stand-in for ViewGroup.MarginLayoutParams.</summary>
        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public int LeftMargin { get; set; }

            public int RightMargin { get; set; }
        }
    }
}

namespace Android.Util
{
    /// <summary>Stand-in for android.util.AttributeSet: the XML attributes of an inflated element.</summary>
    public interface IAttributeSet
    {
        string GetAttributeValue(string ns, string name);
    }
}
