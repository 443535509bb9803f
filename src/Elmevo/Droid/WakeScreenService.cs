/*
 * Keeps the device screen on by setting KeepScreenOn on the current activity's window, and
 * CancelRequest clears that flag. The flag belongs to that one window, so each call acts on
 * whichever activity is current.
 */
using Elmevo.Services;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Microsoft.Maui.ApplicationModel;

[assembly: Microsoft.Maui.Controls.Dependency(typeof(Elmevo.Droid.WakeScreenService))]
namespace Elmevo.Droid
{
    public class WakeScreenService : IScreenInterface
    {
        public void CancelRequest()
        {
            Platform.CurrentActivity.Window.ClearFlags(WindowManagerFlags.KeepScreenOn);
        }

        public void RequestWakeLock()
        {
            Platform.CurrentActivity.Window.AddFlags(WindowManagerFlags.KeepScreenOn);
        }
    }
}
