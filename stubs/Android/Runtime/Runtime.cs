// Stand-in for Xamarin's Android.Runtime and Java.Interop helpers.
using System;

namespace Android.Runtime
{
    /// <summary>Marks the app's generated Resource class (Xamarin's shape).</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }

        public bool IsApplication { get; set; }
    }

    /// <summary>Stand-in for Xamarin's Register attribute (no effect here).</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>Stand-in of Xamarin's IJavaObject.</summary>
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }
}

namespace Java.Interop
{
    /// <summary>Stand-in of Java.Interop's cast helpers: a plain managed cast.</summary>
    public static class JavaObjectExtensions
    {
        public static T JavaCast<T>(this Android.Runtime.IJavaObject instance) where T : class => instance as T;
    }

}

namespace Android.Runtime
{
    /// <summary>Stand-in for Xamarin's GeneratedEnum marker (no effect here).</summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}
