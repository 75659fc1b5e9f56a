// Stand-in for Xamarin's Java.Lang and Java.Interop types: plain managed objects, no JNI.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Java.Lang
{
    /// <summary>Stand-in base of every Java-bound object.</summary>
    public class Object : IDisposable
    {
        static long _nextHandle;
        IntPtr _handle = new IntPtr(System.Threading.Interlocked.Increment(ref _nextHandle));

        public IntPtr Handle => _handle;

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public virtual string ToString(string format) => ToString();

        public static implicit operator Object(string value) => value == null ? null : new String(value);

        public static explicit operator string(Object value) => value?.ToString();

        public static implicit operator Object(int value) => new Integer(value);
    }

    /// <summary>Stand-in for java.lang.CharSequence.</summary>
    public interface ICharSequence : IEnumerable<char>
    {
        int Length();
        char CharAt(int index);
        string ToString();
    }

    /// <summary>Stand-in for java.lang.String.</summary>
    public class String : Object, ICharSequence
    {
        readonly string _value;

        public String(string value)
        {
            _value = value ?? "";
        }

        public int Length() => _value.Length;

        public char CharAt(int index) => _value[index];

        public IEnumerator<char> GetEnumerator() => _value.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _value.GetEnumerator();

        public override string ToString() => _value;

        public override bool Equals(object obj) => obj is String s ? s._value == _value : obj is string t && t == _value;

        public override int GetHashCode() => _value.GetHashCode();
    }

    /// <summary>Stand-in for java.lang.Integer.</summary>
    public class Integer : Object
    {
        public Integer(int value)
        {
            IntValue = value;
        }

        public int IntValue { get; }

        public override string ToString() => IntValue.ToString();

        public override bool Equals(object obj) => obj is Integer i && i.IntValue == IntValue;

        public override int GetHashCode() => IntValue;
    }

    /// <summary>Stand-in for java.lang.Exception.</summary>
    public class Exception : System.Exception
    {
        public Exception()
        {
        }

        public Exception(string message) : base(message)
        {
        }
    }
}
