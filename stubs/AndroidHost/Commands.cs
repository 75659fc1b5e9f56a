// Stand-in host program: the command interpreter (tap, type, menu, swipe, back, ...).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Locations;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Views;
using Android.Widget;
using Res = Android.Content.Res.Resources;

namespace AndroidHost
{
    /// <summary>Runs one command on the UI thread; returns an error text or null.</summary>
    internal static class Commands
    {
        public static string Run(string line)
        {
            var space = line.IndexOf(' ');
            var verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            var args = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var activity = StandIn.Top;
            if (activity == null && verb != "location")
            {
                return "the app is closed";
            }
            var dialog = activity == null ? null : Printer.TopDialog(activity);
            switch (verb)
            {
                case "tap":
                    return Tap(activity, dialog, rest, args);
                case "type":
                    {
                        if (args.Length < 1)
                        {
                            return "usage: type <target> <text>";
                        }
                        // The target may be several words (a view's text); the longest that matches wins.
                        // An open dialog is modal: only its views take text then.
                        View v = null;
                        var words = 1;
                        for (var n = args.Length; n >= 1 && v == null; n--)
                        {
                            v = Find(activity, dialog, string.Join(" ", args.Take(n)), dialog?.StandInView);
                            words = n;
                        }
                        var skip = 0;
                        foreach (var w in args.Take(words))
                        {
                            skip = rest.IndexOf(w, skip, StringComparison.Ordinal) + w.Length;
                        }
                        var text = rest.Length > skip ? rest.Substring(skip + 1) : "";
                        switch (v)
                        {
                            case EditText et:
                                et.Type(text);
                                return null;
                            case SearchView sv:
                                sv.SetQuery(text, false);
                                return null;
                        }
                        var item = MenuItemFor(activity, args[0]);
                        if (item?.ActionView is SearchView msv)
                        {
                            msv.SetQuery(text, false);
                            return null;
                        }
                        return v == null ? "no view " + args[0] : args[0] + " takes no text";
                    }
                case "check":
                    {
                        var v = Find(activity, dialog, rest) as CompoundButton;
                        if (v == null)
                        {
                            return "no check box " + rest;
                        }
                        return Click(v);
                    }
                case "select":
                    {
                        if (args.Length != 2 || !int.TryParse(args[1], out var n))
                        {
                            return "usage: select <spinner> <n>";
                        }
                        var sp = Find(activity, dialog, args[0]) as Spinner;
                        if (sp == null || n < 0 || n >= sp.Rows.Count)
                        {
                            return "no spinner item " + rest;
                        }
                        sp.SetSelection(n);
                        return null;
                    }
                case "menu":
                    {
                        var item = MenuItemFor(activity, rest);
                        if (item == null)
                        {
                            return "no menu item " + rest;
                        }
                        activity.SelectMenuItem(item);
                        return null;
                    }
                case "swipe":
                case "move":
                    return Touch(activity, dialog, verb, args);
                case "refresh":
                    {
                        var v = Find(activity, dialog, rest) as SwipeRefreshLayout ?? All(Printer.Root(activity)).OfType<SwipeRefreshLayout>().FirstOrDefault(s => rest.Length == 0);
                        return v != null && v.Pull() ? null : "nothing to refresh " + rest;
                    }
                case "tab":
                    {
                        var tabs = All(Printer.Root(activity)).OfType<TabLayout>().FirstOrDefault();
                        return tabs != null && tabs.Select(rest) ? null : "no tab " + rest;
                    }
                case "button":
                    return dialog == null ? "no dialog" : dialog.StandInPress(rest) ? null : "no button " + rest;
                case "choose":
                    return dialog == null ? "no dialog" : int.TryParse(rest, out var index) && dialog.StandInChoose(index) ? null : "no item " + rest;
                case "date":
                    {
                        if (!(dialog is DatePickerDialog dp) || !DateTime.TryParseExact(rest, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                        {
                            return "no date picker, or not yyyy-mm-dd";
                        }
                        dp.DatePicker.UpdateDate(date.Year, date.Month - 1, date.Day);
                        return null;
                    }
                case "camera":
                case "marker":
                case "infowindow":
                    return Map(activity, verb, args);
                case "sheet":
                    {
                        if (args.Length != 2 || !int.TryParse(args[1], out var top))
                        {
                            return "usage: sheet <target> <top>";
                        }
                        var v = Find(activity, dialog, args[0]);
                        return v != null && BottomSheetBehavior.Drag(v, top) ? null : "no bottom sheet " + args[0];
                    }
                case "location":
                    {
                        if (args.Length != 2 || !double.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat) || !double.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lon))
                        {
                            return "usage: location <lat> <lon>";
                        }
                        StandIn.LastLocation = new Location(LocationManager.GpsProvider) { Latitude = lat, Longitude = lon, Accuracy = 10 };
                        return null;
                    }
                case "fragment":
                    return ShowFragment(activity, args);
                case "back":
                    if (dialog != null)
                    {
                        if (dialog.Cancelable)
                        {
                            // A cancelable dialog gets Dismiss here, while Android's back key
                            // calls cancel() on it, which also notifies any cancel listener before
                            // the dialog is dismissed.
                            dialog.Dismiss();
                        }
                        return null;
                    }
                    activity.OnBackPressed();
                    return null;
                default:
                    return "unknown command " + verb;
            }
        }

