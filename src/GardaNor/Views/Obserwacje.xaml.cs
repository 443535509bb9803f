/*
 * Lists observations through a view model that is initialised again on each appearance, including
 * on return from NowaObserwacjaPage, which the add button pushes.
 */
using Elmevo.Constants;
using Elmevo.ViewModels;

namespace GardaNor.Views;

public partial class Obserwacje : ContentPage
{
    ObserwacjeViewModel _vm;

    public Obserwacje()
    {
        InitializeComponent();
        BindingContext = _vm = new ObserwacjeViewModel();
        Resources = Settings.SetResources();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await _vm.Init();
    }

    private async void Dodaj_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new NowaObserwacjaPage());
    }
}
