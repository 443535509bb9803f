// Stand-in for the Android-only member Microsoft.Maui.ApplicationModel.Platform.CurrentActivity; compiled into the app, where it wins over the package's class (CS0436).
namespace Microsoft.Maui.ApplicationModel
{
    public static class Platform
    {
        public static Android.App.Activity CurrentActivity => AndroidStandIn.Activities.Tracked;
    }
}
