using Plugin.LocalNotification;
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
                .UseLocalNotification()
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
