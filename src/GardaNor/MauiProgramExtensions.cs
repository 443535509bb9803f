using Plugin.LocalNotification;
using Plugin.LocalNotification.AndroidOption;
using Elmevo.Utils;
using CommunityToolkit.Maui;
using Mopups.Hosting;
#if ANDROID
using GardaNor.Platforms.Android;
#endif

namespace GardaNor
{
    public static class MauiProgramExtensions
    {
        public static MauiAppBuilder UseSharedMauiApp(this MauiAppBuilder builder)
        {

            builder
                .ConfigureMopups()
                .UseMauiCommunityToolkit()
                .UseLocalNotification(config => config.AddAndroid(android => android.AddChannel(new NotificationChannelRequest
                {
                    Id = LocalNotificationHelper.DEFAULT_CHANNEL_ID,
                    Name = "Elmevo"
                })))
                .ConfigureMauiHandlers(
                    handlers =>
                    {
#if ANDROID
			handlers.AddHandler<Shell, JawShellRendererWithTopGap>();
#endif
                    });

            return builder;
        }
    }
}
