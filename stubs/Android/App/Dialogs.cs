// Stand-in for dialogs and toasts: AlertDialog (framework and support), DatePickerDialog, Toast.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    /// <summary>Stand-in for android.app.Dialog: shown means listed for the host's screen.</summary>
    public class Dialog : Java.Lang.Object
    {
        public Dialog(Context context)
        {
            Context = context;
            Owner = OwnerOf(context);
        }

        internal static Activity OwnerOf(Context context)
        {
            while (context is ContextThemeWrapper w && !(context is Activity))
            {
                context = w.BaseContext;
            }
            return context as Activity ?? StandIn.Top;
        }

        public Context Context { get; }

        internal Activity Owner { get; }

        public Window Window { get; } = new Window();

        public bool IsShowing { get; private set; }

        internal bool Cancelable { get; set; } = true;

        public virtual void Show()
        {
            if (IsShowing)
            {
                return;
            }
            IsShowing = true;
            StandIn.Dialogs.Add(this);
        }

        public virtual void Dismiss()
        {
            IsShowing = false;
            StandIn.Dialogs.Remove(this);
        }

        /// <summary>
        /// Only dismisses. Android's Dialog.cancel() first notifies any cancel listener that was
        /// set and then dismisses, but this stub has no such listener.
        /// </summary>
        public void Cancel() => Dismiss();

        public void SetCancelable(bool flag) => Cancelable = flag;

        internal virtual string StandInTitle => null;

        internal virtual string StandInMessage => null;

        internal virtual View StandInView => null;

        internal virtual IList<string> StandInItems => null;

        internal virtual int StandInCheckedItem => -1;

        /// <summary>Button by kind (positive, negative, neutral) or text; false when absent.</summary>
        internal virtual bool StandInPress(string which) => false;

        internal virtual IList<string> StandInButtons => new string[0];

        internal virtual bool StandInChoose(int index) => false;
    }

    /// <summary>Shared body of both AlertDialogs.</summary>
    internal sealed class AlertParams
    {
        public string Title;
        public string Message;
        public string Icon;
        public View View;
        public string[] Items;
        public int Checked = -1;
        public bool SingleChoice;
        public EventHandler<DialogClickEventArgs> ItemHandler;
        public readonly string[] ButtonText = new string[3];
        public readonly EventHandler<DialogClickEventArgs>[] ButtonHandler = new EventHandler<DialogClickEventArgs>[3];
        public bool Cancelable = true;

        public static int Kind(string which)
        {
            switch (which.ToLowerInvariant())
            {
                case "positive": return 0;
                case "negative": return 1;
                case "neutral": return 2;
                default: return -1;
            }
        }

        public bool Press(Dialog dialog, string which)
        {
            var k = Kind(which);
            if (k < 0)
            {
                k = Array.FindIndex(ButtonText, t => t != null && string.Equals(t, which, StringComparison.OrdinalIgnoreCase));
            }
            if (k < 0 || ButtonText[k] == null)
            {
                return false;
            }
            ButtonHandler[k]?.Invoke(dialog, new DialogClickEventArgs(k == 0 ? -1 : k == 1 ? -2 : -3));
            dialog.Dismiss();
            return true;
        }

        public bool Choose(Dialog dialog, int index)
        {
            if (Items == null || index < 0 || index >= Items.Length)
            {
                return false;
            }
            if (SingleChoice)
            {
                Checked = index;
            }
            ItemHandler?.Invoke(dialog, new DialogClickEventArgs(index));
            if (!SingleChoice)
            {
                dialog.Dismiss();
            }
            return true;
        }

        public IList<string> Buttons
        {
            get
            {
                var list = new List<string>();
                var kinds = new[] { "positive", "negative", "neutral" };
                for (var i = 0; i < 3; i++)
                {
                    if (ButtonText[i] != null)
                    {
                        list.Add(kinds[i] + ": " + ButtonText[i]);
                    }
                }
                return list;
            }
        }
    }

    /// <summary>Stand-in for android.app.AlertDialog.</summary>
    public class AlertDialog : Dialog
    {
        internal readonly AlertParams P;

        internal AlertDialog(Context context, AlertParams p) : base(context)
        {
            P = p;
            Cancelable = p.Cancelable;
        }

        internal override string StandInTitle => P.Title;

        internal override string StandInMessage => P.Message;

        internal override View StandInView => P.View;

        internal override IList<string> StandInItems => P.Items;

        internal override int StandInCheckedItem => P.Checked;

        internal override bool StandInPress(string which) => P.Press(this, which);

        internal override IList<string> StandInButtons => P.Buttons;

        internal override bool StandInChoose(int index) => P.Choose(this, index);

        /// <summary>Stand-in for AlertDialog.Builder.</summary>
        public class Builder : Java.Lang.Object
        {
            readonly Context _context;
            readonly AlertParams _p = new AlertParams();

            public Builder(Context context)
            {
                _context = context;
            }

            public Builder SetTitle(string title)
            {
                _p.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                _p.Message = message;
                return this;
            }

            /// <summary>
            /// Keeps the resource's entry name as text, where Android loads the drawable.
            /// </summary>
            public Builder SetIcon(int iconId)
            {
                _p.Icon = Content.Res.Resources.EntryName(iconId);
                return this;
            }

            public Builder SetView(View view)
            {
                _p.View = view;
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                _p.Cancelable = cancelable;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(0, text, handler);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(1, text, handler);

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(2, text, handler);

            Builder Button(int kind, string text, EventHandler<DialogClickEventArgs> handler)
            {
                _p.ButtonText[kind] = text;
                _p.ButtonHandler[kind] = handler;
                return this;
            }

            /// <summary>
            /// Every dialog made by this builder shares its one AlertParams. Later Set calls on the
            /// builder therefore change dialogs already created, and those dialogs share one
            /// checked item. Android's create copies the builder's settings into each new dialog.
            /// </summary>
            public AlertDialog Create() => new AlertDialog(_context, _p);

            public AlertDialog Show()
            {
                var d = Create();
                d.Show();
                return d;
            }
        }
    }

    /// <summary>Stand-in for android.app.DatePickerDialog: the date is set by the host.</summary>
    public class DatePickerDialog : Dialog
    {
        readonly EventHandler<DateSetEventArgs> _callback;

        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            _callback = callBack;
            DatePicker = new DatePicker(context);
            DatePicker.UpdateDate(year, monthOfYear, dayOfMonth);
        }

        public DatePicker DatePicker { get; }

        internal override string StandInTitle => "Date " + DatePicker.DateTime.ToString("yyyy-MM-dd");

        internal override IList<string> StandInButtons => new[] { "positive: OK", "negative: Cancel" };

        internal override bool StandInPress(string which)
        {
            var k = AlertParams.Kind(which);
            if (k < 0)
            {
                k = string.Equals(which, "ok", StringComparison.OrdinalIgnoreCase) ? 0 : string.Equals(which, "cancel", StringComparison.OrdinalIgnoreCase) ? 1 : -1;
            }
            if (k < 0 || k > 1)
            {
                return false;
            }
            Dismiss();
            if (k == 0)
            {
                var d = DatePicker.DateTime;
                _callback?.Invoke(this, new DateSetEventArgs(d.Year, d.Month - 1, d.Day));
            }
            return true;
        }

        /// <summary>Stand-in for DatePickerDialog.DateSetEventArgs.</summary>
        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(int year, int monthOfYear, int dayOfMonth)
            {
                Year = year;
                MonthOfYear = monthOfYear;
                DayOfMonth = dayOfMonth;
            }

            public int Year { get; }

            public int MonthOfYear { get; }

            public int DayOfMonth { get; }

            public DateTime Date => new DateTime(Year, MonthOfYear + 1, DayOfMonth);
        }
    }

    /// <summary>Stand-in for android.view.Window (of a dialog).</summary>
    public class Window : Java.Lang.Object
    {
        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();

        public void SetLayout(int width, int height)
        {
            Attributes.Width = width;
            Attributes.Height = height;
        }
    }
}

