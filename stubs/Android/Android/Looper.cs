// Stands in for Android.OS.Looper and Android.OS.Handler (Mono.Android): the app's main thread, a
// single dedicated thread running posted work in order, with a synchronization context so that
// awaits in UI code come back to it.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Android.OS
{
    public sealed class Looper
    {
        private static readonly Lazy<Looper> main = new Lazy<Looper>(() => new Looper());
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly Thread thread;

        private Looper()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        /// <summary>Stand-in only: raised on the main thread when posted work throws; on a phone the app would crash.</summary>
        public static event Action<Exception> Crashed;

        public static Looper MainLooper => main.Value;

        public static Looper MyLooper()
        {
            return main.IsValueCreated && Thread.CurrentThread == main.Value.thread ? main.Value : null;
        }

        internal void Enqueue(Action action)
        {
            queue.Add(action);
        }

        private void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine($"FATAL EXCEPTION: main: {ex.GetBaseException().GetType().Name}: {ex.GetBaseException().Message}");
                    Crashed?.Invoke(ex);
                }
            }
        }

        private sealed class LooperSynchronizationContext : SynchronizationContext
        {
            private readonly Looper looper;

            public LooperSynchronizationContext(Looper looper)
            {
                this.looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                looper.Enqueue(() => d(state));
            }
        }
    }

    public class Handler
    {
        private readonly Looper looper;

        public Handler(Looper looper)
        {
            this.looper = looper;
        }

        public bool Post(Action action)
        {
            looper.Enqueue(action);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Task.Delay(TimeSpan.FromMilliseconds(Math.Max(0, delayMillis))).ContinueWith(_ => looper.Enqueue(action));
            return true;
        }
    }
}
