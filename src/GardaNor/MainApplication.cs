/*
 * Android application entry point that builds the app through MauiProgram.CreateMauiApp when the
 * MAUI base class asks for it.
 */
using Android.App;
using Android.Runtime;

namespace GardaNor
{
    [Application]
    public class MainApplication : MauiApplication
    {
        public MainApplication(IntPtr handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }

        protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
    }
}
