// Part of the Android stand-in: the UI thread, a queue of work items run one at a time, now or after a delay.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;
using Android.OS;

namespace Android.Host
{
    internal sealed class UiLoop
    {
        sealed class Item
        {
            public Action Action;
            public long Due;
            public long Seq;
            public object Owner;
        }

        static readonly Stopwatch Clock = Stopwatch.StartNew();

        readonly object gate = new object();
        readonly List<Item> items = new List<Item>();
        readonly Thread thread;
        long seq;
        bool running;
        bool stopped;

        public readonly Looper Looper;
        public Action<Exception> OnCrash;

        public UiLoop()
        {
            Looper = new Looper(this);
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsCurrentThread => Thread.CurrentThread == thread;

        static long Now => Clock.ElapsedMilliseconds;

        public void Post(Action action, long delayMillis, object owner = null)
        {
            lock (gate)
            {
                var item = new Item { Action = action, Due = Now + Math.Max(0, delayMillis), Seq = seq++, Owner = owner };
                int i = items.Count;
                while (i > 0 && items[i - 1].Due > item.Due) i--;
                items.Insert(i, item);
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>At once on the UI thread, queued from any other thread.</summary>
        public void Run(Action action)
        {
            if (IsCurrentThread) action();
            else Post(action, 0);
        }

        /// <summary>Runs on the UI thread and waits for it; an exception is thrown to the caller.</summary>
        public void Invoke(Action action)
        {
            if (IsCurrentThread)
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                }, 0);
                done.Wait();
            }
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        public void RemoveOwner(object owner)
        {
            lock (gate)
            {
                items.RemoveAll(i => i.Owner == owner);
            }
        }

        bool IdleLocked => !running && (items.Count == 0 || items[0].Due > Now);

        /// <summary>Waits until nothing is running and nothing is due; work posted for later does not count.</summary>
        public bool WaitIdle(int timeoutMillis)
        {
            long end = Now + timeoutMillis;
            lock (gate)
            {
                while (!IdleLocked)
                {
                    long left = end - Now;
                    if (left <= 0) return false;
                    Monitor.Wait(gate, (int)Math.Min(left, 20));
                }
                return true;
            }
        }

        public void Stop()
        {
            lock (gate)
            {
                stopped = true;
                items.Clear();
                Monitor.PulseAll(gate);
            }
        }

        void Loop()
        {
            while (true)
            {
                Item item;
                lock (gate)
                {
                    while (true)
                    {
                        if (stopped) return;
                        long now = Now;
                        if (items.Count > 0 && items[0].Due <= now)
                        {
                            item = items[0];
                            items.RemoveAt(0);
                            running = true;
                            break;
                        }
                        Monitor.Wait(gate, items.Count > 0 ? (int)Math.Min(int.MaxValue, items[0].Due - now) : Timeout.Infinite);
                    }
                }
                try
                {
                    item.Action();
                }
                catch (Exception e)
                {
                    OnCrash?.Invoke(e);
                }
                finally
                {
                    lock (gate)
                    {
                        running = false;
                        Monitor.PulseAll(gate);
                    }
                }
            }
        }
    }
}
