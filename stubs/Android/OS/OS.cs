// Stand-in for Android.OS: Bundle.
using System;
using System.Collections.Generic;

namespace Android.OS
{
    /// <summary>Stand-in for android.os.Bundle: a string-keyed map of values.</summary>
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Bundle()
        {
        }

        public void PutString(string key, string value) => _values[key] = value;

        public void PutInt(string key, int value) => _values[key] = value;

        public void PutLong(string key, long value) => _values[key] = value;

        public void PutBoolean(string key, bool value) => _values[key] = value;

        public void PutDouble(string key, double value) => _values[key] = value;

        public void PutStringArrayList(string key, IList<string> value) => _values[key] = value;

        public string GetString(string key) => _values.TryGetValue(key, out var v) ? v as string : null;

        public string GetString(string key, string defaultValue) => _values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

        public int GetInt(string key, int defaultValue = 0) => _values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;

        public long GetLong(string key, long defaultValue = 0) => _values.TryGetValue(key, out var v) && v is long l ? l : defaultValue;

        public bool GetBoolean(string key, bool defaultValue = false) => _values.TryGetValue(key, out var v) && v is bool b ? b : defaultValue;

        public double GetDouble(string key, double defaultValue = 0) => _values.TryGetValue(key, out var v) && v is double d ? d : defaultValue;

        public IList<string> GetStringArrayList(string key) => _values.TryGetValue(key, out var v) ? v as IList<string> : null;

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        public void PutAll(Bundle other)
        {
            foreach (var kv in other._values)
            {
                _values[kv.Key] = kv.Value;
            }
        }

        public ICollection<string> KeySet() => _values.Keys;
    }
}
