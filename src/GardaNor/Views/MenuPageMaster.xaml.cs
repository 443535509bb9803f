/*
 * Loads the menu page from XAML, binds it to a new view model, exposes its list publicly, and
 * calls RefreshBurger each time the page appears.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace GardaNor.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MenuPageMaster : ContentPage
{

    private readonly MenuPageMasterViewModel _vm;

    public ListView ListView;

    public MenuPageMaster()
    {
        InitializeComponent();

        this.BindingContext = _vm = new MenuPageMasterViewModel();

        // Set after InitializeComponent, which is what creates MenuItemsListView.
        ListView = MenuItemsListView;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        _vm.RefreshBurger();
    }
}
