/*
 * Page for collective hunts: each time it appears it reapplies resources, reads the stored
 * district and address, and loads through GetAsync, hiding the loader and alerting when that
 * throws.
 */
using System.Collections.ObjectModel;
using Elmevo.ViewModel;

namespace GardaNor;

public partial class Polowania : ContentPage
{
    ObservableCollection<PolowaniaModel> polowania;
    string selected_district = string.Empty;
    string address = string.Empty;
    /// <summary>
    /// Read once at construction, so later login changes are not seen here.
    /// </summary>
    string login = Elmevo.Constants.Settings.Login;
    string id = string.Empty;
    string data_polowania = string.Empty;

    public Polowania()
    {
        InitializeComponent();
        Title = "Zbiorówki";
        polowania = new ObservableCollection<PolowaniaModel>();
    }

    /// <summary>
    /// Reloads the collective hunts of the district chosen in the menu each time the page shows.
    /// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        Resources = Elmevo.Constants.Settings.SetResources();
        selected_district = Preferences.Default.Get("district", string.Empty);
        address = Preferences.Default.Get("address", string.Empty);
        try
        {
            await GetAsync();
        }
        catch
        {
            // Any exception lands here; hiding the loader keeps the page from spinning forever.
            Loading_Layout.IsVisible = false;
            await DisplayAlert("Plan polowań zbiorowych", "Brak dostępu do API", "OK");
        }
    }
}
