// Stand-in for Xamarin's Java.Lang and Java.Interop types: plain managed objects, no JNI.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Java.Lang
{
    /// <summary>Stand-in base of every Java-bound object.</summary>
    public class Object : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Frees nothing in this stub, whereas Xamarin's Dispose releases the object's Java peer
        /// reference.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public static implicit operator Object(string value) => value == null ? null : new String(value);
    }

    /// <summary>Stand-in for java.lang.CharSequence.</summary>
    public interface ICharSequence : IEnumerable<char>
    {
        int Length();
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

        public IEnumerator<char> GetEnumerator() => _value.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _value.GetEnumerator();

        public override string ToString() => _value;

        public override bool Equals(object obj) => obj is String s ? s._value == _value : obj is string t && t == _value;

        public override int GetHashCode() => _value.GetHashCode();
    }

    /// <summary>Stand-in for java.lang.Exception.</summary>
    public class Exception : System.Exception
    {
        public Exception(string message) : base(message)
        {
        }
    }

    /// <summary>Stand-in for java.lang.SecurityException.</summary>
    public class SecurityException : Exception
    {
        public SecurityException(string message) : base(message)
        {
        }
    }
}
