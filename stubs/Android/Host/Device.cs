// Stand-in for the Android device as a whole: starts the app as the launcher does and drives it from typed commands (the host API other code calls).
using Microsoft.Maui.Dispatching;

namespace AndroidStandIn
{
    public static class Device
    {
        static readonly object Gate = new();
        static readonly TimeSpan IdleTimeout = TimeSpan.FromSeconds(15);
        static readonly TimeSpan QuietTimeout = TimeSpan.FromMilliseconds(800);

        internal static UiLoop Loop { get; private set; }

        public static void Start(Func<Android.App.Application> createApplication, Func<Android.App.Activity> createActivity)
        {
            lock (Gate)
            {
                // Starting again stops the running device and launches the app cold, with the
                // state below reset. Android's launcher would bring an app that is already running
                // to the front instead.
                if (Loop != null)
                    Stop();
                DataFolder.Choose();
                Loop = new UiLoop();
                HttpRequests.Listen();
                DispatcherProvider.SetCurrent(new LoopDispatcherProvider());
                Essentials.Install();
                DependencyService.Register<Microsoft.Maui.Controls.Internals.IFontNamedSizeService, AndroidFontSizes>();
                Gallery.Seed();
                Activities.Reset();
                Dialogs.Open.Clear();
                Screens.Reset();
                // A fresh device: no GPS fix, no notifications.
                GeolocatorPlugin.CrossGeolocator.Reset();
                AppPermissions.Reset();
                Plugin.LocalNotification.LocalNotificationCenter.Reset();
                Screens.ListenForNotifications();
                Commands.Reset();
                Loop.Send(_ =>
                {
                    var application = createApplication();
                    Activities.Application = application;
                    application.OnCreate();
                    Activities.Launch(createActivity());
                }, null);
                WaitIdle();
            }
        }

        public static string Send(string command)
        {
            lock (Gate)
            {
                if (Loop == null)
                    throw new InvalidOperationException("The device is not started");
                if (!Loop.Stopped)
                {
                    Loop.Post(() =>
                    {
                        Activities.ClearReported();
                        Commands.Run(command);
                    });
                    // Send returns only after the app settles or IdleTimeout (15 s) passes,
                    // whereas input on a real device does not wait for the app.
                    WaitIdle();
                }
                return Screen;
            }
        }

        public static string Screen
        {
            get
            {
                var loop = Loop;
                if (loop == null)
                    return "";
                if (loop.Crash != null)
                    return "FATAL EXCEPTION: main\n" + loop.Crash + "\n";
                if (loop.Stopped)
                    return Screens.Closed;
                try
                {
                    return loop.Invoke(Screens.Render);
                }
                catch (InvalidOperationException) when (loop.Stopped)
                {
                    return loop.Crash != null ? "FATAL EXCEPTION: main\n" + loop.Crash + "\n" : Screens.Closed;
                }
            }
        }

        public static string WaitFor(string text, int timeoutMs = 15000)
        {
            var until = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (true)
            {
                var screen = Screen;
                if (screen.Contains(text))
                    return screen;
                if (DateTime.UtcNow > until)
                    throw new TimeoutException("The screen did not show \"" + text + "\":\n" + screen);
                Thread.Sleep(100);
            }
        }

        public static void RunConsole(TextReader input, TextWriter output)
        {
            output.Write(Screen);
            while (Loop is { Stopped: false })
            {
                output.Write("> ");
                output.Flush();
                var line = input.ReadLine();
                if (line == null || line.Trim() == "quit")
                    break;
                if (line.Trim().Length == 0)
                    continue;
                output.Write(Send(line.Trim()));
            }
            Stop();
        }

        public static void Stop()
        {
            lock (Gate)
            {
                var loop = Loop;
                if (loop == null)
                    return;
                if (!loop.Stopped)
                {
                    loop.Post(Activities.FinishAll);
                    WaitIdle();
                    loop.Stop();
                }
                Loop = null;
            }
        }

        // Until nothing is queued or running and no event handler is still awaiting, or a dialog waits for the user,
        // or for a while nothing has run, no HTTP request has been under way and no background work has waited to run (a
        // handler awaiting only a timer).
        static void WaitIdle()
        {
            var until = DateTime.UtcNow + IdleTimeout;
            var poolQueued = Environment.TickCount64;
            while (DateTime.UtcNow < until && !Loop.Stopped)
            {
                if (ThreadPool.PendingWorkItemCount > 0)
                    poolQueued = Environment.TickCount64;
                if (Loop.QueueEmpty && (Loop.Idle || Dialogs.Open.Count > 0))
                {
                    Thread.Sleep(50);
                    if (Loop.QueueEmpty && (Loop.Idle || Dialogs.Open.Count > 0))
                        break;
                }
                if (Loop.QuietFor > QuietTimeout && HttpRequests.QuietFor > QuietTimeout && Environment.TickCount64 - poolQueued > QuietTimeout.TotalMilliseconds)
                    break;
                Thread.Sleep(10);
            }
            if (Activities.Closed)
                Loop.Stop();
        }
    }
}
