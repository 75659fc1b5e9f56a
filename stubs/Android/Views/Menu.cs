// Stand-in for android.view.Menu, MenuItem and MenuInflater: items read from the app's menu XML.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;

namespace Android.Views
{
    /// <summary>Stand-in for android.view.Menu.</summary>
    public interface IMenu
    {
        IMenuItem FindItem(int id);
        void Clear();
    }

    /// <summary>Stand-in for android.view.MenuItem.</summary>
    public interface IMenuItem
    {
        int ItemId { get; }
        string TitleFormatted { get; }
        bool IsVisible { get; }
        View ActionView { get; }
        IMenuItem SetIcon(int iconRes);
        IMenuItem SetVisible(bool visible);
        bool ExpandActionView();
    }

    internal sealed class Menu : Java.Lang.Object, IMenu
    {
        readonly Context _context;
        internal readonly List<MenuItem> Items = new List<MenuItem>();

        public Menu(Context context)
        {
            _context = context;
        }

        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);

        internal MenuItem Add(MenuItem item)
        {
            Items.Add(item);
            return item;
        }

        public void Clear() => Items.Clear();
    }

    internal sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        public MenuItem(int id, string title)
        {
            ItemId = id;
            TitleFormatted = title;
        }

        public int ItemId { get; }

        public string TitleFormatted { get; private set; }

        public bool IsVisible { get; private set; } = true;

        public View ActionView { get; internal set; }

        internal string Icon { get; private set; }

        internal bool Expanded { get; private set; }

        internal Func<bool> ClickHandler;

        public IMenuItem SetIcon(int iconRes)
        {
            Icon = Content.Res.Resources.EntryName(iconRes);
            return this;
        }

        internal void SetIconName(string name) => Icon = name;

        public IMenuItem SetVisible(bool visible)
        {
            IsVisible = visible;
            return this;
        }

        public bool ExpandActionView()
        {
            // Always succeeds and only sets a flag, even for an item with no action view.
            Expanded = true;
            return true;
        }

        /// <summary>As the toolbar does when the menu is rebuilt: a search box collapses and its query is cleared.</summary>
        internal void CollapseActionView()
        {
            Expanded = false;
            (ActionView as global::Android.Support.V7.Widget.SearchView)?.SetQuery("", false);
        }

        internal bool Click() => ClickHandler?.Invoke() ?? false;
    }

    /// <summary>Stand-in for android.view.MenuInflater: reads Resources/menu/name.xml.</summary>
    public class MenuInflater : Java.Lang.Object
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        readonly Context _context;

        public MenuInflater(Context context)
        {
            _context = context;
        }

        public void Inflate(int menuRes, IMenu menu)
        {
            var name = Content.Res.Resources.NameOf(menuRes)?.Item2;
            var path = Path.Combine(StandIn.AppDir ?? ".", "Resources", "menu", name + ".xml");
            if (!File.Exists(path))
            {
                path = Path.Combine(StandIn.AppDir ?? ".", "Resources", "menu", name?.ToLowerInvariant() + ".xml");
            }
            foreach (var e in XDocument.Load(path).Root.Descendants().Where(x => x.Name.LocalName == "item"))
            {
                string Attr(string n) => e.Attributes().FirstOrDefault(a => a.Name.LocalName == n)?.Value;
                var id = Attr("id");
                var item = new MenuItem(id == null ? 0 : Content.Res.Resources.IdOf("id", id.Split('/').Last()), Content.Res.Resources.Resolve(Attr("title")));
                if (Attr("icon") != null)
                {
                    item.SetIconName(Attr("icon").Split('/').Last());
                }
                if (Attr("visible") == "false")
                {
                    item.SetVisible(false);
                }
                var actionView = Attr("actionViewClass");
                // Only an action view class ending in SearchView gets a view; any other
                // actionViewClass is ignored, and the item's ActionView stays null.
                if (actionView != null && actionView.EndsWith("SearchView"))
                {
                    item.ActionView = new Support.V7.Widget.SearchView(_context);
                }
                ((Menu)menu).Add(item);
            }
        }
    }
}
