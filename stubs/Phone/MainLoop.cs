// Stand-in for the phone's UI thread: one thread runs posted work, timers and await continuations.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Phone
{
    public class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;

        public Action<Exception> OnError { get; set; } = ex => Console.WriteLine("error: " + ex);

        public MainLoop()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsMainThread => Thread.CurrentThread == thread;

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    // An exception from posted work goes to OnError and the loop carries on,
                    // whereas on a phone an unhandled exception on the UI thread ends the app.
                    OnError(ex);
                }
            }
        }

        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

        public void Post(Action action) => queue.Add(action);

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return true; });

        /// <summary>
        /// Runs func on the main thread and waits for its result.
        /// </summary>
        public T Invoke<T>(Func<T> func)
        {
            if (IsMainThread)
                return func();
            var done = new TaskCompletionSource<T>();
            queue.Add(() =>
            {
                try
                {
                    done.SetResult(func());
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            bool running = true;
            timer = new Timer(_ => Post(() =>
            {
                if (running && !callback())
                {
                    running = false;
                    timer.Dispose();
                }
            }), null, interval, interval);
        }
    }
}
