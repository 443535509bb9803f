/*
 * Tells whether this process counts as foreground. It fills a RunningAppProcessInfo through
 * GetMyMemoryState and returns true only for Foreground or Visible importance; any other
 * importance counts as background.
 */
using Android.App;
using Elmevo.Utils;
using Microsoft.Maui.Controls;

[assembly: Dependency(typeof(Elmevo.Droid.Utils.ForegroundBackgroundHelperImpl))]
namespace Elmevo.Droid.Utils
{
    public class ForegroundBackgroundHelperImpl : ForegroundBackgroundHelper
    {
        public override bool IsForeground()
        {
            var runningAppProcessInfo = new ActivityManager.RunningAppProcessInfo();
            ActivityManager.GetMyMemoryState(runningAppProcessInfo);

            return (runningAppProcessInfo.Importance == Importance.Foreground)
                   || (runningAppProcessInfo.Importance == Importance.Visible);
        }
    }
}
