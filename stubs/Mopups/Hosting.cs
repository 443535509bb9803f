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

// Popups are modal pages of the current window; the top modal page is the top popup. As with Mopups'
// overlay, the page below stays shown: it gets no Disappearing on a push nor Appearing on a pop.
sealed class PopupNavigation : IPopupNavigation
{
    static readonly System.Reflection.FieldInfo HasAppeared =
        typeof(Page).GetField("_hasAppeared", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

    static INavigation Navigation =>
        Application.Current?.Windows.FirstOrDefault()?.Page?.Navigation
        ?? throw new InvalidOperationException("No window page to show a popup on");

    // The page under the popup (the top non-popup modal page, else the window's page) counts as not
    // shown while a popup is pushed and as shown while one is popped, so MAUI's Disappearing and
    // Appearing calls stop at it and do not reach the pages it holds.
    static async Task Keeping(INavigation navigation, bool shown, Func<Task> change)
    {
        var below = navigation.ModalStack.LastOrDefault(p => p is not PopupPage) ?? Application.Current.Windows[0].Page;
        bool was = (bool)HasAppeared.GetValue(below);
        HasAppeared.SetValue(below, shown);
        try
        {
            await change();
        }
        finally
        {
            HasAppeared.SetValue(below, was);
        }
    }

    public Task PushAsync(PopupPage page) => Keeping(Navigation, false, () => Navigation.PushModalAsync(page, false));

    public Task PopAsync()
    {
        var navigation = Navigation;
        if (navigation.ModalStack.LastOrDefault() is not PopupPage)
            throw new InvalidOperationException("No Page in PopupStack");
        return Keeping(navigation, true, () => navigation.PopModalAsync(false));
    }
}
