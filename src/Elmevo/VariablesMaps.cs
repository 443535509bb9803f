/*
 * Holds per-platform map API keys as constants, which the compiler copies into every place that
 * uses them.
 */
namespace Elmevo;

public static class VariablesMaps
{
    public const string GOOGLE_MAPS_ANDROID_API_KEY = "YOUR_GOOGLE_MAPS_ANDROID_API_KEY";
    public const string GOOGLE_MAPS_IOS_API_KEY = "YOUR_GOOGLE_MAPS_IOS_API_KEY";
    public const string BING_MAPS_UWP_API_KEY = "your_bing_maps_apikey";
}
