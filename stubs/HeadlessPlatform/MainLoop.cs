// Stands in for the device's main (UI) thread and its message loop: the continuations of the
// app's awaits, its async void handlers and BeginInvokeOnMainThread calls queue here and run one
// at a time on the thread that started the app, when the host (the start, a test) lets the loop
// run with Settle(), as Android's looper runs them between the user's touches.
using System;
using System.Collections.Concurrent;
using System.Threading;
using Xamarin.Forms;

namespace Headless
{
    sealed class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        int _running;   // async void methods not yet finished
        public readonly Thread Thread = Thread.CurrentThread;

        public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));
        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == Thread) d(state);
            else { var done = new ManualResetEventSlim(); Post(s => { try { d(s); } finally { done.Set(); } }, state); done.Wait(); }
        }
        public override SynchronizationContext CreateCopy() => this;
        public override void OperationStarted() => Interlocked.Increment(ref _running);
        public override void OperationCompleted() { Interlocked.Decrement(ref _running); _queue.Add(() => { }); }

        // Runs what is queued until no async void handler is still waiting (on the database, a
        // dialog, a delay), or until nothing has come for the quiet time (a handler that waits
        // for the user, such as a hint repeating until it is dismissed). What a handler throws is
        // thrown here, as the device's loop would end the app with it.
        public void Settle(TimeSpan quiet)
        {
            var last = DateTime.UtcNow;
            while (true)
            {
                while (_queue.TryTake(out var action, 15)) { action(); last = DateTime.UtcNow; }
                if (Volatile.Read(ref _running) == 0 || DateTime.UtcNow - last > quiet) return;
            }
        }
    }

    public static partial class HeadlessPlatform
    {
        static MainLoop _loop;

        /// <summary>Makes the calling thread the app's main thread (call before creating the app).</summary>
        public static void UseMainLoop()
        {
            _loop = new MainLoop();
            SynchronizationContext.SetSynchronizationContext(_loop);
        }

        /// <summary>Lets the main loop run until the app is idle or waits for the user.</summary>
        public static void Settle() => _loop?.Settle(TimeSpan.FromMilliseconds(500));

        internal static void OnMainThread(Action action)
        {
            if (_loop == null) action();
            else _loop.Post(_ => action(), null);
        }
    }
}
