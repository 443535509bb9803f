// Stand-in for Android's activity manager: the app's activity back stack, run through Android's lifecycle order on the UI thread.
using Activity = Android.App.Activity;
using Application = Android.App.Application;
using Intent = Android.Content.Intent;

namespace AndroidStandIn
{
    public static class Activities
    {
        static readonly List<Activity> Stack = new();
        static readonly List<string> Reported = new();

        public static Activity Current => Stack.Count > 0 ? Stack[^1] : null;

        // The activity last created, resumed or paused, as MAUI's Platform.CurrentActivity tracks it (kept while it stops and finishes).
        public static Activity Tracked { get; internal set; }

        internal static Application Application { get; set; }

        internal static bool Resumed { get; private set; }

        internal static bool Closed { get; private set; }

        // What was handed to other apps or system screens since the last command.
        internal static IReadOnlyList<string> ReportedSinceCommand
        {
            get { lock (Reported) return Reported.ToList(); }
        }

        internal static void Reset()
        {
            Stack.Clear();
            lock (Reported) Reported.Clear();
            Application = null;
            Tracked = null;
            Resumed = false;
            Closed = false;
        }

        internal static void ClearReported()
        {
            lock (Reported) Reported.Clear();
        }

        // Another app or a system screen would open: the text screen lists it.
        internal static void Report(string what)
        {
            lock (Reported) Reported.Add(what);
        }

        internal static void Launch(Activity activity)
        {
            var previous = Current;
            if (previous != null && Resumed)
                Pause(previous);
            Stack.Add(activity);
            activity.PerformCreate(null);
            activity.PerformPostCreate();
            activity.PerformStart();
            activity.PerformResume();
            Resumed = true;
            previous?.PerformStop();
        }

        internal static void StartActivity(Intent intent)
        {
            if (intent.Component == null)
            {
                Report("otwiera: " + intent);
                return;
            }
            // startActivity returns at once; the new activity is created from the looper.
            Device.Loop.Post(() => Launch((Activity)Activator.CreateInstance(intent.Component)));
        }

        static void Pause(Activity activity)
        {
            activity.PerformPause();
            Resumed = false;
        }

        internal static void Finish(Activity activity)
        {
            if (!Stack.Contains(activity) || activity.IsFinishing)
                return;
            activity.IsFinishing = true;
            bool top = activity == Current;
            if (top && Resumed)
                Pause(activity);
            Stack.Remove(activity);
            if (top && Current != null)
            {
                Current.PerformRestart();
                Current.PerformStart();
                Current.PerformResume();
                Resumed = true;
            }
            activity.PerformStop();
            activity.PerformDestroy();
            if (Stack.Count == 0)
                Closed = true;
        }

        internal static void FinishAll()
        {
            foreach (var activity in Stack.AsEnumerable().Reverse().ToList())
                Finish(activity);
        }

        // The home key: the top activity goes to the background; `resume` brings it back.
        internal static void Sleep()
        {
            if (Current == null || !Resumed)
                return;
            Pause(Current);
            Current.PerformStop();
        }

        internal static void Wake()
        {
            if (Current == null || Resumed)
                return;
            Current.PerformRestart();
            Current.PerformStart();
            Current.PerformResume();
            Resumed = true;
        }
    }
}
