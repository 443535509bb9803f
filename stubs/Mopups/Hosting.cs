// Stand-in for the Mopups package: ConfigureMopups and the popup navigation, a stack of popups over the window's page.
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

// Popups lie over the window's page, as Mopups adds them to the Android decor view: the page under them
// neither disappears nor reappears. The Android stand-in shows the top of PopupStack over the page.
sealed class PopupNavigation : IPopupNavigation
{
    readonly List<PopupPage> stack = new();

    public IReadOnlyList<PopupPage> PopupStack => stack;

    public Task PushAsync(PopupPage page) => MainThread.IsMainThread ? Push(page) : MainThread.InvokeOnMainThreadAsync(() => Push(page));

    public Task PopAsync() => MainThread.IsMainThread ? Pop() : MainThread.InvokeOnMainThreadAsync(Pop);

    Task Push(PopupPage page)
    {
        stack.Add(page);
        page.SendAppearing();
        return Task.CompletedTask;
    }

    Task Pop()
    {
        if (stack.Count == 0)
            throw new InvalidOperationException("No Page in PopupStack");
        var page = stack[^1];
        stack.RemoveAt(stack.Count - 1);
        page.SendDisappearing();
        return Task.CompletedTask;
    }
}
