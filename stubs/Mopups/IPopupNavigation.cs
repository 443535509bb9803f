// Stand-in for the Mopups package: IPopupNavigation, which shows and closes popup pages.
using Mopups.Pages;

namespace Mopups.Interfaces;

public interface IPopupNavigation
{
    IReadOnlyList<PopupPage> PopupStack { get; }
    Task PushAsync(PopupPage page);
    Task PopAsync();
}
