// Stand-in for the phone's main (UI) thread: one thread with a queue of work, and the
// SynchronizationContext that async code on it continues through. Shared by the Android and
// Xamarin.Forms stand-ins and by the launcher.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Stubs
{
    public static class UiThread
    {
        static BlockingCollection<Action> queue;
        static Thread thread;
        static int busy;
        static long lastWork;

        /// <summary>Exceptions thrown by work on the UI thread (on a phone each is a crash).</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        public static bool IsCurrent => Thread.CurrentThread == thread;

        public static void Start()
        {
            if (thread != null)
                return;
            queue = new BlockingCollection<Action>();
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiSynchronizationContext());
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    lock (Errors)
                        Errors.Add(e);
                    DeviceLog.Print("[crash] " + e);
                }
                finally
                {
                    Interlocked.Decrement(ref busy);
                    Interlocked.Exchange(ref lastWork, Environment.TickCount64);
                }
            }
        }

        public static void Post(Action action)
        {
            Start();
            Interlocked.Increment(ref busy);
            queue.Add(action);
        }

        /// <summary>Runs action on the UI thread and waits for it.</summary>
        public static void Invoke(Action action)
        {
            if (IsCurrent)
            {
                action();
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                Post(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
                if (error != null)
                    throw new InvalidOperationException("UI thread work failed", error);
            }
        }

        /// <summary>
        /// Waits until the queue has been empty for quietMs (work still arriving from timers or
        /// network continuations restarts the wait), or until timeoutMs has passed.
        /// </summary>
        public static void WaitIdle(int quietMs = 300, int timeoutMs = 15000)
        {
            var end = Environment.TickCount64 + timeoutMs;
            while (Environment.TickCount64 < end)
            {
                if (Volatile.Read(ref busy) == 0 && Environment.TickCount64 - Interlocked.Read(ref lastWork) >= quietMs)
                    return;
                Thread.Sleep(20);
            }
        }
    }

    class UiSynchronizationContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => UiThread.Post(() => d(state));
        public override void Send(SendOrPostCallback d, object state) => UiThread.Invoke(() => d(state));
        public override SynchronizationContext CreateCopy() => this;
    }
}
