// Stand-in for the CommunityToolkit.Maui package: PopupOptions and UseMauiCommunityToolkit.
namespace CommunityToolkit.Maui;

public class PopupOptions
{
    public bool CanBeDismissedByTappingOutsideOfPopup { get; set; } = true;
    public Color PageOverlayColor { get; set; }
}

public static class AppBuilderExtensions
{
    public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
}
