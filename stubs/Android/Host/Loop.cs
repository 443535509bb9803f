// Stand-in for Android's main looper: one UI thread that runs posted work through its own SynchronizationContext, with MAUI's dispatcher and timers on it.
using System.Collections.Concurrent;
using System.Diagnostics.Metrics;
using System.Runtime.ExceptionServices;
using Microsoft.Maui.Dispatching;

namespace AndroidStandIn
{
    sealed class UiLoop : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _queue = new();
        readonly Thread _thread;
        int _pending;
        int _asyncVoid;
        long _lastRun = Environment.TickCount64;

        public UiLoop()
        {
            Dispatcher = new LoopDispatcher(this);
            _thread = new Thread(Run) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public LoopDispatcher Dispatcher { get; }

        public Exception Crash { get; private set; }

        public bool OnLoop => Thread.CurrentThread == _thread;

        // Nothing queued, nothing running, and no async void method (an event handler) still awaiting.
        public bool QueueEmpty => Volatile.Read(ref _pending) == 0;
        public bool Idle => QueueEmpty && Volatile.Read(ref _asyncVoid) == 0;
        public bool Stopped => _queue.IsAddingCompleted;

        // Nothing queued and nothing run for this long (an event handler may still await a timer, e.g. a retry loop).
        public TimeSpan QuietFor => QueueEmpty ? TimeSpan.FromMilliseconds(Environment.TickCount64 - Volatile.Read(ref _lastRun)) : TimeSpan.Zero;

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in _queue.GetConsumingEnumerable())
            {
                try
                {
                    callback(state);
                }
                catch (Exception e)
                {
                    // As on Android, an exception that reaches the looper ends the app.
                    Crash = e;
                    Console.Error.WriteLine("FATAL EXCEPTION: main\n" + e);
                    // Unlike a crashed Android process, the thread goes on: CompleteAdding still
                    // lets the callbacks already queued run, and only new posts are refused.
                    _queue.CompleteAdding();
                }
                finally
                {
                    Volatile.Write(ref _lastRun, Environment.TickCount64);
                    Interlocked.Decrement(ref _pending);
                }
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref _pending);
            try
            {
                if (!_queue.TryAdd((d, state)))
                    Interlocked.Decrement(ref _pending);
            }
            catch (InvalidOperationException)
            {
                // A stopped looper drops what is posted to it (a timer's late tick), as Android's does after quit.
                Interlocked.Decrement(ref _pending);
            }
        }

        public void Post(Action action) => Post(_ => action(), null);

        public override void Send(SendOrPostCallback d, object state)
        {
            if (OnLoop)
            {
                d(state);
                return;
            }
            Exception error = null;
            using var done = new ManualResetEventSlim();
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
                if (Stopped && Crash != null)
                    throw new InvalidOperationException("The app has stopped", Crash);
                if (Stopped && QueueEmpty)
                    return;
            }
            if (error != null)
                ExceptionDispatchInfo.Throw(error);
        }

        public T Invoke<T>(Func<T> func)
        {
            T result = default;
            Send(_ => result = func(), null);
            return result;
        }

        public override void OperationStarted() => Interlocked.Increment(ref _asyncVoid);

        public override void OperationCompleted() => Interlocked.Decrement(ref _asyncVoid);

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>
        /// Work already queued still runs before the thread ends, as with Android's quitSafely
        /// rather than quit.
        /// </summary>
        public void Stop() => _queue.CompleteAdding();
    }

    // HTTP requests still under way (the app's own, from HttpClient and WebClient), from .NET's http.client.active_requests.
    static class HttpRequests
    {
        static long _active;
        static long _lastEnded = Environment.TickCount64;
        static MeterListener _listener;

        public static long Active => Interlocked.Read(ref _active);

        // None under way for this long (the app's continuation of the last one may not be posted yet).
        public static TimeSpan QuietFor => Active == 0 ? TimeSpan.FromMilliseconds(Environment.TickCount64 - Interlocked.Read(ref _lastEnded)) : TimeSpan.Zero;

        public static void Listen()
        {
            if (_listener != null)
                return;
            _listener = new MeterListener
            {
                InstrumentPublished = (instrument, listener) =>
                {
                    if (instrument.Meter.Name == "System.Net.Http" && instrument.Name == "http.client.active_requests")
                        listener.EnableMeasurementEvents(instrument);
                }
            };
            _listener.SetMeasurementEventCallback<long>((_, value, _, _) =>
            {
                Interlocked.Add(ref _active, value);
                if (value < 0)
                    Interlocked.Exchange(ref _lastEnded, Environment.TickCount64);
            });
            _listener.Start();
        }
    }

    sealed class LoopDispatcher : IDispatcher
    {
        readonly UiLoop _loop;

        public LoopDispatcher(UiLoop loop)
        {
            _loop = loop;
        }

        public bool IsDispatchRequired => !_loop.OnLoop;

        public bool Dispatch(Action action)
        {
            _loop.Post(action);
            return !_loop.Stopped;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            Task.Delay(delay).ContinueWith(_ => _loop.Post(action), TaskScheduler.Default);
            return !_loop.Stopped;
        }

        public IDispatcherTimer CreateTimer() => new LoopTimer(_loop);
    }

    sealed class LoopDispatcherProvider : IDispatcherProvider
    {
        public IDispatcher GetForCurrentThread() => Device.Loop is { OnLoop: true } loop ? loop.Dispatcher : null;
    }

    sealed class LoopTimer : IDispatcherTimer
    {
        readonly UiLoop _loop;
        Timer _timer;

        public LoopTimer(UiLoop loop)
        {
            _loop = loop;
        }

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning { get; private set; }

        public event EventHandler Tick;

        public void Start()
        {
            if (IsRunning)
                return;
            IsRunning = true;
            // Interval is read only here, so changing it while the timer runs has no effect until
            // Stop and Start, where MAUI on Android uses the current Interval for each next tick.
            _timer = new Timer(_ => _loop.Post(OnTick), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        void OnTick()
        {
            if (!IsRunning)
                return;
            if (!IsRepeating)
                Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }

        public void Stop()
        {
            IsRunning = false;
            _timer?.Dispose();
            _timer = null;
        }
    }
}
