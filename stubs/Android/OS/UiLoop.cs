// Stand-in for Android's main looper: one UI thread running posted and delayed work in order.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace Android.OS
{
    /// <summary>The UI thread's message loop and its SynchronizationContext.</summary>
    internal sealed class UiLoop : SynchronizationContext
    {
        readonly object _lock = new object();
        readonly List<Item> _queue = new List<Item>();
        readonly Stopwatch _clock = Stopwatch.StartNew();
        readonly Thread _thread;
        long _seq;
        long _lastBusy;
        bool _running;
        bool _stopped;

        struct Item
        {
            public long Due;
            public long Seq;
            public SendOrPostCallback Callback;
            public object State;
            public object Token;
        }

        public UiLoop()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "UI" };
            _thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == _thread;

        long Now => _clock.ElapsedMilliseconds;

        public override void Post(SendOrPostCallback d, object state) => Enqueue(d, state, 0, null);

        void Enqueue(SendOrPostCallback d, object state, long delay, object token)
        {
            lock (_lock)
            {
                if (_stopped)
                {
                    // Work posted after Stop is dropped with no sign to the caller, whereas
                    // Android's Handler.post reports this by returning false.
                    return;
                }
                _queue.Add(new Item { Due = Now + delay, Seq = ++_seq, Callback = d, State = state, Token = token });
                Monitor.PulseAll(_lock);
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent)
            {
                d(state);
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try
                    {
                        d(state);
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                }, null);
                while (!done.Wait(100))
                {
                    // If the loop stops before the posted work runs, Send returns without having
                    // run it and without an error, unlike the base SynchronizationContext.Send,
                    // which always runs the delegate.
                    if (_stopped)
                    {
                        return;
                    }
                }
            }
            if (error != null)
            {
                throw new TargetInvocationException(error);
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs an action on the UI thread and waits for it; exceptions come back to the caller.</summary>
        public void Invoke(Action action)
        {
            if (IsCurrent)
            {
                action();
                return;
            }
            try
            {
                Send(_ => action(), null);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        /// <summary>Waits until nothing ran for <paramref name="quietMs"/> and nothing is due within it.</summary>
        public void WaitIdle(int quietMs, int capMs)
        {
            var start = Now;
            while (Now - start < capMs)
            {
                lock (_lock)
                {
                    var now = Now;
                    var dueSoon = false;
                    foreach (var i in _queue)
                    {
                        if (i.Due <= now + quietMs)
                        {
                            dueSoon = true;
                            break;
                        }
                    }
                    if (!_running && !dueSoon && now - _lastBusy >= quietMs)
                    {
                        return;
                    }
                }
                Thread.Sleep(10);
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                _stopped = true;
                _queue.Clear();
                Monitor.PulseAll(_lock);
            }
            if (!IsCurrent)
            {
                _thread.Join(2000);
            }
        }

        void Run()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                Item item;
                lock (_lock)
                {
                    while (true)
                    {
                        if (_stopped)
                        {
                            return;
                        }
                        var best = -1;
                        for (var i = 0; i < _queue.Count; i++)
                        {
                            if (best < 0 || _queue[i].Due < _queue[best].Due || (_queue[i].Due == _queue[best].Due && _queue[i].Seq < _queue[best].Seq))
                            {
                                best = i;
                            }
                        }
                        var now = Now;
                        if (best >= 0 && _queue[best].Due <= now)
                        {
                            item = _queue[best];
                            _queue.RemoveAt(best);
                            _running = true;
                            break;
                        }
                        Monitor.Wait(_lock, best < 0 ? 1000 : (int)Math.Max(1, _queue[best].Due - now));
                    }
                }
                try
                {
                    item.Callback(item.State);
                }
                catch (Exception e)
                {
                    // An exception from posted work is logged and handed to the
                    // unhandled-exception handlers, and then the loop goes on with the next item;
                    // on Android an uncaught exception on the main thread ends the process.
                    RaiseUnhandled(e);
                }
                finally
                {
                    lock (_lock)
                    {
                        _running = false;
                        _lastBusy = Now;
                    }
                }
            }
        }

        /// <summary>Raises AppDomain.UnhandledException's handlers, as Xamarin does before the process dies.</summary>
        internal static void RaiseUnhandled(Exception e)
        {
            Console.Error.WriteLine("[UI] unhandled exception: " + e);
            var field = typeof(AppDomain).GetField("UnhandledException", BindingFlags.Instance | BindingFlags.NonPublic)
                ?? typeof(AppDomain).GetField("_unhandledException", BindingFlags.Instance | BindingFlags.NonPublic);
            if (field?.GetValue(AppDomain.CurrentDomain) is UnhandledExceptionEventHandler handler)
            {
                foreach (UnhandledExceptionEventHandler h in handler.GetInvocationList())
                {
                    try
                    {
                        h(AppDomain.CurrentDomain, new UnhandledExceptionEventArgs(e, false));
                    }
                    catch (Exception inner)
                    {
                        Console.Error.WriteLine("[UI] handler failed: " + inner);
                    }
                }
            }
        }
    }
}