        /// <summary>
        /// Shows an app fragment, by type name, in place of those shown (back stack cleared), as a
        /// navigation menu does: in the container named, else in the one of the fragment on screen.
        /// </summary>
        static string ShowFragment(Activity activity, string[] args)
        {
            var type = args.Length == 0 ? null : StandIn.AppAssembly.GetTypes().FirstOrDefault(t => typeof(Android.Support.V4.App.Fragment).IsAssignableFrom(t) && (t.Name == args[0] || t.FullName == args[0]));
            if (!(activity is Android.Support.V4.App.FragmentActivity fa) || type == null)
            {
                return "usage: fragment <type name> [container]: no such fragment";
            }
            var fm = fa.SupportFragmentManager;
            var container = args.Length > 1 ? Res.FindId(args[1]) : fm.Added.Where(f => f.View != null).OrderByDescending(f => f.ShownSeq).FirstOrDefault()?.ContainerId ?? 0;
            if (container == 0 || !(activity.FindViewById(container) is ViewGroup))
            {
                return "no container " + (args.Length > 1 ? args[1] : "shown");
            }
            while (fm.PopBackStackImmediate())
            {
            }
            var transaction = fm.BeginTransaction();
            foreach (var f in fm.Fragments)
            {
                transaction.Remove(f);
            }
            transaction.Add(container, (Android.Support.V4.App.Fragment)Activator.CreateInstance(type)).Commit();
            return null;
        }

        static MenuItem MenuItemFor(Activity activity, string name) =>
            (activity.Menu as Menu)?.Items.FirstOrDefault(i => i.IsVisible && (string.Equals(Res.EntryName(i.ItemId), name, StringComparison.OrdinalIgnoreCase) || string.Equals(i.TitleFormatted, name, StringComparison.OrdinalIgnoreCase)));

        /// <summary>Every visible view under a root, rows and info windows included.</summary>
        public static IEnumerable<View> All(View root)
        {
            if (root == null || root.Visibility != ViewStates.Visible)
            {
                yield break;
            }
            yield return root;
            if (root is ViewGroup g)
            {
                foreach (var c in g.Children.ToList())
                {
                    foreach (var v in All(c))
                    {
                        yield return v;
                    }
                }
            }
            if (root is Android.Gms.Maps.MapView mv && mv.StandInMap?.StandInInfoWindowView != null)
            {
                foreach (var v in All(mv.StandInMap.StandInInfoWindowView))
                {
                    yield return v;
                }
            }
        }

        /// <summary>A view by id name, else by the exact text it shows: dialog first, then the screen.</summary>
        public static View Find(Activity activity, Dialog dialog, string target, View within = null)
        {
            if (string.IsNullOrEmpty(target))
            {
                return null;
            }
            var roots = within != null ? new[] { within } : new[] { dialog?.StandInView, Printer.Root(activity), activity.Content };
            var id = Res.FindId(target);
            foreach (var root in roots.Where(r => r != null))
            {
                var views = All(root).ToList();
                var match = id != 0 ? views.FirstOrDefault(v => v.Id == id) : null;
                match = match ?? views.FirstOrDefault(v => v is TextView t && string.Equals(t.Text, target, StringComparison.OrdinalIgnoreCase));
                if (match != null)
                {
                    return match;
                }
            }
            return null;
        }

