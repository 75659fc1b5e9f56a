// Stand-in namespaces the app's files import without using a member of them.
namespace Android.Provider
{
    /// <summary>Stand-in for android.provider.Settings (imported by the app, nothing called).</summary>
    public static class Settings
    {
    }
}

namespace Android.Telephony
{
    /// <summary>Stand-in for android.telephony.TelephonyManager (imported by the app, nothing called).</summary>
    public sealed class TelephonyManager : Java.Lang.Object
    {
    }
}

namespace Android.Graphics.Fonts
{
    /// <summary>Stand-in for android.graphics.fonts.FontStyle (imported by the app, nothing called).</summary>
    public sealed class FontStyle : Java.Lang.Object
    {
    }
}
