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

        /// <summary>
        /// A null key throws here, though Android's Bundle accepts one.
        /// </summary>
        public void PutString(string key, string value) => _values[key] = value;

        public void PutBoolean(string key, bool value) => _values[key] = value;

        public string GetString(string key) => _values.TryGetValue(key, out var v) ? v as string : null;

        public bool GetBoolean(string key, bool defaultValue = false) => _values.TryGetValue(key, out var v) && v is bool b ? b : defaultValue;
    }
}
