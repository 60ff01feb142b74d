// Host part of the Android stand-in (no Android type): the app's main thread, as Android's main
// Looper is. One queue of actions and timers that Device.BeginInvokeOnMainThread, Device.StartTimer,
// the Forms ticker and the awaits of the app's code (through this SynchronizationContext) post to;
// the host runs it on the thread that called Prepare.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Stubs.Android
{
    public sealed class MainLooper : SynchronizationContext
    {
        private readonly object _lock = new object();
        private readonly Queue<Action> _actions = new Queue<Action>();
        private readonly List<(DateTime Due, TimeSpan Interval, Func<bool> Tick)> _timers = new List<(DateTime, TimeSpan, Func<bool>)>();
        private readonly AutoResetEvent _signal = new AutoResetEvent(false);
        private int _operations;

        private MainLooper(Thread thread) { Thread = thread; }

        /// <summary>The main looper, made by Prepare (Forms.Init prepares one on its thread if none exists).</summary>
        public static MainLooper Current { get; private set; }

        public Thread Thread { get; }

        public bool IsMainThread => Thread.CurrentThread == Thread;

        /// <summary>Async void methods started on the main thread that have not finished yet.</summary>
        public int PendingOperations => Volatile.Read(ref _operations);

        /// <summary>Exceptions the main thread's actions threw (an app on a phone would crash with them).</summary>
        public List<Exception> Crashes { get; } = new List<Exception>();

        /// <summary>Makes the calling thread the main thread and its SynchronizationContext this looper.</summary>
        public static MainLooper Prepare()
        {
            Current = new MainLooper(Thread.CurrentThread);
            SetSynchronizationContext(Current);
            return Current;
        }

        public void Post(Action action)
        {
            lock (_lock) _actions.Enqueue(action);
            _signal.Set();
        }

        /// <summary>Runs tick after interval, and again every interval while it returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> tick)
        {
            lock (_lock) _timers.Add((DateTime.UtcNow + interval, interval, tick));
            _signal.Set();
        }

        /// <summary>Runs the queued actions and the due timers on this (the main) thread; returns how many ran.</summary>
        public int RunPending()
        {
            int ran = 0;
            while (true)
            {
                Action action = null;
                lock (_lock)
                {
                    if (_actions.Count > 0) action = _actions.Dequeue();
                    else
                    {
                        var now = DateTime.UtcNow;
                        int index = _timers.FindIndex(t => t.Due <= now);
                        if (index >= 0)
                        {
                            var timer = _timers[index];
                            _timers.RemoveAt(index);
                            action = () =>
                            {
                                if (timer.Tick()) StartTimer(timer.Interval, timer.Tick);
                            };
                        }
                    }
                }
                if (action == null) return ran;
                ran++;
                try { action(); }
                catch (Exception ex) { lock (Crashes) Crashes.Add(ex); }
            }
        }

        /// <summary>Waits until something is posted, a timer falls due or the time is up.</summary>
        public void WaitForWork(TimeSpan max)
        {
            TimeSpan wait = max;
            lock (_lock)
            {
                if (_actions.Count > 0) return;
                foreach (var timer in _timers)
                {
                    var left = timer.Due - DateTime.UtcNow;
                    if (left < wait) wait = left < TimeSpan.Zero ? TimeSpan.Zero : left;
                }
            }
            if (wait > TimeSpan.Zero) _signal.WaitOne(wait);
        }

        #region SynchronizationContext

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsMainThread) { d(state); return; }
            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                Post(() => { try { d(state); } catch (Exception ex) { error = ex; } finally { done.Set(); } });
                done.Wait();
                if (error != null) throw error;
            }
        }

        public override void OperationStarted() => Interlocked.Increment(ref _operations);

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref _operations);
            _signal.Set();
        }

        public override SynchronizationContext CreateCopy() => this;

        #endregion
    }
}
