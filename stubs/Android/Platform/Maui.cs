// Stand-in for MAUI's Android layer (Microsoft.Maui.MauiApplication, MauiAppCompatActivity): builds the MauiApp and shows the App's window in the activity.
using AndroidStandIn;

namespace Microsoft.Maui
{
    public abstract class MauiApplication : Android.App.Application, IPlatformApplication
    {
        protected MauiApplication(IntPtr handle, Android.Runtime.JniHandleOwnership ownership) : base(handle, ownership)
        {
            Current = this;
            IPlatformApplication.Current = this;
        }

        public static MauiApplication Current { get; private set; }

        public IServiceProvider Services { get; protected set; }

        public IApplication Application { get; protected set; }

        internal IMauiContext RootContext { get; private set; }

        protected abstract Microsoft.Maui.Hosting.MauiApp CreateMauiApp();

        /// <summary>
        /// Unlike MAUI, this stub calls none of the Android lifecycle handlers registered with
        /// ConfigureLifecycleEvents, here or in the activity below.
        /// </summary>
        public override void OnCreate()
        {
            // The compatibility layouts (Compatibility.RelativeLayout) work once the host switches them on, as UseMauiCompatibility() does.
            typeof(Microsoft.Maui.Controls.Application).Assembly.GetType("Microsoft.Maui.Controls.Hosting.CompatibilityCheck").GetMethod("UseCompatibility", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).Invoke(null, null);
            var mauiApp = CreateMauiApp();
            // The dialogs reach the window through keyed services; the stand-in's provider answers those keys.
            Services = new StandInServices(mauiApp.Services);
            RootContext = new MauiContext(Services);
            Application = Services.GetRequiredService<IApplication>();
            PageHandlers.Attach(Application, RootContext);
            base.OnCreate();
        }
    }

    public class MauiAppCompatActivity : Android.App.Activity
    {
        internal IWindow MauiWindow { get; private set; }

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var platformApplication = MauiApplication.Current;
            var windowContext = new MauiContext(platformApplication.Services);
            MauiWindow = platformApplication.Application.CreateWindow(new ActivationState(windowContext));
            PageHandlers.Attach(MauiWindow, windowContext);
        }

        internal override void PerformPostCreate() => MauiWindow?.Created();

        protected override void OnResume()
        {
            base.OnResume();
            MauiWindow?.Activated();
        }

        protected override void OnPause()
        {
            base.OnPause();
            MauiWindow?.Deactivated();
        }

        protected override void OnStop()
        {
            base.OnStop();
            MauiWindow?.Stopped();
            if (IsFinishing)
                DestroyWindow();
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            MauiWindow?.Resumed();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            DestroyWindow();
        }

        void DestroyWindow()
        {
            MauiWindow?.Destroying();
            MauiWindow = null;
        }

        internal override void BackPressed()
        {
            if (MauiWindow?.BackButtonClicked() != true)
                base.BackPressed();
        }
    }
}
