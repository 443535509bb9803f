// Stand-in for the Plugin.LocalNotification package: LocalNotificationCenter, the notification service and the hooks the Android stand-in uses to show notifications and tap their actions.
using Plugin.LocalNotification.AndroidOption;
using Plugin.LocalNotification.EventArgs;

namespace Plugin.LocalNotification;

public static class LocalNotificationCenter
{
    static readonly NotificationService current = new();

    public static INotificationService Current => current;

    // Host hooks: a notification is posted or removed; the buttons of a notification; the user taps one.
    public static event Action<NotificationRequest> NotificationShown;
    public static event Action<NotificationRequest> NotificationCancelled;

    public static IList<NotificationAction> ActionsOf(NotificationRequest request) => current.ActionsOf(request);

    public static void TapAction(NotificationRequest request, int actionId) => current.TapAction(request, actionId);

    // Host hook: the app starts again on a fresh device (tests): no notifications, categories, permission or listeners.
    public static void Reset() => current.Reset();

    public static MauiAppBuilder UseLocalNotification(this MauiAppBuilder builder)
    {
        builder.Services.AddSingleton(Current);
        return builder;
    }

    // The app's own channels are created as the app starts (Android 8+ posts a notification only to an existing channel).
    public static MauiAppBuilder UseLocalNotification(this MauiAppBuilder builder, Action<ILocalNotificationBuilder> configureDelegate)
    {
        configureDelegate(new LocalNotificationBuilder(current));
        return builder.UseLocalNotification();
    }

    internal static void OnShown(NotificationRequest request) => NotificationShown?.Invoke(request);

    internal static void OnCancelled(NotificationRequest request) => NotificationCancelled?.Invoke(request);
}

public interface INotificationService
{
    event NotificationActionTappedEventHandler NotificationActionTapped;
    Task<bool> Show(NotificationRequest request);
    bool Cancel(params int[] notificationIdList);
    void RegisterCategoryList(HashSet<NotificationCategory> categoryList);
    Task<bool> AreNotificationsEnabled();
    Task<bool> RequestNotificationPermission();
}

sealed class NotificationService : INotificationService
{
    readonly object gate = new();
    readonly Dictionary<NotificationCategoryType, NotificationCategory> categories = new();
    readonly Dictionary<int, NotificationRequest> shown = new();
    readonly HashSet<string> channels = new();
    bool permitted;

    public event NotificationActionTappedEventHandler NotificationActionTapped;

    public Task<bool> Show(NotificationRequest request)
    {
        // Without the permission the system drops the notification.
        if (!permitted)
            return Task.FromResult(false);
        lock (gate)
        {
            // No channel named: the plugin's own general channel; a named one must have been created.
            if (!string.IsNullOrEmpty(request.Android.ChannelId) && !channels.Contains(request.Android.ChannelId))
                return Task.FromResult(false);
            shown[request.NotificationId] = request;
        }
        LocalNotificationCenter.OnShown(request);
        return Task.FromResult(true);
    }

    public bool Cancel(params int[] notificationIdList)
    {
        foreach (int id in notificationIdList)
        {
            NotificationRequest request;
            lock (gate)
            {
                if (!shown.Remove(id, out request))
                    continue;
            }
            LocalNotificationCenter.OnCancelled(request);
        }
        return true;
    }

    public void RegisterCategoryList(HashSet<NotificationCategory> categoryList)
    {
        lock (gate)
        {
            foreach (var category in categoryList)
                categories[category.CategoryType] = category;
        }
    }

    public Task<bool> AreNotificationsEnabled() => Task.FromResult(permitted);

    public void CreateChannel(NotificationChannelRequest request)
    {
        lock (gate)
            channels.Add(request.Id);
    }

    // The system asks the user once; the answer is kept.
    public async Task<bool> RequestNotificationPermission()
    {
        if (permitted)
            return true;
        var page = Application.Current?.Windows.FirstOrDefault()?.Page;
        if (page == null)
            return false;
        permitted = await page.DisplayAlertAsync("Powiadomienia", "Zezwolić aplikacji na wysyłanie powiadomień?", "Zezwól", "Nie zezwalaj");
        return permitted;
    }

    public IList<NotificationAction> ActionsOf(NotificationRequest request)
    {
        lock (gate)
        {
            return categories.TryGetValue(request.CategoryType, out var category) && category.ActionList != null
                ? category.ActionList.ToList()
                : new List<NotificationAction>();
        }
    }

    public void Reset()
    {
        lock (gate)
        {
            categories.Clear();
            shown.Clear();
            channels.Clear();
            permitted = false;
        }
        NotificationActionTapped = null;
    }

    public void TapAction(NotificationRequest request, int actionId)
    {
        lock (gate)
        {
            // A notification that is gone can no longer be tapped.
            if (!shown.TryGetValue(request.NotificationId, out var current) || current != request)
                return;
        }
        NotificationActionTapped?.Invoke(new NotificationActionEventArgs { Request = request, ActionId = actionId, IsTapped = false, IsDismissed = false });
    }
}

public interface ILocalNotificationBuilder
{
    ILocalNotificationBuilder AddAndroid(Action<IAndroidLocalNotificationBuilder> android);
}

sealed class LocalNotificationBuilder : ILocalNotificationBuilder, IAndroidLocalNotificationBuilder
{
    readonly NotificationService service;

    public LocalNotificationBuilder(NotificationService service) => this.service = service;

    public ILocalNotificationBuilder AddAndroid(Action<IAndroidLocalNotificationBuilder> android)
    {
        android(this);
        return this;
    }

    public IAndroidLocalNotificationBuilder AddChannel(NotificationChannelRequest channelRequest)
    {
        service.CreateChannel(channelRequest);
        return this;
    }
}
