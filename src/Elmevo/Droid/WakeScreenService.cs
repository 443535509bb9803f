using Elmevo.Services;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Microsoft.Maui.ApplicationModel;
namespace Elmevo.Droid
{
    public class WakeScreenService : IScreenInterface
    {
        public void CancelRequest()
        {
            Platform.CurrentActivity.Window.ClearFlags(WindowManagerFlags.KeepScreenOn);
        }

        public void RequestWakeClock()
        {
            Platform.CurrentActivity.Window.AddFlags(WindowManagerFlags.KeepScreenOn);
        }
    }
}
