// Stand-in runtime state shared by the Android stand-in and its host: loop, app files, device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Android.OS;

[assembly: InternalsVisibleTo("AndroidHost")]

namespace Android.App
{
    /// <summary>Process-wide state of the stand-in; Reset puts it back as a fresh process has it.</summary>
    internal static class StandIn
    {
        public static UiLoop Loop;
        public static Assembly AppAssembly;
        public static string AppDir;
        public static string DataDir;
        public static readonly List<Activity> Activities = new List<Activity>();
        public static readonly Dictionary<string, Content.ISharedPreferences> Prefs = new Dictionary<string, Content.ISharedPreferences>();
        public static readonly HashSet<string> Granted = new HashSet<string>();
        public static readonly List<string> ManifestPermissions = new List<string>();
        public static readonly List<Dialog> Dialogs = new List<Dialog>();
        public static string LastToast;
        public static Locations.Location LastLocation;

        public static Activity Top => Activities.Count > 0 ? Activities[Activities.Count - 1] : null;

        /// <summary>Posts work to the UI loop (runs nowhere once stopped).</summary>
        public static void Post(Action action) => Loop?.Post(_ => action(), null);

        public static void Reset()
        {
            Loop = null;
            AppAssembly = null;
            AppDir = null;
            DataDir = null;
            Activities.Clear();
            Prefs.Clear();
            Granted.Clear();
            ManifestPermissions.Clear();
            Dialogs.Clear();
            LastToast = null;
            LastLocation = null;
            Content.Res.Resources.Reset();
            Application.ResetStatics();
        }
    }
}
