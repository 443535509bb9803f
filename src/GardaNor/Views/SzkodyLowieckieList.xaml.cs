/*
 * Binds the damage list page to one view model, held in _vm so each appearance reuses the same
 * instance.
 */
using Elmevo.Constants;
using Elmevo.ViewModels;

namespace GardaNor.Views;

public partial class SzkodyLowieckieList : ContentPage
{
    SzkodaLowieckaListViewModel _vm;

    public SzkodyLowieckieList()
    {
        InitializeComponent();
        BindingContext = _vm = new SzkodaLowieckaListViewModel();
        Resources = Settings.SetResources();
        // Adding damages is a club setting from the login.
        if (!Settings.SzkodyLowieckieDodawanie)
            ToolbarItems.Clear();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Runs on every appearance, not just the first, so returning to the page initialises the
        // view model again.
        _vm.Init();
    }
}
