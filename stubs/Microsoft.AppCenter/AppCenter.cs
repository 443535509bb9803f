// Stand-in for the Microsoft.AppCenter package: AppCenter.Start; no telemetry leaves the device here.
namespace Microsoft.AppCenter;

public static class AppCenter
{
    public static void Start(string appSecret, params Type[] services)
    {
        // Nothing is sent anywhere: the services only log locally (Crashes writes to standard error).
    }
}
