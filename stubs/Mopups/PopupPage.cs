// Stand-in for the Mopups package: PopupPage, a page shown modally over the current page.
namespace Mopups.Pages;

public class PopupPage : ContentPage
{
}
