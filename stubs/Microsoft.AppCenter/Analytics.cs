// Stand-in for the Microsoft.AppCenter.Analytics package: the Analytics service type given to AppCenter.Start.
namespace Microsoft.AppCenter.Analytics;

public static class Analytics
{
}
