// Stand-in for android.app.Application: the process-wide context and the UI loop's context.
using System;
using System.Threading;

namespace Android.App
{
    /// <summary>Stand-in for android.app.Application.</summary>
    public class Application : Content.ContextWrapper
    {
        static Content.Context _context;

        /// <summary>The application context.</summary>
        public static Content.Context Context
        {
            get { return _context; }
            internal set { _context = value; }
        }

        /// <summary>The UI loop's context: Post runs work on the UI thread.</summary>
        public static SynchronizationContext SynchronizationContext => StandIn.Loop;

        internal static void ResetStatics()
        {
            _context = null;
        }
    }
}
