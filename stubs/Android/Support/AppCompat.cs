// Stand-in for Android.Support.V7.App: AppCompatActivity, ActionBar, the support AlertDialog.
using System;
using Android.App;
using Android.Content;
using Android.Views;

namespace Android.Support.V7.App
{
    /// <summary>Stand-in for AppCompatActivity.</summary>
    public class AppCompatActivity : V4.App.FragmentActivity
    {
        ActionBar _actionBar;

        public ActionBar SupportActionBar => _actionBar;

        public void SetSupportActionBar(V7.Widget.Toolbar toolbar) => _actionBar = new ActionBar(toolbar);
    }

    /// <summary>Stand-in for the support ActionBar: title and subtitle, kept on its Toolbar.</summary>
    public class ActionBar : Java.Lang.Object
    {
        readonly V7.Widget.Toolbar _toolbar;
        string _title;
        string _subtitle;

        internal ActionBar(V7.Widget.Toolbar toolbar)
        {
            _toolbar = toolbar;
        }

        public string Title
        {
            get { return _toolbar?.Title ?? _title; }
            set
            {
                _title = value;
                if (_toolbar != null)
                {
                    _toolbar.Title = value;
                }
            }
        }

        public string Subtitle
        {
            get { return _toolbar?.Subtitle ?? _subtitle; }
            set
            {
                _subtitle = value;
                if (_toolbar != null)
                {
                    _toolbar.Subtitle = value;
                }
            }
        }

        /// <summary>
        /// Does nothing here, while AppCompat shows the up arrow on the action bar.
        /// </summary>
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
        {
        }

        /// <summary>
        /// Does nothing here, while AppCompat makes the home button clickable.
        /// </summary>
        public void SetHomeButtonEnabled(bool enabled)
        {
        }
    }

    /// <summary>Stand-in for the support AlertDialog.</summary>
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

        internal override System.Collections.Generic.IList<string> StandInItems => P.Items;

        internal override int StandInCheckedItem => P.Checked;

        internal override bool StandInPress(string which) => P.Press(this, which);

        internal override System.Collections.Generic.IList<string> StandInButtons => P.Buttons;

        internal override bool StandInChoose(int index) => P.Choose(this, index);

        /// <summary>Stand-in for the support AlertDialog.Builder.</summary>
        public class Builder : Java.Lang.Object
        {
            readonly Context _context;
            readonly AlertParams _p = new AlertParams();

            public Builder(Context context)
            {
                _context = context;
            }

            /// <summary>
            /// The theme id is ignored here, while AppCompat styles the dialog with it.
            /// </summary>
            public Builder(Context context, int themeResId) : this(context)
            {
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

            public Builder SetIcon(int iconId)
            {
                _p.Icon = global::Android.Content.Res.Resources.EntryName(iconId);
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

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
            {
                _p.Items = items;
                _p.ItemHandler = handler;
                return this;
            }

            public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
            {
                _p.Items = items;
                _p.Checked = checkedItem;
                _p.SingleChoice = true;
                _p.ItemHandler = handler;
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
            /// Dialogs made here share this builder's parameter object, so later builder calls
            /// change them too; AppCompat copies the parameters into each dialog it creates.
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
}
