// Stand-in host program: prints the screen (toolbar, visible views with their state, dialog, and a toast once).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Res = Android.Content.Res.Resources;

namespace AndroidHost
{
    /// <summary>Writes what a person sees, one line per visible view.</summary>
    internal static class Printer
    {
        /// <summary>The views on screen: the top-most fragment's view, else the activity's content.</summary>
        public static View Root(Activity activity)
        {
            var fm = (activity as Android.Support.V4.App.FragmentActivity)?.FragmentsIfAny;
            var top = fm?.Added.Where(f => f.View != null).OrderByDescending(f => f.ShownSeq).FirstOrDefault();
            return top?.View ?? activity.Content;
        }

        public static Dialog TopDialog(Activity activity) => StandIn.Dialogs.LastOrDefault(d => d.IsShowing && (d.Owner == activity || d.Owner == null));

        public static string Print()
        {
            var sb = new StringBuilder();
            var activity = StandIn.Top;
            if (activity == null)
            {
                sb.AppendLine("(no activity: the app is closed)");
                AppendToast(sb);
                return sb.ToString();
            }
            var bar = (activity as AppCompatActivity)?.SupportActionBar;
            sb.Append("== ").Append(activity.GetType().Name).AppendLine(" ==");
            if (bar != null)
            {
                sb.Append("title: ").Append(bar.Title);
                if (!string.IsNullOrEmpty(bar.Subtitle))
                {
                    sb.Append(" | ").Append(bar.Subtitle);
                }
                sb.AppendLine();
            }
            var items = (activity.Menu as Menu)?.Items.Where(i => i.IsVisible).ToList();
            if (items != null && items.Count > 0)
            {
                sb.Append("menu:");
                foreach (var i in items)
                {
                    sb.Append(" [").Append(Res.EntryName(i.ItemId) ?? "-");
                    if (!string.IsNullOrEmpty(i.TitleFormatted))
                    {
                        sb.Append(" \"").Append(i.TitleFormatted).Append('"');
                    }
                    if (i.Icon != null)
                    {
                        sb.Append(" icon=").Append(i.Icon);
                    }
                    if (i.ActionView is SearchView sv)
                    {
                        sb.Append(" query=\"").Append(sv.Query).Append('"');
                    }
                    sb.Append(']');
                }
                sb.AppendLine();
            }
            sb.AppendLine("--");
            View(sb, Root(activity), 0);
            var dialog = TopDialog(activity);
            if (dialog != null)
            {
                sb.AppendLine("-- dialog --");
                if (dialog.StandInTitle != null)
                {
                    sb.Append("title: ").AppendLine(dialog.StandInTitle);
                }
                if (dialog.StandInMessage != null)
                {
                    sb.Append("message: ").AppendLine(dialog.StandInMessage.Replace("\r\n", "\n").Replace("\n", "\n  "));
                }
                var list = dialog.StandInItems;
                for (var i = 0; list != null && i < list.Count; i++)
                {
                    sb.Append(i == dialog.StandInCheckedItem ? "(*) " : "( ) ").Append(i).Append(": ").AppendLine(list[i]);
                }
                if (dialog.StandInView != null)
                {
                    View(sb, dialog.StandInView, 1);
                }
                foreach (var b in dialog.StandInButtons)
                {
                    sb.Append("button ").AppendLine(b);
                }
            }
            AppendToast(sb);
            return sb.ToString();
        }

        static void AppendToast(StringBuilder sb)
        {
            if (StandIn.LastToast != null)
            {
                sb.Append("toast: ").AppendLine(StandIn.LastToast);
                StandIn.LastToast = null;
            }
        }

        static string Q(string s) => "\"" + (s ?? "").Replace("\r\n", "\n").Replace("\n", "\\n") + "\"";

