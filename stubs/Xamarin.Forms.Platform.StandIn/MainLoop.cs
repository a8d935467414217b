// Stand-in for the Android main (UI) thread that the Xamarin.Forms Android platform runs the app
// on. Part of the stand-in platform; see StandInPlatform.cs.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Xamarin.Forms.Platform.StandIn
{
    /// <summary>
    /// One thread that runs posted work in order, with its own SynchronizationContext, so the app's
    /// await continuations and BeginInvokeOnMainThread work run on it as on a phone's main thread.
    /// After each piece of work the screen is brought up to date (pages coming into / leaving view).
    /// </summary>
    internal static class MainLoop
    {
        static readonly object queueLock = new object();
        static readonly Queue<KeyValuePair<SendOrPostCallback, object>> queue = new Queue<KeyValuePair<SendOrPostCallback, object>>();
        static Thread thread;
        static bool busy;
        static int operations;

        public static Action AfterEachItem;

        public static bool IsMainThread => Thread.CurrentThread == thread;

        /// <summary>Nothing queued, nothing running, and no async void work of the app awaiting.</summary>
        public static bool IsQuiet(bool ignoreOperations)
        {
            lock (queueLock)
            {
                return queue.Count == 0 && !busy && (ignoreOperations || Volatile.Read(ref operations) == 0);
            }
        }

        public static void Start()
        {
            lock (queueLock)
            {
                if (thread != null)
                {
                    return;
                }
                thread = new Thread(Run) { Name = "main", IsBackground = true };
                thread.Start();
            }
        }

        public static void Post(SendOrPostCallback callback, object state)
        {
            lock (queueLock)
            {
                queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(callback, state));
                Monitor.PulseAll(queueLock);
            }
        }

        static void Run()
        {
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
            while (true)
            {
                KeyValuePair<SendOrPostCallback, object> item;
                lock (queueLock)
                {
                    while (queue.Count == 0)
                    {
                        Monitor.Wait(queueLock);
                    }
                    item = queue.Dequeue();
                    busy = true;
                }
                try
                {
                    item.Key(item.Value);
                }
                catch (Exception ex)
                {
                    StandInPlatform.ReportUnhandled(ex);
                }
                try
                {
                    AfterEachItem?.Invoke();
                }
                catch (Exception ex)
                {
                    StandInPlatform.ReportUnhandled(ex);
                }
                lock (queueLock)
                {
                    busy = false;
                }
            }
        }

        sealed class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainLoop.Post(d, state);

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread)
                {
                    d(state);
                    return;
                }
                StandInPlatform.Invoke(() => d(state));
            }

            // async void methods (the app's commands, OnStart) count as work in progress until they end.
            public override void OperationStarted() => Interlocked.Increment(ref operations);

            public override void OperationCompleted() => Interlocked.Decrement(ref operations);

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
