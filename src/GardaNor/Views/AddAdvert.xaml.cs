/*
 * Shows the page for adding an advert, optionally built from an AdvertsTab, and binds it to an
 * AddAdvertViewModel. Each time the page appears, Android's soft keyboard is set to resize the
 * window, and the view model loads its data. A button click marks the view model busy.
 */
using Elmevo.Constants;
using Elmevo.Models;
using Elmevo.ViewModels;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;

namespace GardaNor.Views;

public partial class AddAdvert : ContentPage
{
    private readonly AddAdvertViewModel _vm;
    public AddAdvert()
    {
        InitializeComponent();
        Title = "Dodaj ogłoszenie";
        // The same instance goes to _vm and BindingContext, so the code-behind and the bindings
        // share one state.
        BindingContext = _vm = new AddAdvertViewModel();
        Resources = Settings.SetResources();
    }

    public AddAdvert(AdvertsTab model)
    {
        InitializeComponent();
        Title = "Dodaj ogłoszenie";
        BindingContext = _vm = new AddAdvertViewModel(model);
        Resources = Settings.SetResources();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            Microsoft.Maui.Controls.Application.Current.On<Microsoft.Maui.Controls.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
        }
        // Initialize runs only while no category is selected, so a page that reappears after a
        // choice keeps it.
        if (_vm.SelectedCategory == null)
        {
            await _vm.Initialize();
        }
    }

    private void Button_Clicked(object sender, EventArgs e)
    {
        Dispatcher.Dispatch(() => { _vm.IsBusyAdvert = true; });
    }
}
