// Stand-in for the CommunityToolkit.Maui package: ShowPopup, which shows a popup as a modal page over the page.
using CommunityToolkit.Maui.Views;

namespace CommunityToolkit.Maui.Extensions;

public static class PopupExtensions
{
    public static void ShowPopup(this Page page, Popup popup, PopupOptions options = null)
    {
        var host = new PopupHostPage(popup, options ?? new PopupOptions());
        if (page.Window != null)
        {
            _ = page.Navigation.PushModalAsync(host, false);
            return;
        }
        // A page that is not shown yet (the call comes from its constructor) gets the popup once it appears.
        void Appeared(object sender, EventArgs e)
        {
            page.Appearing -= Appeared;
            var dispatcher = Dispatcher.GetForCurrentThread();
            if (dispatcher != null)
                dispatcher.Dispatch(() => _ = page.Navigation.PushModalAsync(host, false));
            else
                _ = page.Navigation.PushModalAsync(host, false);
        }
        page.Appearing += Appeared;
    }
}

// The modal page that holds the popup; back closes it unless the options forbid dismissing.
sealed class PopupHostPage : ContentPage
{
    readonly PopupOptions options;

    public PopupHostPage(Popup popup, PopupOptions options)
    {
        this.options = options;
        Content = popup;
        BackgroundColor = options.PageOverlayColor;
    }

    protected override bool OnBackButtonPressed() => !options.CanBeDismissedByTappingOutsideOfPopup || base.OnBackButtonPressed();
}
