/*
 * Runs the app's main menu page and, while it lives, the background flow of GPS data to the
 * server. The constructor copies the settings row with ID "1" into the static Settings, enables
 * buttons from those flags, builds the toolbar and takes over the process-wide geolocator.
 * OnAppearing fills the district picker from the API, starts the rotating ads and may show a
 * birthday popup. Each position fix reads the localization row with ID "1" and either posts route
 * points and the shared position to the `address` endpoint or queues them in Coordinates_Temp. The
 * static `listening` and `syncing` link the page to the single Sync loop that drains that queue.
 */
using Microsoft.Maui.ApplicationModel;
using System.Collections.Specialized;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Application = Microsoft.Maui.Controls.Application;
using System.Text;
using System.Globalization;
using System.Net;
using GeolocatorPlugin.Abstractions;
using GeolocatorPlugin;
using SQLite;
using System.Timers;
using Elmevo.ViewModel;
using Elmevo.Constants;
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Maui.Extensions;

namespace GardaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPageDetail : ContentPage
    {
        /// <summary>
        /// Shared geolocator from CrossGeolocator.Current; one instance serves every menu page, so
        /// the constructor moves the PositionChanged handler onto the newest page.
        /// </summary>
        private IGeolocator locator;
        /// <summary>
        /// Synchronous connection to settings2.db3; only the Settings row with ID "1" is read or
        /// rewritten.
        /// </summary>
        SQLiteConnection db_settings;
        /// <summary>
        /// Async connection to localization.db3, holding the Localization row with ID "1"
        /// (recording state and distance threshold) and the Coordinates_Temp upload queue.
        /// </summary>
        SQLiteAsyncConnection db_localization;
        string settings_path = System.IO.Path.Combine(FileSystem.AppDataDirectory, "settings2.db3");
        string localization_path = System.IO.Path.Combine(FileSystem.AppDataDirectory, "localization.db3");
        /// <summary>
        /// Restored from Preferences "district" and applied to the picker again in Districts'
        /// finally block after its items are reloaded.
        /// </summary>
        string selected_district = string.Empty;
        /// <summary>
        /// POST target for all position and route uploads, read from Preferences "address"; it
        /// stays empty when the key is missing.
        /// </summary>
        string address = string.Empty;
        /// <summary>
        /// ROUTE value of the localization row, read in OnAppearing only to choose the rec_stop
        /// icon ("Tak" means recording).
        /// </summary>
        string rec = string.Empty;
        /// <summary>
        /// The next six fields are refreshed from the localization row on every position fix;
        /// `distances` is parsed with the invariant culture as a threshold in metres.
        /// </summary>
        string distances = string.Empty;
        string route = string.Empty;
        string route_name = string.Empty;
        string route_ident = string.Empty;
        string route_share = string.Empty;
        string position = string.Empty;
        /// <summary>
        /// Shared client used only by district_SelectedIndexChanged; the upload methods and Sync
        /// create their own clients.
        /// </summary>
        WebClient wb;
        /// <summary>
        /// Set while Districts runs, so a repeated OnAppearing doesn't start a second overlapping
        /// load of the picker.
        /// </summary>
        bool busy_districts;
        ToolbarItem helpItem;
        ToolbarItem rec_stop;
        ToolbarItem Gps_Button;
        ToolbarItem LogoutItem;
        Popup popup;
        /// <summary>
        /// Created again by each AdLogic call and stopped in OnDisappearing.
        /// </summary>
        System.Timers.Timer _timer;
        /// <summary>
        /// Index of the ad on screen, cycling from 0 to maxAdId, where maxAdId is the last index
        /// that has an image URL.
        /// </summary>
        int adId = 0;
        int maxAdId = 5;
        /// <summary>
        /// Stops the birthday query from running more than once for this page instance, even when
        /// the first response is empty.
        /// </summary>
        private bool _doOnce = false;
        /// <summary>
        /// Birthday entries still to show; the first is on screen and closePopup removes it.
        /// </summary>
        private List<UrodzinyItem> _urodziny;
        /// <summary>
        /// The reference points start at 0,0, so the first fix, measured from 0,0, is normally far
        /// beyond the threshold and is sent or queued at once.
        /// </summary>
        double last_route_lat;
        double last_route_lon;
        double last_position_lat;
        double last_position_lon;
        /// <summary>
        /// Newest menu page; each Sync pass ends by calling Sync on this instance.
        /// </summary>
        static MenuPageDetail listening;
        /// <summary>
        /// Set by Sync and not cleared in this class, so menu pages built later don't start a
        /// second loop.
        /// </summary>
        static bool syncing;
        /// <summary>
        /// The constructor must run InitializeComponent before touching named XAML elements, and
        /// must load Settings from the database before enabling buttons from its flags.
        /// </summary>
        public MenuPageDetail()
        {
            // Makes the page its own binding source, so XAML bindings resolve against the page's
            // members.
            BindingContext = this;

            // Accounts of this member type get most buttons disabled at the end of the constructor
            // and never see the tips popup.
            bool isContr = Settings.TypCzlonka == "Org.kontr.";
         
            // The popup is built only when it hasn't been shown before; the same test guards
            // ShowPopup further down, so the popup is never null when shown.
            if (!Preferences.Default.ContainsKey("ArePopupsVisible2") && !isContr)
            {
                popup = new Popup
                {
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Start,
                    Content = new Frame
                    {
                        Margin = new Thickness(0,50), CornerRadius = 20, MaximumWidthRequest = 200, MinimumHeightRequest = 50, BackgroundColor = Color.FromArgb("#545353"),
                        Content = new Label
                        {
                            MaximumWidthRequest = 180,
                            MinimumHeightRequest = 50,
                            BackgroundColor = Color.FromArgb("#00000000"),
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalTextAlignment = TextAlignment.Center,
                            TextColor = Colors.White,
                            Text = "Wiesz już wszystko na temat ELMEVO? Zerknij na instrukcję może czegoś się dowiesz?"
                        }
                    }
                };
            }

            // Creates the XAML-named controls; every line below that touches Komunikaty_Button,
            // district, Polowania_Button and the rest depends on it.
            InitializeComponent();

            if (Settings.IsNewMessage)
                Komunikaty_Button.ImageSource = ImageSource.FromFile("komunikaty_1.png");


            // Toolbar order: help, recording, GPS (Android only), logout.
            helpItem = new ToolbarItem()
            {
                IconImageSource = "helpandroid.png"
            };
            helpItem.Clicked += HelpItem_Clicked;
            this.ToolbarItems.Add(helpItem);

            // Starts with the play icon; OnAppearing replaces it with "stop" or "rec" from the
            // stored ROUTE value.
            rec_stop = new ToolbarItem()
            {
                IconImageSource = "play_circle.png",
                Text = "rec_stop"
            };
            rec_stop.Clicked += rec_stop_Clicked;
            this.ToolbarItems.Add(rec_stop);

            // The GPS button exists only on Android; on other platforms the field stays null.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                Gps_Button = new ToolbarItem()
                {
                    IconImageSource = "gps_off25.png",
                    Text = "Gps_Button"
                };
                Gps_Button.Clicked += Gps_Button_Clicked;
                this.ToolbarItems.Add(Gps_Button);
            }

            LogoutItem = new ToolbarItem()
            {
                IconImageSource = "wylogujandroid.png"
            };
            LogoutItem.Clicked += Wyloguj_Button_Clicked;
            this.ToolbarItems.Add(LogoutItem);

 
            Title = "Menu";

            // Month test: months 8–12 and 1–2 give the first label, and months 3–7 the second. For
            // example, February (2 < 3) shows the first label and March shows the second.
            // Polowania_Button_Clicked repeats the same test to choose the page it opens.
            if (DateTime.Now.Month > 7 || DateTime.Now.Month < 3)
            {
                Polowania_Button.Text = "Zbiorówki";
                Polowania_Button.ImageSource = ImageSource.FromFile("hunter.png");
            }
            else
            {
                Polowania_Button.Text = "Prace gosp.";
                Polowania_Button.ImageSource = ImageSource.FromFile("prace.png");

                // The Zarzad flag can disable the button only in the months 3–7 branch.
                if (Settings.Zarzad == "N") Polowania_Button.IsEnabled = false;
            }


            Preferences.Default.Set("loading", "LastLogin");

            // Each page instance opens its own connections; Sync, started from the first page,
            // keeps using that page's connection and address.
            db_settings = new SQLiteConnection(settings_path);
            db_localization = new SQLiteAsyncConnection(localization_path);
            wb = new WebClient();
            locator = CrossGeolocator.Current;
            // Only the newest menu page records; the one it replaces stops. The upload loop (Sync)
            // runs once for the app, and each pass is made by the newest menu page.
            if (listening != null)
                locator.PositionChanged -= listening.Locator_PositionChanged;
            // `listening` is updated before this page subscribes, so the next Sync pass already
            // runs on this page.
            listening = this;
            locator.PositionChanged += Locator_PositionChanged;
            locator.PositionError += Locator_PositionErrorAsync;
            // Starts listening with a minimum time of 1 second, a minimum move of 30 metres and no
            // heading; the call isn't awaited, so the constructor goes on at once.
            locator.StartListeningAsync(TimeSpan.FromSeconds(1), 30, false);

            // The picker is emptied here; Districts refills it from the API in OnAppearing.
            district.Items.Clear();

            if (Preferences.Default.ContainsKey("district"))
            {
                selected_district = Preferences.Default.Get("district", string.Empty);
            }

            if (Preferences.Default.ContainsKey("address"))
            {
                address = Preferences.Default.Get("address", string.Empty);
            }

            // Only the row with ID "1" is copied into the static Settings; with no such row,
            // Settings keeps whatever values it already had.
            foreach (var a in db_settings.Table<Elmevo.db.Settings>())
            {
                if (a.ID == "1")
                {
                    Settings.Login = a.LOGIN;
                    Settings.ShowFinancialInfo = a.ShowFinancialInfo;
                    user.Text = a.LOGIN;
                    Settings.Theme = a.THEME;
                    Settings.WpisOld = a.WPIS_OLD;
                    Settings.WpisNew = a.WPIS_NEW;
                    Settings.OdstrzałyJednoznaczne = a.ODSTRZALY_JEDNOZNACZNE;
                    Settings.StrazGraniczna = a.STRAZ_GRANICZNA;
                    Settings.PowiadomLowczego = a.POWIADOM_LOWCZEGO;
                    Settings.SMS = a.SMS;
                    Settings.CzasZmiany = a.CZAS_ZMIANY;
                    Settings.DokladnaGodzina = a.DOKLADNA_GODZINA;
                    Settings.NazwiskoSztywne = a.NAZWISKO_SZTYWNE;
                    Settings.Wpis = a.WPIS;
                    Settings.Plan = a.PLAN;
                    Settings.TypeUser = a.CONFIGURATION_TYPE;
                    Settings.ShareRoute = a.CONFIGURATION_LINE;
                    Settings.Districts = a.DISTRICTS;
                    Settings.BlokujCzasPoPolowaniu = a.BlokujCzasPoPolowaniu;
                    break;
                }
            }

            // Runs after Settings has been filled from the row, so it sees this login's values.
            Resources = Settings.SetResources();

            // Wpis gates both new-entry buttons; WpisOld and WpisNew then choose which of the two
            // is enabled.
            if (Settings.Wpis == "1")
            {
                Nowy_Wpis_Button.IsEnabled = Settings.WpisOld == "1";
                Nowy_Wpis_Mapa_Button.IsEnabled = Settings.WpisNew == "1";
            }
            else
            {
                Nowy_Wpis_Button.IsEnabled = false;
                Nowy_Wpis_Mapa_Button.IsEnabled = false;
            }

            Wykonanie_Planu_button.IsEnabled = Settings.Plan == "1";

            // The configuration button leads to FinancialInfoView and is enabled only by the
            // ShowFinancialInfo flag.
            Konfiguracja_Button.IsEnabled = Settings.ShowFinancialInfo == "1";

            // Async void call with no await; the constructor doesn't wait for it.
            CheckGPSAsync();

            // Only the first menu page starts the upload loop; later pages are picked up through
            // `listening`.
            if (!syncing)
                Sync();

            // Placed after the flag-based enabling so that, for this account type, it overrides
            // those results and also dims the buttons to opacity 0.4.
            if (isContr)
            {
                Nowy_Wpis_Button.IsEnabled = false;
                Nowy_Wpis_Button.Opacity = 0.4;
                Nowy_Wpis_Mapa_Button.IsEnabled = false;
                Nowy_Wpis_Mapa_Button.Opacity = 0.4;
                Komunikaty_Button.IsEnabled = false;
                Komunikaty_Button.Opacity = 0.4;
                Wykonanie_Planu_button.IsEnabled = false;
                Wykonanie_Planu_button.Opacity = 0.4;
                Mapy_Button.IsEnabled = false;
                Mapy_Button.Opacity = 0.4;
                Konfiguracja_Button.IsEnabled = false;
                Konfiguracja_Button.Opacity = 0.4;
                Polowania_Button.IsEnabled = false;
                Polowania_Button.Opacity = 0.4;
            }
            else
            {
                // The preference is written right after the popup is shown, so later pages neither
                // build nor show it.
                if (!Preferences.Default.ContainsKey("ArePopupsVisible2") && !isContr)
                {
                    this.ShowPopup(popup, new PopupOptions
                    {
                        CanBeDismissedByTappingOutsideOfPopup = true,
                        PageOverlayColor = Color.FromArgb("#00000000")
                    });
                    Preferences.Default.Set("ArePopupsVisible2", true);
                }
            }
        }

        /// <summary>
        /// Opens the help document in the system handler without awaiting the result.
        /// </summary>
        private void HelpItem_Clicked(object sender, EventArgs e)
        {
            Launcher.OpenAsync("https://docs.example/help/Mobile.pdf");
        }

        /// <summary>
        /// When no ad configuration is loaded, nothing happens and adImage keeps its XAML
        /// visibility. maxAdId becomes the index just before the first empty URL among UrlImage1 to
        /// UrlImage5. For example, with 1 and 2 set and 3 empty, maxAdId is 2 and ads 0, 1 and 2
        /// rotate. Image 0 is loaded first with caching disabled; later swaps use caching.
        /// </summary>
        private void AdLogic()
        {
            if (Settings.ReklamyTest == null)
                return;

            // Ads show only when Preferences "reklamy" is "tak"; otherwise no timer is started.
            adImage.IsVisible = Preferences.Default.Get("reklamy", string.Empty).ToString().Equals("tak");

            if (adImage.IsVisible)
            {
                // A new timer is made on every appearance; OnDisappearing stops the previous one,
                // so only the newest keeps firing.
                _timer = new System.Timers.Timer();

                _timer.Interval = 5000;

                _timer.Elapsed += _timer_Elapsed;

                _timer.Start();

                if (string.IsNullOrEmpty(Settings.ReklamyTest.UrlImage1))
                {
                    maxAdId = 0;
                }
                else if (string.IsNullOrEmpty(Settings.ReklamyTest.UrlImage2))
                {
                    maxAdId = 1;
                }
                else if (string.IsNullOrEmpty(Settings.ReklamyTest.UrlImage3))
                {
                    maxAdId = 2;
                }
                else if (string.IsNullOrEmpty(Settings.ReklamyTest.UrlImage4))
                {
                    maxAdId = 3;
                }
                else if (string.IsNullOrEmpty(Settings.ReklamyTest.UrlImage5))
                {
                    maxAdId = 4;
                }
                else
                {
                    maxAdId = 5;
                }

                adImage.Source = new UriImageSource
                {
                    Uri = new Uri(Settings.ReklamyTest.UrlImage0),
                    CachingEnabled = false
                };
            }
        }

        /// <summary>
        /// Async void override. The steps run in order: ads, then the district list (awaited), then
        /// the recording icon, then birthdays, so each later step waits for the districts API call.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            AdLogic();

            if (!busy_districts)
            {
                await Districts();

            }

            // With no localization row, `rec` keeps its earlier value (initially empty) and the
            // icon becomes "rec".
            foreach (var a in await db_localization.Table<Elmevo.db.Localization>().ToListAsync())
            {
                if (a.ID == "1")
                {
                    rec = a.ROUTE;
                    break;
                }
            }

            if (rec == "Tak")
            {
                rec_stop.IconImageSource = "stop";
            }
            else
            {
                rec_stop.IconImageSource = "rec";
            }

            // Birthdays need both the local preference and the server-side Settings flag. _doOnce
            // is checked only after this gate, so a page whose gate was closed can still query
            // later.
            if (Preferences.Default.Get("urodziny", string.Empty).ToString() == "tak" && Settings.PokazUrodziny == "1")
            {
                if (_doOnce)
                    return;

                _doOnce = true;
              
                // A null or empty response shows nothing, and _doOnce is already set, so this page
                // instance won't ask again.
                UrodzinyRoot response = await App.ApiService.Urodziny();

                if (response != null && response.tab != null && response.tab.Length > 0)
                {
                    _urodziny = response.tab.ToList();
                    var soln = _urodziny.First();

                    // An entry for the logged-in user opens the own-birthday popup; any other
                    // entry opens the popup that shows the person's name.
                    if (soln.id_uzyt == Settings.IDUzytkownika)
                    {
                        urodziny.IsVisible = true;
                        mojeUrodzinyPopup.IsVisible = true;
                    }
                    else
                    {
                        urodziny.IsVisible = true;
                        twojeUrodzinyPopup.IsVisible = true;
                        solenizantLabel.Text = soln.imie_nazwisko;
                    }
                }

            }
        }
        /// <summary>
        /// Opens the link paired with the image on screen; adId is advanced by the timer, so a tap
        /// during a fade opens the link of the incoming image.
        /// </summary>
        private void adTapped(object sender, EventArgs e)
        {
            switch (adId)
            {
                case 0:
                    Launcher.OpenAsync(Settings.ReklamyTest.OpenLink0);
                    break;
                case 1:
                    Launcher.OpenAsync(Settings.ReklamyTest.OpenLink1);
                    break;
                case 2:
                    Launcher.OpenAsync(Settings.ReklamyTest.OpenLink2);
                    break;
                case 3:
                    Launcher.OpenAsync(Settings.ReklamyTest.OpenLink3);
                    break;
                case 4:
                    Launcher.OpenAsync(Settings.ReklamyTest.OpenLink4);
                    break;
                case 5:
                    Launcher.OpenAsync(Settings.ReklamyTest.OpenLink5);
                    break;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread every 5 seconds; only the index is changed here, and image
        /// work is dispatched to the UI thread. With maxAdId 2 the sequence is 0, 1, 2, 0. With
        /// maxAdId 0 the index stays 0 and the same image fades out and in.
        /// </summary>
        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (adId == maxAdId)
            {
                adId = 0;
            }
            else
            {
                adId++;
            }

            Dispatcher.Dispatch(async () =>
            {
                switch (adId)
                {
                    case 0:
                        await SwapAd(new UriImageSource { Uri = new Uri(Settings.ReklamyTest.UrlImage0), CachingEnabled = true });
                        break;
                    case 1:
                        await SwapAd(new UriImageSource { Uri = new Uri(Settings.ReklamyTest.UrlImage1), CachingEnabled = true });
                        break;
                    case 2:
                        await SwapAd(new UriImageSource { Uri = new Uri(Settings.ReklamyTest.UrlImage2), CachingEnabled = true });
                        break;
                    case 3:
                        await SwapAd(new UriImageSource { Uri = new Uri(Settings.ReklamyTest.UrlImage3), CachingEnabled = true });
                        break;
                    case 4:
                        await SwapAd(new UriImageSource { Uri = new Uri(Settings.ReklamyTest.UrlImage4), CachingEnabled = true });
                        break;
                    case 5:
                        await SwapAd(new UriImageSource { Uri = new Uri(Settings.ReklamyTest.UrlImage5), CachingEnabled = true });
                        break;
                }
            });
        }

        /// <summary>
        /// Fades out over 1750 ms, swaps the source, then fades in over 1750 ms: 3.5 s of each 5 s
        /// interval.
        /// </summary>
        private async Task SwapAd(UriImageSource imageSource)
        {
            await adImage.FadeTo(0, 1750, Easing.Linear);
            adImage.Source = imageSource;
            await adImage.FadeTo(1, 1750, Easing.Linear);
        }

        /// <summary>
        /// The timer is stopped, not disposed; AdLogic creates a fresh one the next time the page
        /// appears.
        /// </summary>
        protected override void OnDisappearing()
        {
            if (_timer != null)
            {
                _timer.Stop();
            }
            base.OnDisappearing();
        }

        /// <summary>
        /// Uses the phone number of the birthday entry on screen; an empty number does nothing, and
        /// a failure to open the composer shows the number in an alert.
        /// </summary>
        private async void sms(object sender, EventArgs e)
        {
            try
            {
                if(!string.IsNullOrEmpty(_urodziny.First().telefon))
                {
                    var message = new SmsMessage("Wszystkiego Najlepszego z okazji urodzin. Niech Ci Bór Darzy, a św. Hubert ma w opiece.", _urodziny.First().telefon);
                    await Sms.Default.ComposeAsync(message);
                }
            }
            catch
            {
                await DisplayAlert("Błąd", "Błąd przy próbie otwarcia SMS. Nr telefonu: " + _urodziny.First().telefon, "OK");
            }
        }

        /// <summary>
        /// Same pattern as sms, but opens the phone dialer with the number of the entry on screen.
        /// </summary>
        private async void zadzwon(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(_urodziny.First().telefon))
                {
                    PhoneDialer.Open(_urodziny.First().telefon);
                }
            }
            catch
            {
                await DisplayAlert("Błąd", "Błąd przy próbie otwarcia połączenia. Nr telefonu: " + _urodziny.First().telefon, "OK");
            }
        }

        /// <summary>
        /// Drops the entry just closed. For example, with three entries, closing one leaves two and
        /// the next is shown; closing the last hides the whole birthday overlay. Both popup
        /// variants are hidden first, so only the one matching the new entry is left visible.
        /// </summary>
        private void closePopup(object sender, EventArgs e)
        {
            _urodziny.RemoveAt(0);

            if(_urodziny.Count > 0)
            {
                mojeUrodzinyPopup.IsVisible = false;
                twojeUrodzinyPopup.IsVisible = false;

                var soln = _urodziny.First();

                if (soln.id_uzyt == Settings.IDUzytkownika)
                {
                    urodziny.IsVisible = true;
                    mojeUrodzinyPopup.IsVisible = true;
                }
                else
                {
                    urodziny.IsVisible = true;
                    twojeUrodzinyPopup.IsVisible = true;
                    solenizantLabel.Text = soln.imie_nazwisko;
                }
            }
            else
            {
                urodziny.IsVisible = false;
                mojeUrodzinyPopup.IsVisible = false;
                twojeUrodzinyPopup.IsVisible = false;
            }
        }

        /// <summary>
        /// Replaces the picker items with the API's district list. On any failure an alert is shown
        /// and the picker stays empty. The finally block always reapplies the saved selection and
        /// releases busy_districts.
        /// </summary>
        private async Task Districts()
        {
            busy_districts = true;

            try
            {
                district.Items.Clear();

                List<string> items = await App.ApiService.PokazObwody();

                foreach (var item in items)
                {
                    district.Items.Add(item);
                }
            }
            catch
            {
                await DisplayAlert("Błąd - 0001", "Niepowodzenie autoryzacji lub błąd API", "OK");
            }
            finally
            {
                // Setting the selection can raise district_SelectedIndexChanged, which queries
                // messages awaiting confirmation for that district.
                district.SelectedItem = selected_district;

                busy_districts = false;
            }
        }

        private void Sync()
        {
            // Each pass runs on a new thread and, in finally, schedules the next one 5 seconds
            // after it ends, on the newest menu page. This keeps the queue draining whether or not
            // an error was thrown, with one pass at a time. Sending works only while the device
            // reports Internet access.
            syncing = true;
            // The lambda is async, so the new thread ends at its first await and the rest of the
            // pass continues on thread-pool threads.
            new Thread(async () =>
            {
                try
                {
                    // Without Internet access the pass sends nothing and goes straight to the
                    // 5-second wait in finally.
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        var table = db_localization.Table<Elmevo.db.Coordinates_Temp>();

                        if (await table.CountAsync() > 0)
                        {
                            // Position rows ("Położenie") are sent first with ZapiszPolozenie;
                            // every other row type goes in the second loop with ZapiszPunktyMapy,
                            // so each queued row falls into exactly one of the two loops.
                            foreach (var a in await table.ToListAsync())
                            {
                                if (a.RODZAJ_PUNKTU.Equals("Położenie"))
                                {
                                    using (WebClient wb = new WebClient())
                                    {
                                        var data = new NameValueCollection()
                                        {
                                            ["method"] = "ZapiszPolozenie",
                                            ["identyfikator"] = a.IDENTYFIKATOR,
                                            ["lat"] = a.LAT,
                                            ["lon"] = a.LON,
                                            ["typ_usera"] = a.TYP_USERA,
                                            ["login"] = a.LOGIN,
                                        };

                                        // A row is deleted once its upload has gone through; a
                                        // row whose upload throws stays queued for the next pass.
                                        try
                                        {
                                            // Posts to this page's `address`; the row is then
                                            // removed through this page's connection.
                                            await wb.UploadValuesTaskAsync(address, "POST", data);
                                            await db_localization.DeleteAsync(a);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }

                            await Task.Delay(2000);

                            // The table is read again, so rows deleted in the first loop and rows
                            // queued in the meantime are both taken into account.
                            foreach (var a in await table.ToListAsync())
                            {
                                if (a.RODZAJ_PUNKTU != "Położenie")
                                {
                                    using (WebClient wb = new WebClient())
                                    {
                                        var data = new NameValueCollection()
                                        {
                                            ["method"] = "ZapiszPunktyMapy",
                                            ["identyfikator"] = a.IDENTYFIKATOR,
                                            ["lat"] = a.LAT,
                                            ["lon"] = a.LON,
                                            ["nazwa"] = a.NAZWA,
                                            ["typ_usera"] = a.TYP_USERA,
                                            ["rodzaj_punktu"] = a.RODZAJ_PUNKTU,
                                            ["lp"] = "n/d",
                                            ["login"] = a.LOGIN,
                                            ["nazwa_sciezki"] = a.NAZWA_SCIEZKI,
                                            ["udostepnij"] = a.UDOSTEPNIJ
                                        };

                                        try
                                        {
                                            await wb.UploadValuesTaskAsync(address, "POST", data);
                                            await db_localization.DeleteAsync(a);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }

                            await Task.Delay(2000);
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    // The 5-second wait runs after success, failure or an empty queue alike, so
                    // passes never overlap.
                    await Task.Delay(5000);

                    listening.Sync();
                }
            }).Start();
        }

        public string GenerateIDSQL()
        {
            // Format "N" gives 32 hex digits without hyphens. The value is stored in LP, the key
            // by which Sync deletes a row once it is sent.
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Back replaces the whole navigation stack with a new Login page instead of leaving the
        /// app; returning true tells the platform the press was handled.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Application.Current.MainPage = new NavigationPage(new Login())
            {
                BarBackgroundColor = Color.FromArgb("#336633"),
                BarTextColor = Colors.White
            };

            return true;
        }

        /// <summary>
        /// Sets the locator's desired accuracy to 1 metre. When the locator isn't listening, the
        /// GPS icon is set to off.
        /// </summary>
        public async void CheckGPSAsync()
        {
            locator.DesiredAccuracy = 1;

            if (locator.IsListening)
            {
                if (!locator.IsListening)
                {
                    await locator.StartListeningAsync(TimeSpan.FromSeconds(10), 1);
                }
            }
            else
            {
                if (locator.IsListening)
                {
                    await locator.StopListeningAsync();
                }
                Gps_Button.IconImageSource = "gps_off25";
            }
        }

        /// <summary>
        /// Both branches open the system location settings screen as a new task and show the off
        /// icon; the on icon returns only when Locator_PositionChanged receives a fix while
        /// listening.
        /// </summary>
        private async void Gps_Button_Clicked(object sender, EventArgs e)
        {

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                if (!locator.IsListening)
                {
                    Gps_Button.IconImageSource = "gps_off25";

                    await Microsoft.Maui.ApplicationModel.Permissions.CheckStatusAsync<Microsoft.Maui.ApplicationModel.Permissions.LocationAlways>();

                    var intent = new Android.Content.Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                    intent.SetFlags(Android.Content.ActivityFlags.NewTask);
                    Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.StartActivity(intent);
                }
                else
                {
                    var intent = new Android.Content.Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                    intent.SetFlags(Android.Content.ActivityFlags.NewTask);
                    Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.StartActivity(intent);

                    Gps_Button.IconImageSource = "gps_off25";
                }
            }

        }

        /// <summary>
        /// On any location error the locator stops listening and the icon switches to off.
        /// </summary>
        private async void Locator_PositionErrorAsync(object sender, PositionErrorEventArgs e)
        {
            if (locator.IsListening)
            {
                await locator.StopListeningAsync();
            }

            Gps_Button.IconImageSource = "gps_off25";
        }

        /// <summary>
        /// Degrees to radians: 180° gives π.
        /// </summary>
        private double deg2rad(double deg)
        {
            return (deg * Math.PI / 180.0);
        }

        private double rad2deg(double rad)
        {
            return (rad / Math.PI * 180.0);
        }

        /// <summary>
        /// Spherical law of cosines: the central angle in degrees ×60 gives nautical miles, ×1.1515
        /// statute miles; 'K' converts to kilometres and 'N' to nautical miles, any other unit
        /// returns miles. For example, two points 0.001° of latitude apart on one meridian give
        /// 0.06 × 1.1515 = 0.06909 mi × 1.609344 ≈ 0.111 km.
        /// </summary>
        private double distance(double lat1, double lon1, double lat2, double lon2, char unit)
        {
            double theta = lon1 - lon2;
            double dist = Math.Sin(deg2rad(lat1)) * Math.Sin(deg2rad(lat2)) + Math.Cos(deg2rad(lat1)) * Math.Cos(deg2rad(lat2)) * Math.Cos(deg2rad(theta));
            // For identical points rounding can push the cosine just above 1, and Acos then
            // returns NaN; any comparison with NaN is false, so no point is sent.
            dist = Math.Acos(dist);
            dist = rad2deg(dist);
            dist = dist * 60 * 1.1515;

            if (unit == 'K')
            {
                dist = dist * 1.609344;
            }
            else if (unit == 'N')
            {
                dist = dist * 0.8684;
            }

            return (dist);
        }

        /// <summary>
        /// On every fix this handler rereads the localization row (recording state, threshold) and
        /// the settings row (group, user type, sharing flag), so changes made on other screens take
        /// effect on the next fix without restarting the locator.
        /// </summary>
        private async void Locator_PositionChanged(object sender, PositionEventArgs e)
        {
            #region check button
            if (locator.IsListening)
            {
                Gps_Button.IconImageSource = "gps_on25";
            }
            #endregion

            foreach (var a in await db_localization.Table<Elmevo.db.Localization>().ToListAsync())
            {
                if (a.ID == "1")
                {
                    distances = a.DISTANCE;
                    route = a.ROUTE;
                    position = a.POSITION;
                    route_name = a.ROUTE_NAME;
                    route_ident = a.ROUTE_IDENT;
                    route_share = a.ROUTE_SHARE;
                    position = a.POSITION;
                    break;
                }
            }

            // CONFIGURATION_GROUP is the identifier under which the shared position is stored, and
            // CONFIGURATION_TYPE is sent as the user type.
            var t = db_settings.Table<Elmevo.db.Settings>();

            string ident_group = string.Empty;
            string user_type = string.Empty;
            string share_position = string.Empty;

            foreach (var s in t)
            {
                if (s.ID == "1")
                {
                    ident_group = s.CONFIGURATION_GROUP;
                    user_type = s.CONFIGURATION_TYPE;
                    share_position = s.CONFIGURATION_YOU;
                    break;
                }
            }

            double lat = e.Position.Latitude;
            double lon = e.Position.Longitude;

            #region route
            if (route == "Tak")
            {
                // Distance in km × 1000 is compared with DISTANCE in metres. For example, with
                // DISTANCE "50" a move of 111 m exceeds it and a route point is sent or queued,
                // while a 40 m move is ignored.
                if ((distance(last_route_lat, last_route_lon, lat, lon, 'K') * 1000) > double.Parse(distances, CultureInfo.InvariantCulture))
                {
                    // After a point is sent or queued, it becomes the reference point, so the next
                    // distance check measures from this point.
                    last_route_lat = lat;
                    last_route_lon = lon;

                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        // Coordinates are formatted in the current culture; the comma replacement
                        // makes decimal-comma cultures produce a point too, e.g. "52,2297" becomes
                        // "52.2297".
                        await SaveRoute(route_ident, lat.ToString().Replace(",", "."), lon.ToString().Replace(",", "."), "Punkt ścieżki " + route_name, user_type, route_name, route_share, Settings.Login);
                    }
                    else
                    {
                        // Offline route points are queued as "Ścieżka" rows, which the second Sync
                        // loop sends with ZapiszPunktyMapy; the random LP key lets each row be
                        // deleted on its own.
                        Elmevo.db.Coordinates_Temp queued = new Elmevo.db.Coordinates_Temp()
                        {
                            IDENTYFIKATOR = route_ident,
                            LAT = lat.ToString().Replace(",", "."),
                            LON = lon.ToString().Replace(",", "."),
                            NAZWA = "Punkt ścieżki " + route_name,
                            TYP_USERA = user_type,
                            NAZWA_SCIEZKI = route_name,
                            UDOSTEPNIJ = route_share,
                            LOGIN = Settings.Login,
                            RODZAJ_PUNKTU = "Ścieżka",
                            LP = GenerateIDSQL()
                        };

                        await db_localization.InsertAsync(queued);
                    }
                }
            }
            #endregion

            #region position 
            // Position sharing is driven by CONFIGURATION_YOU == "T" in the settings row. It uses
            // the same DISTANCE threshold as route recording, but its own reference point,
            // last_position_lat/last_position_lon: the last position sent or queued.
            if (share_position == "T")
            {
                if ((distance(last_position_lat, last_position_lon, lat, lon, 'K') * 1000) > double.Parse(distances, CultureInfo.InvariantCulture))
                {
                    // Online, the server position is replaced: first removed, then after 2 seconds
                    // added at the new coordinates.
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        await RemovePoint(ident_group, Settings.Login);

                        await Task.Delay(TimeSpan.FromSeconds(2));

                        last_position_lat = lat;
                        last_position_lon = lon;

                        await AddPoint(ident_group, lat.ToString().Replace(",", "."), lon.ToString().Replace(",", "."), user_type, Settings.Login);
                    }
                    else
                    {
                        // Offline, earlier queued positions for this group and login are deleted
                        // first, so the queue holds at most one position per group and login: the
                        // newest.
                        await db_localization.ExecuteScalarAsync<string>("DELETE FROM COORDINATES_TEMP WHERE IDENTYFIKATOR == ? AND LOGIN = ? AND RODZAJ_PUNKTU = ?", ident_group, Settings.Login, "Położenie");

                        Elmevo.db.Coordinates_Temp queued = new Elmevo.db.Coordinates_Temp()
                        {
                            IDENTYFIKATOR = ident_group,
                            LAT = lat.ToString().Replace(",", "."),
                            LON = lon.ToString().Replace(",", "."),
                            NAZWA = "n/d",
                            TYP_USERA = user_type,
                            NAZWA_SCIEZKI = "n/d",
                            UDOSTEPNIJ = "n/d",
                            LOGIN = Settings.Login,
                            RODZAJ_PUNKTU = "Położenie",
                            LP = GenerateIDSQL()
                        };

                        last_position_lat = lat;
                        last_position_lon = lon;

                        await db_localization.InsertAsync(queued);
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Posts one route point right away; upload errors are caught and ignored, and the point
        /// isn't added to the Coordinates_Temp queue.
        /// </summary>
        private async Task SaveRoute(string ident, string lat, string lon, string name_p, string user_type, string name_route, string share, string login)
        {
            using (WebClient wb = new WebClient())
            {
                var data = new NameValueCollection()
                {
                    ["method"] = "ZapiszPunktyMapy",
                    ["identyfikator"] = ident,
                    ["lat"] = lat,
                    ["lon"] = lon,
                    ["nazwa"] = name_p,
                    ["typ_usera"] = user_type,
                    ["rodzaj_punktu"] = "Ścieżka",
                    ["lp"] = "n/d",
                    ["login"] = login,
                    ["nazwa_sciezki"] = name_route,
                    ["udostepnij"] = share
                };

                try
                {
                    await wb.UploadValuesTaskAsync(address, "POST", data);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Posts the current position with ZapiszPolozenie; errors are caught and ignored.
        /// </summary>
        private async Task AddPoint(string ident, string lat, string lon, string user_type, string login)
        {
            using (WebClient wb = new WebClient())
            {
                var data = new NameValueCollection()
                {
                    ["method"] = "ZapiszPolozenie",
                    ["identyfikator"] = ident,
                    ["lat"] = lat,
                    ["lon"] = lon,
                    ["typ_usera"] = user_type,
                    ["login"] = login,
                };

                try
                {
                    await wb.UploadValuesTaskAsync(address, "POST", data);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Asks the server with KasujPolozenie to drop the position stored for this group and
        /// login; errors are caught and ignored.
        /// </summary>
        private async Task RemovePoint(string ident, string login)
        {
            using (WebClient wb = new WebClient())
            {
                var data = new NameValueCollection()
                {
                    ["method"] = "KasujPolozenie",
                    ["identyfikator"] = ident,
                    ["login"] = login,
                };

                try
                {
                    await wb.UploadValuesTaskAsync(address, "POST", data);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Logging out rewrites the settings row: login, password, theme and the configuration
        /// fields are kept; DISTRICTS and the per-district permission flags are emptied and FIRST
        /// is set to 0. Then the app quits. Nothing changes in the database when no row has ID "1".
        /// </summary>
        private void Wyloguj_Button_Clicked(object sender, EventArgs e)
        {
            foreach (var a in db_settings.Table<Elmevo.db.Settings>())
            {
                if (a.ID == "1")
                {
                    Elmevo.db.Settings settings = new Elmevo.db.Settings()
                    {
                        ID = a.ID,
                        FIRST = 0,
                        LAST = a.LAST,
                        ADDRESS = a.ADDRESS,
                        LOGIN = a.LOGIN,
                        PASSWORD = a.PASSWORD,
                        THEME = a.THEME,
                        DISTRICTS = string.Empty,
                        CONFIGURATION_TYPE = a.CONFIGURATION_TYPE,
                        CONFIGURATION_INTERVAL = a.CONFIGURATION_INTERVAL,
                        CONFIGURATION_YOU = a.CONFIGURATION_YOU,
                        CONFIGURATION_LINE = a.CONFIGURATION_LINE,
                        CONFIGURATION_GROUP = a.CONFIGURATION_GROUP,
                        CZAS_ZMIANY = string.Empty,
                        DOKLADNA_GODZINA = string.Empty,
                        NAZWISKO_SZTYWNE = string.Empty,
                        ODSTRZALY_JEDNOZNACZNE = string.Empty,
                        PLAN = string.Empty,
                        POWIADOM_LOWCZEGO = string.Empty,
                        STRAZ_GRANICZNA = string.Empty,
                        WPIS = string.Empty,
                        WPIS_NEW = string.Empty,
                        WPIS_OLD = string.Empty,
                        REGULATIONS = a.REGULATIONS,
                        LAST_DISTRICT = a.LAST_DISTRICT,
                        SMS = string.Empty,
                        BlokujCzasPoPolowaniu = string.Empty
                    };

                    db_settings.Update(settings);
                    break;
                }
            }

            Application.Current.Quit();
        }

        /// <summary>
        /// The discarded index read throws when no district is selected (SelectedIndex -1), and the
        /// catch shows the "Brak obwodu" alert instead of opening the page. Preferences "log" is
        /// cleared before the page opens.
        /// </summary>
        private async void Nowy_Wpis_Button_Clicked(object sender, EventArgs e)
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await DisplayAlert("Brak internetu", "Funkcja niedostępna", "OK");
                return;
            }
            else
            {
                try
                {
                    _ = district.Items[district.SelectedIndex];
                    Preferences.Default.Set("log", string.Empty);
                    await Navigation.PushAsync(new Nowy_Wpis());
                }
                catch
                {
                    await DisplayAlert("Brak obwodu", "Funkcja niedostępna. Zaloguj się jeszcze raz.", "OK");
                    return;
                }
            }
        }

        private async void Nowy_Wpis_Mapa_Button_Clicked(object sender, EventArgs e)
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await DisplayAlert("Brak internetu", "Funkcja niedostępna", "OK");
                return;
            }
            else
            {
                try
                {
                    _ = district.Items[district.SelectedIndex];
                    Preferences.Default.Set("log", string.Empty);
                    await Navigation.PushAsync(new Wpis_Mapy());
                }
                catch
                {
                    await DisplayAlert("Brak obwodu", "Funkcja niedostępna. Zaloguj się jeszcze raz.", "OK");
                    return;
                }
            }
        }

        /// <summary>
        /// Same district check as the entry buttons, except the selected district is passed
        /// straight to the page.
        /// </summary>
        private async void Ewidencja_Button_Clicked(object sender, EventArgs e)
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await DisplayAlert("Brak internetu", "Funkcja niedostępna", "OK");
                return;
            }
            else
            {
                try
                {
                    await Navigation.PushAsync(new Ewidencja(district.Items[district.SelectedIndex]));
                }
                catch
                {
                    await DisplayAlert("Brak obwodu", "Funkcja niedostępna. Zaloguj się jeszcze raz.", "OK");
                    return;
                }
            }

        }

        /// <summary>
        /// Stores the selected district in Settings and Preferences, then asks Settings.Address,
        /// not the `address` field, for messages that need confirmation. A reply whose `tab` has
        /// any entries opens Do_Zatwierdzenia. Any failure, including a null selection or an empty
        /// reply body, is silently ignored.
        /// </summary>
        private async void district_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                selected_district = district.SelectedItem.ToString();
                Settings.Districts = selected_district;

                Preferences.Default.Set("district", selected_district);

                var data = new NameValueCollection
                {
                    ["method"] = "PokazKomunikatyzPotwierdzeniem",
                    ["nr_obw"] = selected_district,
                    ["login"] = Settings.Login
                };

                var response = await wb.UploadValuesTaskAsync(Settings.Address, "POST", data);
                string json = Encoding.UTF8.GetString(response);

                if (json != "")
                {
                    dynamic reply = Newtonsoft.Json.Linq.JObject.Parse(json);

                    if (reply.tab.Count > 0)
                    {
                        await Navigation.PushAsync(new Do_Zatwierdzenia());
                    }
                }
            }
            catch
            {
            }
        }

        private async void Komunikaty_Button_Clicked(object sender, EventArgs e)
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await DisplayAlert("Brak internetu", "Funkcja niedostępna", "OK");
                return;
            }
            else
            {
                try
                {
                    _ = district.Items[district.SelectedIndex];
                    await Navigation.PushAsync(new Komunikaty());
                }
                catch
                {
                    await DisplayAlert("Brak obwodu", "Funkcja niedostępna. Zaloguj się jeszcze raz.", "OK");
                    return;
                }
            }
        }

        private async void Wykonanie_Planu_button_Clicked(object sender, EventArgs e)
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await DisplayAlert("Brak internetu", "Funkcja niedostępna", "OK");
                return;
            }
            else
            {
                try
                {
                    _ = district.Items[district.SelectedIndex];
                    await Navigation.PushAsync(new Plan());
                }
                catch
                {
                    await DisplayAlert("Brak obwodu", "Funkcja niedostępna. Zaloguj się jeszcze raz.", "OK");
                    return;
                }
            }
        }

        /// <summary>
        /// This button checks no network; it asks for the LocationAlways permission and opens the
        /// map only when it is granted.
        /// </summary>
        private async void Mapy_Button_Clicked(object sender, EventArgs e)
        {
            var status = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<Microsoft.Maui.ApplicationModel.Permissions.LocationAlways>();
            if (status == PermissionStatus.Granted)
                await Navigation.PushAsync(new Mapa());
            else
                await DisplayAlert("Menu", "Musisz nadać pozwolenia do lokalizacji aby przejść do mapy.", "OK");
            
        }

        /// <summary>
        /// Needs only network access, not a selected district, and passes the current login to the
        /// page.
        /// </summary>
        private async void Konfiguracja_Button_Clicked(object sender, EventArgs e)
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await Application.Current.MainPage.DisplayAlert("Brak internetu", "Funkcja niedostępna", "OK");
                return;
            }
            
            await Navigation.PushAsync(new FinancialInfoView(Settings.Login));
        }

        /// <summary>
        /// Needs route sharing enabled in Settings. An icon of "rec" means not recording, so the
        /// start form (gps_view) opens. Otherwise recording stops: the icon returns to "rec" and
        /// the localization row is rewritten with ROUTE "Nie", an empty identifier and name, and
        /// sharing "N", keeping DISTANCE and POSITION.
        /// </summary>
        private async void rec_stop_Clicked(object sender, EventArgs e)
        {
            if (Settings.ShareRoute == "N")
            {
                await DisplayAlert("Menu", "Musisz włączyć opcję w konfiguracji.", "OK");
                return;
            }

            var table_localization = db_localization.Table<Elmevo.db.Localization>();

            // A string assigned as the icon becomes a FileImageSource, so the file name is
            // compared; the constructor's "play_circle.png" takes the stop branch.
            if (rec_stop.IconImageSource is FileImageSource fileImageSource && fileImageSource.File.Equals("rec"))
            {
                gps_view.IsVisible = true;
            }
            else
            {
                rec_stop.IconImageSource = "rec";

                foreach (var a in await table_localization.ToListAsync())
                {
                    if (a.ID == "1")
                    {
                        Elmevo.db.Localization localization = new Elmevo.db.Localization()
                        {
                            ID = "1",
                            DISTANCE = a.DISTANCE,
                            POSITION = a.POSITION,
                            ROUTE = "Nie",
                            ROUTE_IDENT = string.Empty,
                            ROUTE_NAME = string.Empty,
                            ROUTE_SHARE = "N",
                            LOGIN = Settings.Login
                        };

                        await db_localization.UpdateAsync(localization);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Closes the start form without changing the stored state.
        /// </summary>
        private void cancel_gps_Clicked(object sender, EventArgs e)
        {
            rec_stop.IconImageSource = "rec";
            gps_view.IsVisible = false;
        }

        /// <summary>
        /// Starts recording: the localization row gets ROUTE "Tak", the identifier and name from
        /// the form, and ROUTE_SHARE from the toggle. Locator_PositionChanged reads these on the
        /// next fix. With no row, only the icon and the form change.
        /// </summary>
        private async void save_gps_Clicked(object sender, EventArgs e)
        {
            rec_stop.IconImageSource = "stop";

            foreach (var a in await db_localization.Table<Elmevo.db.Localization>().ToListAsync())
            {
                if (a.ID == "1")
                {
                    Elmevo.db.Localization localization = new Elmevo.db.Localization()
                    {
                        ID = "1",
                        DISTANCE = a.DISTANCE,
                        POSITION = a.POSITION,
                        ROUTE = "Tak",
                        ROUTE_IDENT = gps_ident.Text,
                        ROUTE_NAME = gps_name_route.Text,
                        LOGIN = Settings.Login
                    };

                    if (gps_share.IsToggled)
                    {
                        localization.ROUTE_SHARE = "T";
                    }
                    else
                    {
                        localization.ROUTE_SHARE = "N";
                    }

                    await db_localization.UpdateAsync(localization);
                    break;
                }
            }

            gps_view.IsVisible = false;
        }

        /// <summary>
        /// Uses the same month split as the constructor's label choice: months 8–12 and 1–2 open
        /// Polowania, and months 3–7 open EconomicWorkPage with the login and selected district.
        /// </summary>
        private async void Polowania_Button_Clicked(object sender, EventArgs e)
        {
            if (DateTime.Now.Month > 7 || DateTime.Now.Month < 3)
            {
                await Navigation.PushAsync(new Polowania());
            }
            else
            {
                await Navigation.PushAsync(new EconomicWorkPage(Settings.Login, selected_district));
            }
        }
    }
}
