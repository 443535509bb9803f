// Stand-in for the Plugin.LocalNotification package: the Android notification channels the app creates at its start.
namespace Plugin.LocalNotification.AndroidOption;

public interface IAndroidLocalNotificationBuilder
{
    IAndroidLocalNotificationBuilder AddChannel(NotificationChannelRequest channelRequest);
}

public class NotificationChannelRequest
{
    public string Id { get; set; }
    public string Name { get; set; }
}
