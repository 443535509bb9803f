// Stand-in for the Plugin.LocalNotification package: NotificationRequest with its Android and iOS options, categories and actions.
using Plugin.LocalNotification.iOSOption;

namespace Plugin.LocalNotification;

public class NotificationRequest
{
    public int NotificationId { get; set; }
    public string Title { get; set; }
    public string Description { get; set; }
    public NotificationCategoryType CategoryType { get; set; }
    /// <summary>
    /// The Android and iOS options are read-only here, so a request can only fill in the objects it
    /// starts with; in the plugin both properties have setters and can take new option objects.
    /// </summary>
    public AndroidOptions Android { get; } = new();
    public iOSOptions iOS { get; } = new();

    public bool Cancel() => LocalNotificationCenter.Current.Cancel(NotificationId);
}

public class AndroidOptions
{
    public string ChannelId { get; set; }
    public bool Ongoing { get; set; }
    public bool LaunchAppWhenTapped { get; set; } = true;
}

public enum NotificationCategoryType
{
    None,
    Call
}

public class NotificationCategory
{
    public NotificationCategory(NotificationCategoryType categoryType) => CategoryType = categoryType;

    public NotificationCategoryType CategoryType { get; }
    public HashSet<NotificationAction> ActionList { get; set; }
}

public class NotificationAction
{
    public NotificationAction(int actionId) => ActionId = actionId;

    public int ActionId { get; }
    public string Title { get; set; }
}
