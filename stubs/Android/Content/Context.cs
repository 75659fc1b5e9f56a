// Stand-in for Android.Content: Context, ContextWrapper, Intent, shared preferences.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;

namespace Android.Content
{
    /// <summary>Stand-in for android.content.Context.</summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string LocationService = "location";

        public virtual Res.Resources Resources => Res.Resources.Instance;

        public virtual Res.AssetManager Assets => Res.AssetManager.Instance;

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            lock (StandIn.Prefs)
            {
                if (!StandIn.Prefs.TryGetValue(name, out var prefs))
                {
                    prefs = new SharedPreferences(Path.Combine(StandIn.DataDir, "shared_prefs", name + ".xml"));
                    StandIn.Prefs[name] = prefs;
                }
                return prefs;
            }
        }

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            // Only "location" is served, with a new LocationManager on each call. Any other
            // service name gives null here, where Android returns its system services.
            return name == LocationService ? new Locations.LocationManager() : null;
        }

        public virtual void StartActivity(Intent intent) => Activity.Launch(intent);
    }

    /// <summary>Stand-in for android.content.ContextWrapper.</summary>
    public class ContextWrapper : Context
    {
    }

    /// <summary>Stand-in of the file modes of GetSharedPreferences.</summary>
    public enum FileCreationMode
    {
        Private = 0
    }

    /// <summary>Stand-in for android.content.Intent.</summary>
    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(Context context, Type type)
        {
            ComponentType = type;
        }

        public Intent(string action, Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Type ComponentType { get; }

        public string Action { get; }

        public Net.Uri Data { get; }
    }

    /// <summary>Stand-in for android.content.SharedPreferences.</summary>
    public interface ISharedPreferences
    {
        ISharedPreferencesEditor Edit();
        string GetString(string key, string defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        bool GetBoolean(string key, bool defValue);
    }

    /// <summary>Stand-in for android.content.SharedPreferences.Editor.</summary>
    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        bool Commit();
        void Apply();
    }

    /// <summary>One preferences file in the app's data folder (Android's XML shape).</summary>
    internal sealed class SharedPreferences : ISharedPreferences
    {
        readonly string _path;
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public SharedPreferences(string path)
        {
            _path = path;
            if (!File.Exists(path))
            {
                return;
            }
            foreach (var e in XDocument.Load(path).Root.Elements())
            {
                var key = (string)e.Attribute("name");
                var value = (string)e.Attribute("value");
                switch (e.Name.LocalName)
                {
                    case "string": _values[key] = e.Value; break;
                    case "int": _values[key] = int.Parse(value); break;
                    case "long": _values[key] = long.Parse(value); break;
                    case "boolean": _values[key] = bool.Parse(value); break;
                    case "float": _values[key] = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); break;
                }
            }
        }

        T Get<T>(string key, T defValue)
        {
            lock (_values)
            {
                // A stored value of another type gives the default here, where Android's getters
                // throw a ClassCastException.
                return _values.TryGetValue(key, out var v) && v is T t ? t : defValue;
            }
        }

        public string GetString(string key, string defValue) => Get(key, defValue);

        public int GetInt(string key, int defValue) => Get(key, defValue);

        public long GetLong(string key, long defValue) => Get(key, defValue);

        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);

        public ISharedPreferencesEditor Edit() => new Editor(this);

        void Save(Dictionary<string, object> changes, HashSet<string> removed, bool clear)
        {
            lock (_values)
            {
                if (clear)
                {
                    _values.Clear();
                }
                foreach (var k in removed)
                {
                    _values.Remove(k);
                }
                foreach (var kv in changes)
                {
                    _values[kv.Key] = kv.Value;
                }
                var root = new XElement("map", _values.Select(kv =>
                {
                    switch (kv.Value)
                    {
                        case string s: return new XElement("string", new XAttribute("name", kv.Key), s);
                        case int i: return new XElement("int", new XAttribute("name", kv.Key), new XAttribute("value", i));
                        case long l: return new XElement("long", new XAttribute("name", kv.Key), new XAttribute("value", l));
                        case bool b: return new XElement("boolean", new XAttribute("name", kv.Key), new XAttribute("value", b ? "true" : "false"));
                        default: return new XElement("float", new XAttribute("name", kv.Key), new XAttribute("value", ((float)kv.Value).ToString(System.Globalization.CultureInfo.InvariantCulture)));
                    }
                }));
                Directory.CreateDirectory(Path.GetDirectoryName(_path));
                new XDocument(root).Save(_path);
            }
        }

        sealed class Editor : ISharedPreferencesEditor
        {
            readonly SharedPreferences _owner;
            readonly Dictionary<string, object> _changes = new Dictionary<string, object>();
            readonly HashSet<string> _removed = new HashSet<string>();
            bool _clear;

            public Editor(SharedPreferences owner)
            {
                _owner = owner;
            }

            ISharedPreferencesEditor Put(string key, object value)
            {
                if (value == null)
                {
                    return Remove(key);
                }
                _changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);

            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);

            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);

            public ISharedPreferencesEditor Remove(string key)
            {
                _changes.Remove(key);
                _removed.Add(key);
                return this;
            }

            /// <summary>
            /// Always returns true. A failed write throws from Save, where Android's commit returns
            /// false.
            /// </summary>
            public bool Commit()
            {
                _owner.Save(_changes, _removed, _clear);
                return true;
            }

            /// <summary>
            /// Writes the file at once through Commit. Android's apply updates memory at once and
            /// writes to disk in the background.
            /// </summary>
            public void Apply() => Commit();
        }
    }
}

namespace Android.Content.PM
{
    /// <summary>Stand-in of the permission check results.</summary>
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    /// <summary>Stand-in of the activity orientations.</summary>
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }
}

namespace Android.Net
{
    /// <summary>Stand-in for android.net.Uri.</summary>
    public class Uri : Java.Lang.Object
    {
        readonly string _text;

        Uri(string text)
        {
            _text = text;
        }

        public static Uri Parse(string text) => new Uri(text);

        public override string ToString() => _text;
    }
}
