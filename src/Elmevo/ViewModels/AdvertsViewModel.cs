/*
 * Drives a list of adverts on one screen. Initialize loads the categories from App.ApiService,
 * sets the default filters and runs one first fetch. After that, any change to SelectedType,
 * SelectedRange, SelectedCategory or SelectedVoivo reruns SearchCommand. SearchCommand turns the
 * filters into API arguments, filters by voivodeship on the client and passes the result to
 * AddAdverts, which rebuilds Adverts with display labels and alternating row colours.
 * ItemTappedCommand offers edit and delete on the user's own adverts, and call, SMS or email on
 * everyone else's. The _isInitialized flag keeps searches from running while Initialize is still
 * assigning the filters.
 */
using System.Collections.ObjectModel;
using Elmevo.Constants;
using GardaNor;
using GardaNor.Views;

namespace Elmevo.ViewModels
{
    public class AdvertsViewModel : BaseViewModel
    {
        private bool _isBusy;

        /// <summary>
        /// A new Command is built each time this property is read, and its parameter is expected to
        /// be the tapped AdvertsTab.
        /// </summary>
        public Command ItemTappedCommand
        {
            get
            {
                return new Command(async (e) =>
                {
                    var item = e as AdvertsTab;

                    string action;
                    // An advert counts as the user's own only when both id_uzyt and user match the
                    // stored Settings values. Owners get the edit/delete sheet, and the method
                    // returns before the contact sheet is shown.
                    if (item.id_uzyt == (Settings.IDUzytkownika) && item.user == (Constants.Settings.Login))
                    {
                        action = await Application.Current.MainPage.DisplayActionSheet("Co chcesz zrobić?", "Anuluj",
                            "", "Edytuj", "Usuń wpis");
                        if (action == "Zadzwoń")
                        {
                            await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(new Uri("tel:" + item.telefon));
                        }
                        else if (action == "SMS")
                        {
                            if (Microsoft.Maui.ApplicationModel.Communication.Sms.Default.IsComposeSupported)
                            {
                                var sms = new SmsMessage("", item.telefon);
                                await Microsoft.Maui.ApplicationModel.Communication.Sms.Default.ComposeAsync(sms);
                            }
                        }
                        else if (action == "Wyślij email")
                        {
                            try
                            {
                                EmailMessage message = new()
                                {
                                    To = new() { item.email }
                                };
                                await Microsoft.Maui.ApplicationModel.Communication.Email.ComposeAsync(message);
                            }
                            catch (FeatureNotSupportedException)
                            {
                                // Email is not supported on this device
                            }
                            catch (Exception)
                            {
                                // Some other exception occurred
                            }
                        }
                        else if (action == "Usuń wpis")
                        {
                            var res = await App.ApiService.RemoveAd(item.id_ogloszenia);
                            // Deletion counts as a success only when the response's tab text
                            // contains "popraw"; a null response or a null tab falls through to
                            // the error alert.
                            if (res?.tab?.ToString().Contains("popraw") == true)
                            {
                                await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert("Sukces", "Usunięto wpis!", "OK");
                            }
                            else
                            {
                                await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert("Błąd", "Błąd podczas usuwania wpisu!", "OK");
                            }
                            // The list is refreshed whether or not the delete succeeded.
                            SearchCommand.Execute(null);

                        }
                        else if (action == "Edytuj")
                        {
                            // Expects MainPage to be a FlyoutPage whose Detail is a
                            // NavigationPage. AddAdvert gets the tapped item here, while
                            // AddAdvertCommand opens it with no item.
                            var flyoutPage = Application.Current.MainPage as FlyoutPage;

                            var navigationPage = flyoutPage.Detail as NavigationPage;

                            await navigationPage.PushAsync(new AddAdvert(item));
                        }
                        return;
                    }

                    action = await Application.Current.MainPage.DisplayActionSheet("Co chcesz zrobić?", "Anuluj", "",
                        "Zadzwoń", "Wyślij SMS", "Wyślij email");
                    if (action == "Zadzwoń")
                    {
                        // The stored phone number is appended to "tel:" unchanged and handed to
                        // the platform launcher.
                        await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(new Uri("tel:" + item.telefon));
                    }
                    else if (action == "Wyślij SMS")
                    {
                        // When SMS compose isn't supported, this choice does nothing and shows no
                        // message.
                        if (Microsoft.Maui.ApplicationModel.Communication.Sms.Default.IsComposeSupported)
                        {
                            var sms = new SmsMessage("", item.telefon);
                            await Microsoft.Maui.ApplicationModel.Communication.Sms.Default.ComposeAsync(sms);
                        }
                    }
                    else if (action == "Wyślij email")
                    {
                        try
                        {
                            EmailMessage message = new()
                            {
                                To = new() { item.email }
                            };
                            await Microsoft.Maui.ApplicationModel.Communication.Email.ComposeAsync(message);
                        }
                        catch (FeatureNotSupportedException)
                        {
                            // Email is not supported on this device
                        }
                        catch (Exception)
                        {
                            // Some other exception occurred
                        }
                    }
                });
            }
        }

