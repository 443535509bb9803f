// Stand-in for the Mopups package: ConfigureMopups and the popup navigation on the window's modal stack.
using Mopups.Interfaces;
using Mopups.Pages;

namespace Mopups.Hosting;

public static class AppHostBuilderExtensions
{
    public static MauiAppBuilder ConfigureMopups(this MauiAppBuilder builder)
    {
        var navigation = new PopupNavigation();
        DependencyService.RegisterSingleton<IPopupNavigation>(navigation);
        builder.Services.AddSingleton<IPopupNavigation>(navigation);
        return builder;
    }
}

// Popups are modal pages of the current window; the top modal page is the top popup.
sealed class PopupNavigation : IPopupNavigation
{
    static INavigation Navigation =>
        Application.Current?.Windows.FirstOrDefault()?.Page?.Navigation
        ?? throw new InvalidOperationException("No window page to show a popup on");

    public Task PushAsync(PopupPage page) => Navigation.PushModalAsync(page, false);

    public Task PopAsync()
    {
        var navigation = Navigation;
        if (navigation.ModalStack.LastOrDefault() is not PopupPage)
            throw new InvalidOperationException("No Page in PopupStack");
        return navigation.PopModalAsync(false);
    }
}
