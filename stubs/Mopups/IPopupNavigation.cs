// Stand-in for the Mopups package: IPopupNavigation, which shows and closes popup pages.
using Mopups.Pages;

namespace Mopups.Interfaces;

public interface IPopupNavigation
{
    Task PushAsync(PopupPage page);
    Task PopAsync();
}
