/*
 * Shows a list of adverts bound to an AdvertsViewModel and reacts to taps on them. When the tapped
 * advert's user id and login match the current settings, the user can edit it or delete it.
 * Otherwise the user can contact the advertiser by phone, SMS or email. After a delete, the page
 * reruns the view model's search. The back button replaces the whole main page with the menu.
 */
using Elmevo.Models;
using Elmevo.ViewModels;
using Microsoft.Maui.ApplicationModel.Communication;
using System;
using System.Diagnostics.CodeAnalysis;
using static Elmevo.Constants.Settings;

namespace GardaNor.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
[SuppressMessage("Interoperability", "CA1416:Waliduj zgodność z platformą", Justification = "<Oczekujące>")]
public partial class AdvertsPage : ContentPage
{
    /// <summary>
    /// The view model is kept in a field so the delete branch can rerun its search command.
    /// </summary>
    private AdvertsViewModel _vm;

    public AdvertsPage()
    {
        InitializeComponent();

        // The page binds to the same view model instance that the field holds.
        BindingContext = _vm = new AdvertsViewModel();

        // This replaces the page's whole resource dictionary with the one built by SetResources.
        Resources = Elmevo.Constants.Settings.SetResources();
    }

    private async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        var advert = e.Item as AdvertsTab;

        // The owner menu appears only when both the stored user id and the login match the advert;
        // if either differs, the contact menu is shown.
        if (advert.id_uzyt == IDUzytkownika && advert.user == Elmevo.Constants.Settings.Login)
        {

            // The result is the tapped button's text, so the string comparisons below must match
            // these labels exactly.
            var action = await DisplayActionSheet("Co chcesz zrobić?", "Anuluj", null, "Edytuj", "Usuń wpis");

            if (action == "Usuń wpis")
            {

                var reply = await App.ApiService.RemoveAd(advert.id_ogloszenia);

                // Success is judged by the response's tab text containing "popraw"; any other text,
                // a reply without a tab or no reply at all shows the error alert.
                if ((reply as IDictionary<string, object>)?.TryGetValue("tab", out var tab) == true && tab?.ToString().Contains("popraw") == true)
                    await Application.Current.MainPage.DisplayAlert("Sukces", "Usunięto wpis!", "OK");
                else
                    await Application.Current.MainPage.DisplayAlert("Błąd", "Błąd podczas usuwania wpisu!", "OK");

                // The search runs after both success and failure, so the list is refreshed either
                // way.
                _vm.SearchCommand.Execute(null);

            }
            else if (action == "Edytuj")
            {
            

                // The edit page opens only when the main page is a FlyoutPage whose detail is a
                // NavigationPage; otherwise nothing happens.
                if (Application.Current.MainPage is FlyoutPage flyout &&
                    flyout.Detail is NavigationPage navigationPage)
                {
                    await navigationPage.PushAsync(new AddAdvert(advert));
                }
            }

        }
        else
        {
            var action = await DisplayActionSheet("Co chcesz zrobić?", "Anuluj", null, "Zadzwoń", "Wyślij SMS", "Wyślij email");

            if (action == "Zadzwoń")
            {
                await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync("tel:" + advert.telefon);
            }
            else if (action == "Wyślij SMS")
            {
                // On devices that cannot compose SMS, this choice does nothing.
                if (Microsoft.Maui.ApplicationModel.Communication.Sms.Default.IsComposeSupported)
                {
                    var message = new Microsoft.Maui.ApplicationModel.Communication.SmsMessage(
                        "",  // nie wypełniamy wiadomości
                        advert.telefon       // numer telefonu
                    );

                    await Microsoft.Maui.ApplicationModel.Communication.Sms.Default.ComposeAsync(message);
                }
            }
            else if (action == "Wyślij email")
            {
                // Any error from the email composer is caught and ignored, so the user gets no
                // feedback.
                try
                {
                    var message = new Microsoft.Maui.ApplicationModel.Communication.EmailMessage
                    {
                        To = new System.Collections.Generic.List<string> { advert.email }
                    };
                    await Microsoft.Maui.ApplicationModel.Communication.Email.ComposeAsync(message);
                }
                catch (FeatureNotSupportedException)
                {
                    // brak wsparcia dla in
                }
                catch (Exception)
                {
                    // inny błąd
                }
            }
        }


    }



    /// <summary>
    /// Instead of popping back, this sets a new MenuPage as the main page and discards the current
    /// navigation stack.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        Application.Current.MainPage = new MenuPage();
        return true; // wyłącza domyślne zachowanie back-button
    }
}
