namespace GardaNor
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            // ELMEVO_SERVER (e.g. http://127.0.0.1:5080/) points every outside address at that one server.
            var server = Environment.GetEnvironmentVariable("ELMEVO_SERVER");
            if (!string.IsNullOrEmpty(server))
                Elmevo.Constants.Settings.UseServer(server);

            var builder = MauiApp.CreateBuilder();
            builder
                .UseMauiApp<App>()
                .UseSharedMauiApp();

            // The accident notification's buttons (OK, WYŁĄCZ) are answered here.
            Plugin.LocalNotification.LocalNotificationCenter.Current.NotificationActionTapped += Elmevo.Utils.LocalNotificationHelper.OnNotificationActionTapped;

            return builder.Build();
        }
    }
}
