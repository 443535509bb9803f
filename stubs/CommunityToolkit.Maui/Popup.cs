// Stand-in for the CommunityToolkit.Maui package: Popup, the view a popup shows.
namespace CommunityToolkit.Maui.Views;

public class Popup : ContentView
{
}
