// Stand-in for Play services' task API (Android.Gms.Tasks): listeners run on the UI loop.
using System;
using System.Collections.Generic;

namespace Android.Gms.Tasks
{
    /// <summary>Stand-in for com.google.android.gms.tasks.OnSuccessListener.</summary>
    public interface IOnSuccessListener
    {
        void OnSuccess(Java.Lang.Object result);
    }

    /// <summary>Stand-in for com.google.android.gms.tasks.OnFailureListener.</summary>
    public interface IOnFailureListener
    {
        void OnFailure(Java.Lang.Exception e);
    }

    /// <summary>Stand-in for com.google.android.gms.tasks.OnCanceledListener.</summary>
    public interface IOnCanceledListener
    {
        void OnCanceled();
    }

    /// <summary>Stand-in for a Play services task: completes once, then runs its listeners on the UI thread.</summary>
    public class Task : Java.Lang.Object
    {
        readonly object _lock = new object();
        readonly List<Action> _listeners = new List<Action>();
        bool _complete;
        Java.Lang.Object _result;
        Java.Lang.Exception _exception;
        bool _canceled;

        internal Task()
        {
        }

        public Task AddOnSuccessListener(IOnSuccessListener listener) => Listen(() =>
        {
            if (!_canceled && _exception == null)
            {
                listener.OnSuccess(_result);
            }
        });

        public Task AddOnFailureListener(IOnFailureListener listener) => Listen(() =>
        {
            if (_exception != null)
            {
                listener.OnFailure(_exception);
            }
        });

        public Task AddOnCanceledListener(IOnCanceledListener listener) => Listen(() =>
        {
            if (_canceled)
            {
                listener.OnCanceled();
            }
        });

        Task Listen(Action listener)
        {
            lock (_lock)
            {
                if (!_complete)
                {
                    _listeners.Add(listener);
                    return this;
                }
            }
            // When the application has no SynchronizationContext, UiThread.Post runs the listener
            // at once on the calling thread, unlike Play services, which always delivers listeners
            // added without an executor on the main thread.
            UiThread.Post(listener);
            return this;
        }

        internal bool TrySetResult(Java.Lang.Object result) => TryComplete(() => _result = result);

        internal bool TrySetException(Java.Lang.Exception exception) => TryComplete(() => _exception = exception);

        internal bool TrySetCanceled() => TryComplete(() => _canceled = true);

        bool TryComplete(Action set)
        {
            List<Action> listeners;
            lock (_lock)
            {
                if (_complete)
                {
                    return false;
                }
                set();
                _complete = true;
                listeners = new List<Action>(_listeners);
                _listeners.Clear();
            }
            foreach (var listener in listeners)
            {
                UiThread.Post(listener);
            }
            return true;
        }
    }

    /// <summary>Stand-in for com.google.android.gms.tasks.CancellationTokenSource.</summary>
    public class CancellationTokenSource : Java.Lang.Object
    {
        public CancellationTokenSource()
        {
            Token = new CancellationToken();
        }

        public CancellationToken Token { get; }

        public void Cancel() => Token.Cancel();
    }

    /// <summary>Stand-in for com.google.android.gms.tasks.CancellationToken.</summary>
    public class CancellationToken : Java.Lang.Object
    {
        readonly List<Action> _callbacks = new List<Action>();

        internal CancellationToken()
        {
        }

        internal bool IsCancellationRequested { get; private set; }

        internal void Register(Action callback)
        {
            lock (_callbacks)
            {
                if (!IsCancellationRequested)
                {
                    _callbacks.Add(callback);
                    return;
                }
            }
            callback();
        }

        internal void Cancel()
        {
            List<Action> callbacks;
            lock (_callbacks)
            {
                if (IsCancellationRequested)
                {
                    return;
                }
                IsCancellationRequested = true;
                callbacks = new List<Action>(_callbacks);
                _callbacks.Clear();
            }
            callbacks.ForEach(c => c());
        }
    }

    /// <summary>Stand-in for the Tasks utility class; the app only imports its static members.</summary>
    public static class Tasks
    {
    }

    /// <summary>Runs Play services callbacks on the UI loop, as the real library delivers them.</summary>
    internal static class UiThread
    {
        public static void Post(Action action)
        {
            var context = Android.App.Application.SynchronizationContext;
            if (context == null)
            {
                action();
                return;
            }
            context.Post(_ => action(), null);
        }

        /// <summary>Runs a function on the UI thread and waits for its result.</summary>
        public static T Invoke<T>(Func<T> function)
        {
            var context = Android.App.Application.SynchronizationContext;
            if (context == null || context == System.Threading.SynchronizationContext.Current)
            {
                return function();
            }
            var result = default(T);
            System.Exception error = null;
            context.Send(_ =>
            {
                try
                {
                    result = function();
                }
                catch (System.Exception e)
                {
                    error = e;
                }
            }, null);
            if (error != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            }
            return result;
        }
    }
}
