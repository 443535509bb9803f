using Elmevo.Constants;
using Elmevo.ViewModels;

namespace GardaNor.Views;

public partial class NowaObserwacjaPage : ContentPage
{
    NowaObserwacjaViewModel _vm;

    public NowaObserwacjaPage()
    {
        InitializeComponent();
        BindingContext = _vm = new NowaObserwacjaViewModel();
        Resources = Settings.SetResources();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // The grounds are loaded once; coming back to the page keeps the entered species.
        if (_vm.Lowiska.Count == 0)
            await _vm.Init();
    }
}
