// Stand-in for Android.Widget's basic views: layouts, text, images, buttons, progress.
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>Stand-in of the layout orientations.</summary>
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    /// <summary>Stand-in for android.widget.FrameLayout.</summary>
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }
    }

    /// <summary>Stand-in for android.widget.LinearLayout.</summary>
    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public Orientation Orientation { get; set; }

        internal override void ApplyAttributes(IAttributeSet attrs)
        {
            base.ApplyAttributes(attrs);
            Orientation = attrs.GetAttributeValue(null, "orientation") == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
        }

        public GravityFlags Gravity { get; private set; }

        /// <summary>
        /// The flags are stored as given. Android's LinearLayout adds Start when no horizontal
        /// gravity is set and Top when no vertical gravity is set.
        /// </summary>
        public void SetGravity(GravityFlags gravity) => Gravity = gravity;

        /// <summary>Stand-in for LinearLayout.LayoutParams.</summary>
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public GravityFlags Gravity { get; set; }
        }
    }

    /// <summary>Stand-in for android.widget.TextView: keeps its text (spans as plain text).</summary>
    public class TextView : View
    {
        Java.Lang.ICharSequence _text = new Java.Lang.String("");

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public virtual string Text
        {
            get { return _text?.ToString() ?? ""; }
            set { TextFormatted = new Java.Lang.String(value ?? ""); }
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            get { return _text; }
            set
            {
                var before = Text;
                _text = value ?? new Java.Lang.String("");
                OnTextSet(before);
            }
        }

        internal virtual void OnTextSet(string before)
        {
        }

        internal override void ApplyAttributes(IAttributeSet attrs)
        {
            base.ApplyAttributes(attrs);
            var text = attrs.GetAttributeValue(null, "text");
            if (text != null)
            {
                Text = Content.Res.Resources.Resolve(text);
            }
            Hint = Content.Res.Resources.Resolve(attrs.GetAttributeValue(null, "hint"));
        }

        public string Hint { get; set; }

        public Color CurrentTextColor { get; private set; } = Color.Black;

        public void SetTextColor(Color color) => CurrentTextColor = color;

        public float TextSize { get; set; } = 14;

        /// <summary>
        /// The unit is ignored and the number is kept as is. Android converts the size to pixels,
        /// so TextSize there reads back in pixels.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = size;

        public Typeface Typeface { get; private set; }

        public TypefaceStyle TypefaceStyle { get; private set; }

        public void SetTypeface(Typeface tf, TypefaceStyle style)
        {
            Typeface = tf;
            TypefaceStyle = style;
        }

        public GravityFlags Gravity { get; set; }

        internal Drawable[] CompoundDrawables { get; private set; } = new Drawable[4];

        public void SetCompoundDrawablesRelativeWithIntrinsicBounds(Drawable start, Drawable top, Drawable end, Drawable bottom) => CompoundDrawables = new[] { start, top, end, bottom };
    }

    /// <summary>Stand-in for android.widget.EditText: typed text passes its filters.</summary>
    public class EditText : TextView
    {
        IInputFilter[] _filters = new IInputFilter[0];

        public EditText(Context context) : base(context)
        {
        }

        public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        /// <summary>
        /// A null array becomes an empty one in this stub, unlike Android, which throws
        /// IllegalArgumentException.
        /// </summary>
        public void SetFilters(IInputFilter[] filters) => _filters = filters ?? new IInputFilter[0];

        public event EventHandler<TextChangedEventArgs> TextChanged;

        internal override void OnTextSet(string before)
        {
            // TextChanged fires only when the text differs. Android's setText notifies text
            // watchers even when the same text is set again.
            if (before != Text)
            {
                TextChanged?.Invoke(this, new TextChangedEventArgs(TextFormatted, 0, before.Length, Text.Length));
            }
        }

        /// <summary>What typing the text does: the filters shape it first.</summary>
        internal void Type(string text)
        {
            var result = text;
            foreach (var f in _filters)
            {
                var shaped = f.Filter(new Java.Lang.String(result), 0, result.Length, new SpannableStringBuilder(""), 0, 0);
                if (shaped != null)
                {
                    result = shaped.ToString();
                }
            }
            Text = result;
        }

        /// <summary>
        /// The body is empty, unlike Android, which moves the cursor to the given index.
        /// </summary>
        public void SetSelection(int index)
        {
        }
    }

    /// <summary>Stand-in for android.widget.Button.</summary>
    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }

        public Button(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }
    }

    /// <summary>Stand-in for android.widget.CompoundButton: a checked state and its event.</summary>
    public class CompoundButton : Button
    {
        bool _checked;

        public CompoundButton(Context context) : base(context)
        {
        }

        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public virtual bool Checked
        {
            get { return _checked; }
            set
            {
                if (_checked == value)
                {
                    return;
                }
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        internal override void ApplyAttributes(IAttributeSet attrs)
        {
            base.ApplyAttributes(attrs);
            _checked = attrs.GetAttributeValue(null, "checked") == "true";
        }

        public void Toggle() => Checked = !Checked;

        public override bool PerformClick()
        {
            Toggle();
            // The base click's result is dropped and true is always returned. Android's
            // CompoundButton returns what the base PerformClick returns, which is false when no
            // click listener is set.
            base.PerformClick();
            return true;
        }

        /// <summary>
        /// The body is empty, unlike Android, which replaces the check mark drawable with the one
        /// given.
        /// </summary>
        public void SetButtonDrawable(Drawable drawable)
        {
        }

        /// <summary>Stand-in for CompoundButton.CheckedChangeEventArgs.</summary>
        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    /// <summary>Stand-in for android.widget.CheckBox.</summary>
    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }

        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    /// <summary>Stand-in for android.widget.ImageView.</summary>
    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public Drawable Drawable { get; private set; }

        public void SetImageDrawable(Drawable drawable) => Drawable = drawable;

        public void SetImageResource(int resId) => Drawable = Drawable.FromId(resId);
    }

    /// <summary>Stand-in for android.widget.ProgressBar.</summary>
    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public bool Indeterminate { get; set; }
    }
}

namespace Android.Views
{
    /// <summary>Stand-in of the gravity flags.</summary>
    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        CenterVertical = 16,
        Top = 48,
        Bottom = 80,
        Center = 17,
        Start = 8388611,
        End = 8388613
    }
}

namespace Android.Util
{
    /// <summary>Stand-in of the dimension units.</summary>
    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2
    }
}