namespace Android.Views
{
    /// <summary>Stand-in for WindowManager.LayoutParams.</summary>
    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent)
        {
        }

        /// <summary>
        /// Copies only width and height and always returns 0. Android's copyFrom copies all the
        /// layout fields and returns flags for the ones that changed.
        /// </summary>
        public int CopyFrom(WindowManagerLayoutParams o)
        {
            Width = o.Width;
            Height = o.Height;
            return 0;
        }
    }

    /// <summary>Stand-in for android.view.ContextThemeWrapper.</summary>
    public class ContextThemeWrapper : ContextWrapper
    {
        /// <summary>
        /// The theme id is ignored, so no theme is applied, unlike Android's ContextThemeWrapper.
        /// </summary>
        public ContextThemeWrapper(Context baseContext, int themeResId)
        {
            BaseContext = baseContext;
        }

        public Context BaseContext { get; }
    }
}

namespace Android.Content
{
    /// <summary>Stand-in of a dialog click's arguments.</summary>
    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}

namespace Android.Widget
{
    /// <summary>Stand-in for android.widget.DatePicker.</summary>
    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context)
        {
        }

        /// <summary>
        /// Only stored: UpdateDate does not clamp the date to it, while Android's DatePicker keeps
        /// its date at or after the minimum.
        /// </summary>
        public long MinDate { get; set; }

        internal DateTime DateTime { get; private set; } = DateTime.Today;

        public void UpdateDate(int year, int month, int dayOfMonth) => DateTime = new DateTime(year, month + 1, dayOfMonth);
    }

    /// <summary>Stand-in of the toast lengths.</summary>
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    /// <summary>Stand-in for android.widget.Toast: the last shown text appears on the host's screen.</summary>
    public class Toast : Java.Lang.Object
    {
        readonly string _text;

        Toast(string text)
        {
            _text = text;
        }

        /// <summary>
        /// Context and duration are ignored. Show only records the text as the last toast and does
        /// not display it for a time.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => App.StandIn.LastToast = _text;
    }
}
