// Stand-in for the Plugin.LocalNotification package: the iOS options of a notification (kept, unused on Android).
namespace Plugin.LocalNotification.iOSOption;

public class iOSOptions
{
    public iOSPriority Priority { get; set; } = iOSPriority.Active;
}

public enum iOSPriority
{
    Active,
    Critical
}