        static string Tap(Activity activity, Dialog dialog, string rest, string[] args)
        {
            var v = Find(activity, dialog, rest);
            if (v != null)
            {
                return Click(v);
            }
            if (args.Length >= 2 && int.TryParse(args[1], out var row))
            {
                var list = Find(activity, dialog, args[0]);
                var inner = args.Length > 2 ? string.Join(" ", args.Skip(2)) : null;
                switch (list)
                {
                    case RecyclerView rv:
                        if (row < 0 || row >= rv.Holders.Count)
                        {
                            return "no row " + row;
                        }
                        var item = rv.Holders[row].ItemView;
                        if (inner == null)
                        {
                            return Click(item);
                        }
                        var target = Find(activity, dialog, inner, item);
                        return target == null ? "no " + inner + " in row " + row : Click(target);
                    case AdapterView av:
                        if (row < 0 || row >= av.Rows.Count)
                        {
                            return "no row " + row;
                        }
                        if (inner == null)
                        {
                            return av.PerformItemClick(row) ? null : "row " + row + " does nothing";
                        }
                        var rowTarget = Find(activity, dialog, inner, av.Rows[row]);
                        return rowTarget == null ? "no " + inner + " in row " + row : Click(rowTarget);
                }
            }
            if (dialog != null && dialog.StandInPress(rest))
            {
                return null;
            }
            return "no view " + rest;
        }

        static string Click(View v)
        {
            while (v.PassesTouch && v.Parent is View p)
            {
                v = p;
            }
            if (!v.Enabled)
            {
                return "disabled";
            }
            return v.PerformClick() ? null : "tapping it does nothing";
        }

        static string Touch(Activity activity, Dialog dialog, string verb, string[] args)
        {
            if (args.Length != 3 || !int.TryParse(args[1], out var from))
            {
                return verb == "swipe" ? "usage: swipe <list> <row> left|right" : "usage: move <list> <from> <to>";
            }
            var rv = Find(activity, dialog, args[0]) as RecyclerView;
            var callback = rv?.TouchHelper?.TouchCallback;
            if (callback == null)
            {
                return "no touch list " + args[0];
            }
            if (from < 0 || from >= rv.Holders.Count)
            {
                return "no row " + from;
            }
            if (verb == "swipe")
            {
                var dir = args[2].ToLowerInvariant() == "left" ? ItemTouchHelper.Left : args[2].ToLowerInvariant() == "right" ? ItemTouchHelper.Right : 0;
                var swipeFlags = callback.GetMovementFlags(rv, rv.Holders[from]) & 0xffff;
                if (dir == 0 || (swipeFlags & dir) == 0)
                {
                    return "cannot swipe " + args[2];
                }
                var holder = rv.Holders[from];
                callback.OnSwiped(holder, dir);
                callback.ClearView(rv, holder);
                return null;
            }
            if (!int.TryParse(args[2], out var to) || to < 0 || to >= rv.Holders.Count)
            {
                return "no row " + args[2];
            }
            var pos = from;
            while (pos != to)
            {
                var next = pos + Math.Sign(to - pos);
                if (!callback.OnMove(rv, rv.Holders[pos], rv.Holders[next]))
                {
                    break;
                }
                pos = next;
            }
            callback.ClearView(rv, rv.Holders[pos]);
            return null;
        }

        static string Map(Activity activity, string verb, string[] args)
        {
            var map = All(Printer.Root(activity)).OfType<Android.Gms.Maps.MapView>().FirstOrDefault()?.StandInMap;
            if (map == null)
            {
                return "no map ready";
            }
            switch (verb)
            {
                case "camera":
                    if (args.Length != 3 || !double.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                        || !double.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lon)
                        || !float.TryParse(args[2], NumberStyles.Float, CultureInfo.InvariantCulture, out var zoom))
                    {
                        return "usage: camera <lat> <lon> <zoom>";
                    }
                    map.StandInMoveCamera(lat, lon, zoom);
                    return null;
                case "marker":
                    return map.StandInTapMarker(string.Join(" ", args)) ? null : "no marker " + string.Join(" ", args);
                default:
                    return map.StandInTapInfoWindow() ? null : "no info window";
            }
        }
    }
}
