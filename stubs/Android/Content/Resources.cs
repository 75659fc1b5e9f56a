// Stand-in for Android.Content.Res: the app's resources found through its Resource class, and assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;

namespace Android.Content.Res
{
    /// <summary>Stand-in for android.content.res.Resources: maps ids to names and reads values.</summary>
    public class Resources : Java.Lang.Object
    {
        static Resources _instance;
        static Dictionary<int, Tuple<string, string>> _names;
        static Dictionary<string, int> _ids;
        static Dictionary<string, string> _values;
        public static Resources Instance => _instance ?? (_instance = new Resources());

        internal static void Reset()
        {
            _instance = null;
            _names = null;
            _ids = null;
            _values = null;
        }

        public Util.DisplayMetrics DisplayMetrics { get; } = new Util.DisplayMetrics();

        static void Load()
        {
            if (_names != null)
            {
                return;
            }
            var names = new Dictionary<int, Tuple<string, string>>();
            var ids = new Dictionary<string, int>();
            void AddClass(Type root, bool framework)
            {
                foreach (var nested in root.GetNestedTypes())
                {
                    foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int) && (f.IsLiteral || f.IsInitOnly || f.IsStatic)))
                    {
                        var value = (int)f.GetValue(null);
                        var kind = nested.Name.ToLowerInvariant();
                        var name = framework ? FrameworkName(f.Name) : f.Name;
                        if (!names.ContainsKey(value))
                        {
                            names[value] = Tuple.Create(kind, name);
                        }
                        ids[kind + "/" + name] = value;
                    }
                }
            }
            AddClass(typeof(Android.Resource), true);
            var attr = StandIn.AppAssembly?.GetCustomAttributes<Runtime.ResourceDesignerAttribute>().FirstOrDefault();
            var type = attr == null ? null : StandIn.AppAssembly.GetType(attr.FullName);
            if (type != null)
            {
                AddClass(type, false);
            }
            _names = names;
            _ids = ids;
            _values = new Dictionary<string, string>();
            var dir = Path.Combine(StandIn.AppDir ?? ".", "Resources", "values");
            if (Directory.Exists(dir))
            {
                foreach (var file in Directory.GetFiles(dir, "*.xml"))
                {
                    foreach (var e in XDocument.Load(file).Root.Elements())
                    {
                        var name = (string)e.Attribute("name");
                        if (name != null && e.Name.LocalName != "style")
                        {
                            _values[e.Name.LocalName + "/" + name] = e.Name.LocalName == "string-array" ? string.Join("\n", e.Elements().Select(i => i.Value.Trim())) : e.Value.Trim();
                        }
                    }
                }
            }
        }

        /// <summary>android:drawable/btn_star from Xamarin's ButtonStar.</summary>
        static string FrameworkName(string pascal)
        {
            switch (pascal)
            {
                case "SimpleListItem1": return "simple_list_item_1";
                case "SimpleSpinnerDropDownItem": return "simple_spinner_dropdown_item";
                case "Text1": return "text1";
                case "ButtonStar": return "btn_star";
                case "ButtonStarBigOn": return "btn_star_big_on";
                case "ButtonStarBigOff": return "btn_star_big_off";
                case "StarBigOn": return "star_big_on";
                case "StarBigOff": return "star_big_off";
                case "IcDelete": return "ic_delete";
                default: return pascal;
            }
        }

        /// <summary>The kind and name of a resource id ("layout", "About_Fragment"), or null.</summary>
        internal static Tuple<string, string> NameOf(int id)
        {
            Load();
            return _names.TryGetValue(id, out var n) ? n : null;
        }

        /// <summary>
        /// An unknown nonzero id gives its hex text, and id 0 gives null. Android's
        /// getResourceEntryName throws NotFoundException in both cases.
        /// </summary>
        internal static string EntryName(int id) => NameOf(id)?.Item2 ?? (id == 0 ? null : "0x" + id.ToString("x"));

        /// <summary>The id of a resource by kind and name, or 0.</summary>
        internal static int IdOf(string kind, string name)
        {
            Load();
            return _ids.TryGetValue(kind + "/" + name, out var id) ? id : 0;
        }

        /// <summary>The app's name for a view id, by case-insensitive match (the host's targets).</summary>
        internal static int FindId(string name)
        {
            Load();
            var id = IdOf("id", name);
            if (id != 0)
            {
                return id;
            }
            var match = _ids.FirstOrDefault(kv => kv.Key.StartsWith("id/") && string.Equals(kv.Key.Substring(3), name, StringComparison.OrdinalIgnoreCase));
            return match.Value;
        }

        internal static string Value(string kind, string name)
        {
            Load();
            return _values.TryGetValue(kind + "/" + name, out var v) ? v : null;
        }

        /// <summary>Resolves "@string/x", "@color/x" references; plain text is returned as it is.</summary>
        internal static string Resolve(string text)
        {
            if (text == null || !text.StartsWith("@") || !text.Contains("/"))
            {
                return text;
            }
            var parts = text.Substring(1).Replace("+", "").Split('/');
            var v = Value(parts[0], parts[1]);
            return v != null && v != text ? Resolve(v) : v ?? text;
        }

        internal static int ColorValue(int id)
        {
            var n = NameOf(id);
            var text = n == null ? null : Resolve(Value("color", n.Item2));
            // A color that is not found gives 0 here, where Android's getColor throws
            // NotFoundException.
            return text == null ? 0 : Graphics.Color.ParseColor(text).ToArgb();
        }
    }

    /// <summary>Stand-in for android.content.res.AssetManager: reads the app's Assets folder.</summary>
    public class AssetManager : Java.Lang.Object
    {
        public static AssetManager Instance { get; } = new AssetManager();

        public Stream Open(string fileName) => File.OpenRead(Path.Combine(StandIn.AppDir ?? ".", "Assets", fileName));
    }
}

namespace Android.Util
{
    /// <summary>Stand-in for android.util.DisplayMetrics (a phone's).</summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// These are fixed values for one phone screen, not read from the running device as on
        /// Android.
        /// </summary>
        public float Density { get; set; } = 2.625f;

        public int WidthPixels { get; set; } = 1080;

        public int HeightPixels { get; set; } = 1920;
    }
}

namespace Android
{
    /// <summary>Framework resources (Android's real values).</summary>
    public sealed partial class Resource
    {
        public sealed class Layout
        {
            public const int SimpleListItem1 = 17367043;
            public const int SimpleSpinnerDropDownItem = 17367049;
        }

        public sealed class Id
        {
            public const int Text1 = 16908308;
        }

        public sealed class Drawable
        {
            public const int ButtonStar = 17301514;
            public const int ButtonStarBigOff = 17301515;
            public const int ButtonStarBigOn = 17301516;
            public const int IcDelete = 17301533;
            public const int StarBigOn = 17301618;
            public const int StarBigOff = 17301619;
        }
    }

    /// <summary>Stand-in of the manifest's permission names.</summary>
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
        }
    }
}
