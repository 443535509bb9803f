// Stand-in for Android.App (Mono.Android): Application, Activity with its lifecycle, ActivityManager, the [Activity]/[Application] attributes.
using AndroidStandIn;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    public class Application : Android.Content.Context
    {
        public Application()
        {
        }

        public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
        {
        }

        public override Android.Content.Context ApplicationContext => this;

        public virtual void OnCreate()
        {
        }
    }

    public class ActionBar
    {
        public bool IsShowing { get; private set; } = true;

        public void Hide() => IsShowing = false;

        public void Show() => IsShowing = true;
    }

    public class Activity : Android.Content.Context
    {
        internal Android.Views.View ContentView;

        /// <summary>
        /// Here ActionBar is never null and starts out showing, whereas Android's
        /// Activity.ActionBar is null when the activity's theme gives it no action bar.
        /// </summary>
        public ActionBar ActionBar { get; } = new ActionBar();

        public Android.Views.Window Window { get; } = new Android.Views.Window();

        public bool IsFinishing { get; internal set; }

        public override Android.Content.Context ApplicationContext => Activities.Application;

        // Called by the stand-in's activity stack in Android's order.
        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        internal void PerformCreate(Android.OS.Bundle state) { Activities.Tracked = this; OnCreate(state); }
        internal virtual void PerformPostCreate()
        {
        }
        internal void PerformStart() => OnStart();
        internal void PerformRestart() => OnRestart();
        internal void PerformResume() { Activities.Tracked = this; OnResume(); }
        internal void PerformPause() { Activities.Tracked = this; OnPause(); }
        internal void PerformStop() => OnStop();
        internal void PerformDestroy() => OnDestroy();

        // Back key: a plain activity finishes; MauiAppCompatActivity lets the MAUI window handle it first.
        internal virtual void BackPressed() => Finish();

        public void SetContentView(int layoutResId)
        {
            ContentView = Layouts.Inflate(layoutResId);
        }

        public T FindViewById<T>(int id) where T : Android.Views.View
        {
            return (T)ContentView?.FindById(id);
        }

        public void Finish() => Activities.Finish(this);

        public void FinishAffinity() => Activities.FinishAll();
    }

    public enum Importance
    {
        Foreground = 100,
        Visible = 200,
        Service = 300,
        Background = 400,
        Gone = 1000,
    }

    public class ActivityManager
    {
        public class RunningAppProcessInfo
        {
            public Importance Importance { get; set; }
        }

        // The process is in the foreground while one of its activities is resumed.
        public static void GetMyMemoryState(RunningAppProcessInfo outState)
        {
            // Only Foreground or Background is ever set here and no other field is filled, while
            // Android also reports Visible, Service and other levels.
            outState.Importance = Activities.Current != null && Activities.Resumed ? Importance.Foreground : Importance.Background;
        }
    }
}