        /// <summary>A view's line (kind and state); plain unnamed layouts print only their children.</summary>
        public static void View(StringBuilder sb, View v, int depth)
        {
            if (v == null || v.Visibility != ViewStates.Visible)
            {
                return;
            }
            var state = State(v);
            var plain = state == null && v is ViewGroup && v.Id == 0 && !v.HasClickListener && v.Background == null;
            if (!plain)
            {
                sb.Append(' ', depth * 2);
                sb.Append(v.Id == 0 ? "-" : Res.EntryName(v.Id)).Append(' ').Append(v.GetType().Name);
                if (!string.IsNullOrEmpty(state))
                {
                    sb.Append(' ').Append(state);
                }
                if (v.TranslationY != 0)
                {
                    sb.Append(" translationY=").Append(v.TranslationY.ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
                if (!v.Enabled)
                {
                    sb.Append(" [disabled]");
                }
                if (v.Selected)
                {
                    sb.Append(" [selected]");
                }
                if (v.Background != null && (!(v.Background is Android.Graphics.Drawables.ColorDrawable) || v.GetType() == typeof(View)))
                {
                    sb.Append(" bg=").Append(v.Background);
                }
                sb.AppendLine();
                depth++;
            }
            switch (v)
            {
                case RecyclerView rv:
                    for (var i = 0; i < rv.Holders.Count; i++)
                    {
                        Row(sb, i.ToString(), rv.Holders[i].ItemView, depth);
                    }
                    return;
                case ExpandableListView elv when elv.ExpandableListAdapter != null:
                    for (var i = 0; i < elv.Rows.Count; i++)
                    {
                        var p = elv.RowPositions[i];
                        Row(sb, i + (p.Item2 < 0 ? " group " + p.Item1 + (elv.IsGroupExpanded(p.Item1) ? " (open)" : "") : " child " + p.Item1 + "." + p.Item2), elv.Rows[i], depth);
                    }
                    return;
                case Spinner _:
                    return;
                case AdapterView av:
                    for (var i = 0; i < av.Rows.Count; i++)
                    {
                        Row(sb, i.ToString(), av.Rows[i], depth);
                    }
                    return;
                case SearchView _:
                case TabLayout _:
                    return;
                case Android.Gms.Maps.MapView mv when mv.StandInMap?.StandInInfoWindowView != null:
                    sb.Append(' ', depth * 2).AppendLine("[info window]");
                    View(sb, mv.StandInMap.StandInInfoWindowView, depth + 1);
                    return;
            }
            if (v is ViewGroup g)
            {
                foreach (var c in g.Children.ToList())
                {
                    View(sb, c, depth);
                }
            }
        }

        static void Row(StringBuilder sb, string label, View row, int depth)
        {
            sb.Append(' ', depth * 2).Append("[").Append(label).AppendLine("]");
            View(sb, row, depth + 1);
        }

        static string State(View v)
        {
            switch (v)
            {
                case CompoundButton cb:
                    return (cb.Checked ? "[x] " : "[ ] ") + Q(cb.Text);
                case EditText et:
                    return Q(et.Text) + (string.IsNullOrEmpty(et.Hint) ? "" : " hint=" + Q(et.Hint));
                case TextView tv:
                    var s = Q(tv.Text);
                    if (tv.Text.Length == 0 && !string.IsNullOrEmpty(tv.Hint))
                    {
                        s += " hint=" + Q(tv.Hint);
                    }
                    var icons = tv.CompoundDrawables.Where(d => d != null).ToList();
                    if (icons.Count > 0)
                    {
                        s += " icon=" + string.Join(",", icons);
                    }
                    return s;
                case ImageView iv:
                    return iv.Drawable == null ? "" : "src=" + iv.Drawable;
                case Spinner sp:
                    var text = sp.SelectedView is TextView t ? t.Text : sp.SelectedView?.FindViewById<TextView>(Android.Resource.Id.Text1)?.Text;
                    return "selected=" + sp.SelectedItemPosition + (text == null ? "" : " " + Q(text)) + " of " + sp.Rows.Count + (sp.Rows.Count > 0 ? " (" + string.Join(", ", sp.Rows.Select(r => (r as TextView)?.Text ?? r.FindViewById<TextView>(Android.Resource.Id.Text1)?.Text)) + ")" : "");
                case SwipeRefreshLayout srl:
                    return srl.Refreshing ? "[refreshing]" : null;
                case SearchView sv:
                    return "query=" + Q(sv.Query) + (string.IsNullOrEmpty(sv.QueryHint) ? "" : " hint=" + Q(sv.QueryHint));
                case TabLayout tl:
                    return string.Join(" ", tl.Titles.Select((t, i) => i == tl.SelectedTab ? "<" + t + ">" : t));
                case ViewPager vp:
                    return "page " + vp.CurrentItem;
                case ProgressBar _:
                    return "";
                case Toolbar tb:
                    return tb.Title == null ? "" : Q(tb.Title) + (string.IsNullOrEmpty(tb.Subtitle) ? "" : " | " + Q(tb.Subtitle));
                case RecyclerView rv:
                    return rv.Holders.Count + " rows";
                case AdapterView av:
                    return av.Rows.Count + " rows";
                default:
                    var own = v.StandInState;
                    if (own != null)
                    {
                        return own.Replace("\n", " | ");
                    }
                    return v is ViewGroup ? null : "";
            }
        }
    }
}
