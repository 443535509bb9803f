// Stand-in for the Plugin.LocalNotification package: the arguments of a tap on a notification.
namespace Plugin.LocalNotification.EventArgs;

public delegate void NotificationActionTappedEventHandler(NotificationActionEventArgs e);

public class NotificationActionEventArgs : System.EventArgs
{
    public bool IsDismissed { get; set; }
    public bool IsTapped { get; set; }
    public int ActionId { get; set; }
    public NotificationRequest Request { get; set; }
}
