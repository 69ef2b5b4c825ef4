// Stand-in for Xamarin.Forms: the phone's UI thread. One dedicated thread runs a queue; it is the SynchronizationContext of
// that thread, so awaits in handlers come back to it, and it counts the async-void handlers still running, so the device
// can wait until the app has settled before it shows the screen.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Xamarin.Forms
{
    internal sealed class UiThread : SynchronizationContext
    {
        const int QuietMs = 50;
        static readonly TimeSpan MaxWait = TimeSpan.FromSeconds(20);

        internal static new UiThread Current { get; set; }

        readonly BlockingCollection<(SendOrPostCallback callback, object state)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        readonly Thread thread;
        int pending;      // itens na fila ou rodando
        int operations;   // async void em andamento
        long changes;     // muda a cada atividade (para o periodo de silencio)
        volatile bool stopped;

        // crashed: what the device does with an exception a handler let escape (the phone would show "the app stopped").
        internal UiThread(Action<Exception> crashed)
        {
            var culture = CultureInfo.CurrentCulture;
            var uiCulture = CultureInfo.CurrentUICulture;
            thread = new Thread(() =>
            {
                CultureInfo.CurrentCulture = culture;
                CultureInfo.CurrentUICulture = uiCulture;
                SetSynchronizationContext(this);
                foreach (var (callback, state) in queue.GetConsumingEnumerable())
                {
                    if (stopped)
                        break;
                    try { callback(state); }
                    catch (Exception e) { crashed(e); }
                    finally { Interlocked.Increment(ref changes); Interlocked.Decrement(ref pending); }
                }
            }) { IsBackground = true, Name = "UI thread" };
            thread.Start();
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            if (stopped)
                return; // o app terminou: nada mais roda
            Interlocked.Increment(ref pending);
            Interlocked.Increment(ref changes);
            queue.Add((d, state));
        }

        // From the device thread: runs action on the UI thread and waits; an exception thrown by action is rethrown to the caller.
        internal void Send(Action action)
        {
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try { action(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                }, null);
                while (!done.Wait(100))
                    if (stopped)
                        throw new InvalidOperationException("The app has ended: its UI thread no longer runs.");
            }
            error?.Throw();
        }

        public override void OperationStarted()
        {
            Interlocked.Increment(ref operations);
            Interlocked.Increment(ref changes);
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref operations);
            Interlocked.Increment(ref changes);
        }

        // From the device thread: waits until the queue is empty and no async-void handler is still running (or they all wait
        // for the user: waitingForUser, e.g. an open alert), unchanged for a short quiet period. False when it timed out.
        internal bool Settle(Func<bool> waitingForUser)
        {
            var end = DateTime.UtcNow + MaxWait;
            while (DateTime.UtcNow < end && !stopped)
            {
                long seen = Interlocked.Read(ref changes);
                if (Idle(waitingForUser))
                {
                    Thread.Sleep(QuietMs);
                    if (seen == Interlocked.Read(ref changes) && Idle(waitingForUser))
                        return true;
                }
                else
                    Thread.Sleep(5);
            }
            return stopped;
        }

        bool Idle(Func<bool> waitingForUser) =>
            Volatile.Read(ref pending) == 0 && (Volatile.Read(ref operations) <= 0 || waitingForUser());

        // The app ended: the queue stops, later posts are dropped.
        internal void Stop()
        {
            stopped = true;
            queue.Add((_ => { }, null));
        }
    }
}
