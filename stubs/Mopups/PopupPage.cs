// Stand-in for the Mopups package: PopupPage, a page shown over the current page.
namespace Mopups.Pages;

public class PopupPage : ContentPage
{
    // The back key closes the popup unless a popup overrides this to keep it.
    protected override bool OnBackButtonPressed() => false;
}