        public AdvertsViewModel()
        {
            Adverts = new();
            // Initialize is started without being awaited, so the constructor returns at once and
            // the filters and list fill in later.
            _ = Initialize();
        }

        private List<CategoryTab> _categories;
        public List<CategoryTab> Categories
        {
            get => _categories;
            set
            {
                _categories = value;
                RaisePropertyChanged(nameof(Categories));
            }
        }

        private object _selectedCategory;
        public object SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                // Every filter setter reruns the search, but SearchCommand returns at once until
                // Initialize has finished.
                _selectedCategory = value;
                RaisePropertyChanged(nameof(SelectedCategory));
                SearchCommand.Execute(null);
            }
        }

        private object _selectedRange;
        public object SelectedRange
        {
            get => _selectedRange;
            set
            {
                _selectedRange = value;
                RaisePropertyChanged(nameof(SelectedRange));
                SearchCommand.Execute(null);
            }
        }

        private object _selectedVoivo;
        public object SelectedVoivo
        {
            get => _selectedVoivo;
            set
            {
                _selectedVoivo = value;
                RaisePropertyChanged(nameof(SelectedVoivo));
                SearchCommand.Execute(null);
            }
        }

        public Command AddAdvertCommand
        {
            get
            {
                return new Command(async () =>
                {
                    var flyoutPage = Application.Current.MainPage as FlyoutPage;

                    var navigationPage = flyoutPage.Detail as NavigationPage;

                    await navigationPage.PushAsync(new AddAdvert());
                });
            }
        }

        public Command SearchCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Stops the searches started by the filter setters that Initialize calls,
                    // which would otherwise run while some filters are still null.
                    if (!_isInitialized)
                        return;

                    IsBusy = true;
                    // Type and range are mapped to codes: "Kupię" gives "2" and anything else "1";
                    // "Ogólnopolski" gives "1" and anything else "2". The category is sent by
                    // name, so the inserted "Wszystkie" entry goes as that string. The district
                    // comes from Preferences and is empty if none was stored.
                    var res = await App.ApiService.GetAdverts(SelectedType.ToString() == "Kupię" ? "2" : "1",
                                                              SelectedRange.ToString() == "Ogólnopolski" ? "1" : "2",
                                                              (SelectedCategory as CategoryTab).NazwaKategorii,
                                                              Settings.Login,
                                                              Settings.IDUzytkownika,
                                                              Preferences.Default.Get("district", string.Empty));

                    // The voivodeship is filtered on the client, by exact string match against the
                    // raw wojewodztwo value before AddAdverts adds its prefix. A failed search
                    // (null) goes to AddAdverts as it is.
                    if (res is not null && SelectedVoivo is not null && SelectedVoivo.ToString() != "Wszystkie")
                        res.tab = (res.tab.Where(q => q.wojewodztwo == this.SelectedVoivo?.ToString())).ToArray();

                    await AddAdverts(res);
                    // IsBusy is also cleared here because AddAdverts clears it only when at least
                    // one advert is added.
                    IsBusy = false;
                });
            }
        }

        private object _selectedType;
        public object SelectedType
        {
            get => _selectedType;
            set
            {
                _selectedType = value;
                RaisePropertyChanged(nameof(SelectedType));
                SearchCommand.Execute(null);
            }
        }

        private ObservableCollection<AdvertsTab> _adverts;
        public ObservableCollection<AdvertsTab> Adverts
        {
            get => _adverts;
            set
            {
                _adverts = value;
                RaisePropertyChanged(nameof(Adverts));
            }
        }

        internal async Task Initialize()
        {
            IsBusy = true;
            await Task.Delay(500);
            // Clearing the flag first makes the four filter assignments below skip their searches,
            // so only the one explicit fetch runs.
            _isInitialized = false;

            var categories = await App.ApiService.GetAdvertCategories();

            // If categories fail to load, the flag stays false and the filters stay unset, so no
            // later filter change can search.
            if (categories is null)
            {
                IsBusy = false;
                return;
            }

            var cat = categories.tab.ToList();
            // A "Wszystkie" entry is put at index 0 and selected by default.
            cat.Insert(0, new() { NazwaKategorii = "Wszystkie" });
            Categories = cat;
            SelectedCategory = Categories.First();
            SelectedRange = "Ogólnopolski";
            SelectedType = "Sprzedam";
            SelectedVoivo = "Wszystkie";

            // The literal "1", "1" codes match the defaults just set: SearchCommand maps
            // "Sprzedam" to "1" and "Ogólnopolski" to "1".
            var adverts = await App.ApiService.GetAdverts("1",
                                                       "1",
                                                       Categories.First().NazwaKategorii,
                                                       Constants.Settings.Login,
                                                       (Settings.IDUzytkownika),
                                                       Preferences.Default.Get("district", string.Empty));
            await AddAdverts(adverts);

            _isInitialized = true;
        }

        private bool _isInitialized;

        /// <summary>
        /// Adverts is first replaced with a new collection, so a failed or empty result leaves an
        /// empty list and a "Brak ogłoszeń!" alert rather than the previous items.
        /// </summary>
        private async Task AddAdverts(AdvertsResponse items)
        {
            Adverts = new();

            if (items == null || items.tab == null || items.tab.Length == 0)
            {
                await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert("Alert", "Brak ogłoszeń!", "OK");
                return;
            }

            foreach (var item in items.tab)
            {
                // Each item is copied into a new AdvertsTab, and only the copy gets the display
                // prefixes below.
                AdvertsTab tab = new AdvertsTab()
                {
                    data_dodania = item.data_dodania,
                    max_data = item.max_data,
                    akronim = item.akronim,
                    BgColor = item.BgColor,
                    cena = item.cena,
                    email = item.email,
                    id_ogloszenia = item.id_ogloszenia,
                    id_uzyt = item.id_uzyt,
                    kategoria = item.kategoria,
                    opis = item.opis,
                    telefon = item.telefon,
                    tytul = item.tytul,
                    typ_ogloszenia = item.typ_ogloszenia,
                    user = item.user,
                    wojewodztwo = item.wojewodztwo,
                    zasieg = item.zasieg,
                    zdjecie = item.zdjecie
                };

                // For example, a cena of "250" becomes "Cena: 250", while a null or empty cena
                // becomes "Do negocjacji".
                if (string.IsNullOrEmpty(tab.cena))
                {
                    tab.cena = "Do negocjacji";
                }
                else
                {
                    tab.cena = "Cena: " + tab.cena;
                }

                // A missing photo is replaced by a fixed placeholder image URL.
                if (string.IsNullOrEmpty(tab.zdjecie))
                {
                    tab.zdjecie = "https://images.example/img/nophoto.png";
                }

                tab.wojewodztwo = "Województwo: " + tab.wojewodztwo;
                tab.data_dodania = "Data dodania: " + tab.data_dodania;
                tab.max_data = "Ważne do: " + tab.max_data;

                // Row colours alternate against the previous row. In the light theme they go
                // White, then #efefef, then White again; in any other theme they go #3f3f3f, then
                // #3d3d3d, then #3f3f3f. The first row takes the theme's base colour.
                if (Adverts.LastOrDefault() == null)
                {
                    tab.BgColor = Constants.Settings.Theme == "light" ? Colors.White : Color.FromArgb("#3f3f3f");
                }
                else
                {
                    if (Elmevo.Constants.Settings.Theme == "light")
                        tab.BgColor = Adverts.LastOrDefault().BgColor == Colors.White ? Color.FromArgb("#efefef") : Colors.White;
                    else
                        tab.BgColor = Color.FromArgb("#3f3f3f").Equals(Adverts.LastOrDefault().BgColor) ? Color.FromArgb("#3d3d3d") : Color.FromArgb("#3f3f3f");
                }
                Adverts.Add(tab);
                // Cleared inside the loop, so it drops as soon as the first advert is added.
                IsBusy = false;
            }
        }
    }
}
