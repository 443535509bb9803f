/*
 * Builds the start page of the app: the constructor seeds default Preferences, opens three SQLite
 * files, creates any missing tables and default rows, restores the stored login row into the form,
 * and applies the stored theme with a date-dependent logo. Android gets its menu as secondary
 * toolbar items and iOS as a single toolbar item with a list of the same labels. OnAppearing fills
 * the Android toggle list and loads the district picker, and the menu handlers switch theme, reset
 * the identifier, clear cached coordinates, start offline work through Preferences, or compare the
 * app version with a server reply. MyAppCenter reads an embedded JSON file and starts App Center
 * only when it holds a key.
 */
using System.Linq;
using System.Collections.ObjectModel;
using Elmevo.ViewModel;
using Elmevo.db;
using static MauiEx.AutoSuggestBox; 
using MauiEx;
using Newtonsoft.Json;
using AutoSuggestBox = MauiEx.AutoSuggestBox;
using Microsoft.Maui.Storage;
using Microsoft.AppCenter;
using System.Security.Cryptography;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;



namespace GardaNor
{
    #region Main
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        /// <summary>
        /// Instance of ViewModelPopupLogin.
        /// </summary>
        private ViewModelPopupLogin ViewModelPL
        {
            // Nothing is cached on the page; every read returns the shared Instance of the view
            // model.
            get { return ViewModelPopupLogin.Instance; }
        }

        /// <summary>
        /// Chooses the logo by the device's local date. A holiday image is loaded from the app
        /// portal address regardless of isLightMode, and only on other days does isLightMode pick
        /// the bundled "logo" or "logo_white". For example, on 24 December the first test fails (24
        /// &gt; 30 is false) and the second passes (24 &gt; 22 and 24 &lt; 27), so the December
        /// image is used.
        /// </summary>
        private void SetLogoSource(bool isLightMode)
        {
            
            // Only the month and day are compared, so the year plays no part.
            var today = DateTime.Now.Date;

            // Nowy Rok — 31 grudnia
            if ((today.Month == 12 && today.Day > 30) || (today.Month == 1 && today.Day < 1))
                logo.Source = ImageSource.FromUri(new Uri(Elmevo.Constants.Settings.AppPortalAddress + "images/logo_NewYear.png"));

            // Mikołajki
            else if (today.Month == 12 && today.Day > 22 && today.Month == 12 && today.Day < 27)
                logo.Source = ImageSource.FromUri(new Uri(Elmevo.Constants.Settings.AppPortalAddress + "images/logo_Mikolaj.png"));

            // Wielkanoc — 4-6 kwietnia
            else if (today.Month == 4 && today.Day > 3 && today.Month == 4 && today.Day < 7)
                logo.Source = ImageSource.FromUri(new Uri(Elmevo.Constants.Settings.AppPortalAddress + "images/logo_Wielkanoc.png"));

            // Default logo
            else
                logo.Source = isLightMode ? "logo" : "logo_white";
        }
        /// <summary>
        /// Settings, cached coordinates and localization live in three separate SQLite files under
        /// the app data directory, each opened once in the constructor.
        /// </summary>
        string settings_path = Path.Combine(FileSystem.AppDataDirectory, "settings2.db3");
        string coordinates_path = Path.Combine(FileSystem.AppDataDirectory, "coordinates.db3");
        string localization_path = Path.Combine(FileSystem.AppDataDirectory, "localization.db3");
        /// <summary>
        /// Starts empty and is filled from the THEME column of settings row "1". When that row is
        /// created in the constructor, this field keeps its empty value, so the fallback light
        /// colours apply.
        /// </summary>
        string theme = string.Empty;

        string address = string.Empty;
        string selected_district = string.Empty;
        string districts = string.Empty;
        string last_district = string.Empty;
        string regulations = string.Empty;

        /// <summary>
        /// Copied from the FIRST column of the settings row.
        /// </summary>
        int first;
        /// <summary>
        /// Appended as the last path segment of the message URL in About_Clicked. Refresh_Clicked
        /// resets it to empty.
        /// </summary>
        string used_address = string.Empty;

        /// <summary>
        /// These connections are opened in the constructor with storeDateTimeAsTicks set to false
        /// and stay open for the life of the page.
        /// </summary>
        public SQLite.SQLiteConnection db_settings;
        public SQLite.SQLiteConnection db_coordinates;
        public SQLite.SQLiteConnection db_localization;

        #region Main

        /// <summary>
        /// The constructor's order matters: Preferences defaults come before OnAppearing reads
        /// them, identCollection exists before identifiers are loaded, the picker handler is
        /// attached before districts are added, and the settings row is read before the theme is
        /// applied.
        /// </summary>
        public Login()
        {
            InitializeComponent();
            var appVersionInfo = VersionTracking.CurrentVersion;
            appVersion.Text = "Wersja aplikacji: " + appVersionInfo;

            var contentView = base.Content;

            base.Content = new ScrollView
            {
                Content = contentView
            };

            Title = "Elmevo Mobile";
            Content = navigationDrawer;

            // The setter hides both the spinner and its overlay shadow together.
            IsSpinnerVisible = false;

            // Each default is written only when its key is missing, so a value the user has
            // already changed is kept. OnAppearing reads these "tak"/"nie"/"0" values to label the
            // Android toggles.
            if (!Preferences.Default.ContainsKey("compass"))
            {
                Preferences.Default.Set("compass", "nie");
            }

            if (!Preferences.Default.ContainsKey("urodziny"))
            {
                Preferences.Default.Set("urodziny", "tak");
            }

            if (!Preferences.Default.ContainsKey("wyjscieZaLowisko"))
            {
                Preferences.Default.Set("wyjscieZaLowisko", "tak");
            }

            if (!Preferences.Default.ContainsKey("reklamy"))
            {
                Preferences.Default.Set("reklamy", "tak");
            }

            if (!Preferences.Default.ContainsKey("dodziewiatej"))
            {
                Preferences.Default.Set("dodziewiatej", "0");
            }


            // On iOS one "more" toolbar item is added, and the list carries the same labels as the
            // Android overflow items.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {

                ToolbarItem moreItem = new ToolbarItem
                {
                    IconImageSource = "more.png",
                    Text = "more"
                };
                moreItem.Clicked += More_Clicked;

                ToolbarItems.Add(moreItem);

                List<string> more_items = new List<string>();

                more_items.Add("Jasna kompozycja");
                more_items.Add("Ciemna kompozycja");
                more_items.Add("Zmień identyfikator");
                more_items.Add("Odśwież obwody");
                more_items.Add("Regulamin");
                more_items.Add("Tryb offline");
                more_items.Add("O programie...");

                listView.ItemsSource = more_items;

            }
            else if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                // On Android every item is Secondary, so it appears in the overflow menu in the
                // order the items are added below.
                ToolbarItem lightThemeItem = new ToolbarItem
                {
                    Text = "Jasna kompozycja",
                    Order = ToolbarItemOrder.Secondary,
                };
                lightThemeItem.Clicked += Light_Theme_Clicked;

                ToolbarItem darkThemeItem = new ToolbarItem
                {
                    Text = "Ciemna kompozycja",
                    Order = ToolbarItemOrder.Secondary,
                };
                darkThemeItem.Clicked += Dark_Theme_Clicked;

                ToolbarItem identItem = new ToolbarItem
                {
                    Text = "Zmień identyfikator",
                    Order = ToolbarItemOrder.Secondary,
                };
                identItem.Clicked += Ident_Clicked;

                ToolbarItem refreshItem = new ToolbarItem
                {
                    Text = "Odśwież obwody",
                    Order = ToolbarItemOrder.Secondary,
                };
                refreshItem.Clicked += Refresh_Clicked;


                ToolbarItem regulationsItem = new ToolbarItem
                {
                    Text = "Regulamin",
                    Order = ToolbarItemOrder.Secondary,
                };
                regulationsItem.Clicked += Regulations_Clicked;

                ToolbarItem offlineItem = new ToolbarItem
                {
                    Text = "Tryb offline",
                    Order = ToolbarItemOrder.Secondary,
                };
                offlineItem.Clicked += Offline_Clicked;

                ToolbarItem aboutItem = new ToolbarItem
                {
                    Text = "O programie...",
                    Order = ToolbarItemOrder.Secondary,
                };
                aboutItem.Clicked += About_Clicked;

                // This item gets no Clicked handler and is added last, so it shows as an empty
                // entry at the end of the menu.
                ToolbarItem blankItem = new ToolbarItem
                {
                    Text = "",
                    Order = ToolbarItemOrder.Secondary,
                };

                ToolbarItems.Add(lightThemeItem);
                ToolbarItems.Add(darkThemeItem);
                ToolbarItems.Add(identItem);
                ToolbarItems.Add(refreshItem);
                ToolbarItems.Add(regulationsItem);
                ToolbarItems.Add(offlineItem);
                ToolbarItems.Add(aboutItem);
                ToolbarItems.Add(blankItem);
            }

            // Must exist before the identifier rows are read below and before Ident_Clicked takes
            // its first element.
            identCollection = new ObservableCollection<Identyfikator>();

            address = string.Empty;

            // The false argument is sqlite-net's storeDateTimeAsTicks flag.
            db_settings = new SQLite.SQLiteConnection(settings_path, false);
            db_coordinates = new SQLite.SQLiteConnection(coordinates_path, false);
            db_localization = new SQLite.SQLiteConnection(localization_path, false);

            // dodanie kolumny jeżeli nie istnieje
            try
            {
                // If the Settings table is missing, the column list is empty and the ALTER throws;
                // the empty catch swallows that. The table is then created further down from the
                // Settings type, which already carries the BlokujCzasPoPolowaniu property.
                var columns = db_settings.GetTableInfo("Settings");
                bool hasColumn = columns.Any(c => c.Name == "BlokujCzasPoPolowaniu");

                if (!hasColumn)
                {
                    db_settings.Execute("ALTER TABLE Settings ADD COLUMN BlokujCzasPoPolowaniu TEXT DEFAULT '0'");
                }
            }
            catch (Exception)
            {
                
            }
            // dodanie kolumny jeżeli nie istnieje

            district.Items.Clear();
            // Removing the handler before adding it keeps it attached exactly once.
            district.SelectedIndexChanged -= District_SelectedIndexChanged;
            district.SelectedIndexChanged += District_SelectedIndexChanged;

            var rememberMe_username = string.Empty;


            // Table<Settings>() is a lazy query. It runs inside the foreach, which is why a
            // missing table throws there and lands in the catch below.
            var listSettings = db_settings.Table<Settings>();

            SetLogoSource(true);

            try
            {
                foreach (var item in listSettings)
                {
                    // Only the row with ID "1" is read. The two branches copy the same columns and
                    // differ only in rememberMe_username: with an empty stored password the
                    // username is not remembered, so the toggle below stays off.
                    if (item.ID == "1")
                    {
                        if (item.PASSWORD == string.Empty)
                        {
                            login.Text = item.LOGIN;
                            rememberMe_username = string.Empty;
                            password.Text = item.PASSWORD;
                            theme = item.THEME;
                            address = item.ADDRESS;
                            strttolower.Text = item.ADDRESS;
                            first = item.FIRST;
                            districts = item.DISTRICTS;
                            regulations = item.REGULATIONS;
                            last_district = item.LAST_DISTRICT;
                            break;
                        }
                        else
                        {
                            login.Text = item.LOGIN;
                            rememberMe_username = item.LOGIN;
                            password.Text = item.PASSWORD;
                            theme = item.THEME;
                            address = item.ADDRESS;
                            strttolower.Text = item.ADDRESS;
                            first = item.FIRST;
                            districts = item.DISTRICTS;
                            regulations = item.REGULATIONS;
                            last_district = item.LAST_DISTRICT;
                            break;
                        }
                    }
                }
            }
            catch
            {
                // A failed read means there is no usable Settings table, so it is created and a
                // default row "1" is inserted with THEME "light" and REGULATIONS "Nie". The
                // in-memory fields such as theme keep their initial empty values for this run.
                db_settings.CreateTable<Settings>();
                Settings settings = new Settings();
                settings.ID = "1";
                settings.LOGIN = string.Empty;
                settings.ShowFinancialInfo = string.Empty;
                settings.PASSWORD = string.Empty;
                settings.LAST = string.Empty;
                settings.ADDRESS = string.Empty;
                settings.THEME = "light";
                settings.FIRST = 0;
                settings.DISTRICTS = string.Empty;
                settings.CONFIGURATION_TYPE = "Myśliwy";
                settings.CONFIGURATION_INTERVAL = "20 m (domyślnie)";
                settings.CONFIGURATION_YOU = string.Empty;
                settings.CONFIGURATION_LINE = string.Empty;
                settings.CONFIGURATION_GROUP = string.Empty;
                settings.CZAS_ZMIANY = string.Empty;
                settings.DOKLADNA_GODZINA = string.Empty;
                settings.NAZWISKO_SZTYWNE = string.Empty;
                settings.ODSTRZALY_JEDNOZNACZNE = string.Empty;
                settings.PLAN = string.Empty;
                settings.POWIADOM_LOWCZEGO = string.Empty;
                settings.STRAZ_GRANICZNA = string.Empty;
                settings.WPIS = string.Empty;
                settings.WPIS_NEW = string.Empty;
                settings.WPIS_OLD = string.Empty;
                settings.REGULATIONS = "Nie";
                settings.LAST_DISTRICT = string.Empty;
                settings.SMS = string.Empty;
                settings.BlokujCzasPoPolowaniu = string.Empty;
                db_settings.Insert(settings);
            }

            var listIdent = db_settings.Table<Identyfikator>();

            // Counts the stored identifiers so that an empty table, or one created just now, can
            // be detected below.
            int counter = 0;
            try
            {
                foreach (var item in listIdent)
                {
                    Identyfikator ident = new Identyfikator();
                    ident.Ident = item.Ident;
                    identCollection.Add(ident);
                    counter++;
                }
            }
            catch
            {
                db_settings.CreateTable<Identyfikator>();
            }

            // With no stored identifier, "demo" becomes the only entry and replaces the ADDRESS
            // text restored above, so Ident_Clicked always finds a first element.
            if (counter == 0)
            {
                Identyfikator ident = new Identyfikator();
                ident.Ident = "demo";
                identCollection.Add(ident);
                strttolower.Text = "demo";
            }

            // Enumerating the query only forces it to run, and the loop stops at the first row. A
            // missing table throws and is created, and its rows are left as they are.
            try
            {
                var listCoordinates = db_coordinates.Table<Coordinates>();

                foreach (var item in listCoordinates)
                {
                    break;
                }
            }
            catch
            {
                db_coordinates.CreateTable<Coordinates>();
            }

            try
            {
                var listCoordinatesTemp = db_localization.Table<Coordinates_Temp>();

                foreach (var item in listCoordinatesTemp)
                {
                    break;
                }
            }
            catch
            {
                db_localization.CreateTable<Coordinates_Temp>();
            }

            // An existing row "1" keeps its DISTANCE and POSITION, while the route fields are
            // reset to "Nie" or empty and LOGIN takes the login text restored above. If the table
            // exists but has no row "1", nothing is inserted.
            try
            {
                var listLocalization = db_localization.Table<Localization>();

                foreach (var item in listLocalization)
                {
                    if (item.ID == "1")
                    {
                        Localization localization = new Localization();
                        localization.ID = "1";
                        localization.DISTANCE = item.DISTANCE;
                        localization.POSITION = item.POSITION;
                        localization.ROUTE = "Nie";
                        localization.ROUTE_IDENT = string.Empty;
                        localization.ROUTE_NAME = string.Empty;
                        localization.ROUTE_SHARE = "Nie";
                        localization.LOGIN = login.Text;

                        db_localization.Update(localization);
                        break;
                    }
                }
            }
            catch
            {
                // A failed read creates the table and inserts row "1" with DISTANCE "20", POSITION
                // "Nie" and ROUTE_SHARE "N".
                db_localization.CreateTable<Localization>();
                Localization localization = new Localization();
                localization.ID = "1";
                localization.ROUTE = "Nie";
                localization.ROUTE_NAME = string.Empty;
                localization.ROUTE_IDENT = string.Empty;
                localization.ROUTE_SHARE = "N";
                localization.POSITION = "Nie";
                localization.DISTANCE = "20";
                localization.LOGIN = login.Text;

                db_localization.Insert(localization);

            }

            // The remember-me toggle is switched on only when the settings row held a non-empty
            // password.
            if (rememberMe_username != string.Empty)
            {
                rememberMe.IsToggled = true;
            }

            try
            {
                // "light" and "dark" pick their colour sets, and any other value falls back to the
                // light colours without touching the logo. A null theme makes Equals throw, and
                // the catch then sets only the light logo, with no resource dictionary.
                if (theme.Equals("light"))
                {
                    this.Resources = new ResourceDictionary
                    {
                        { "backgroundColor", Color.FromArgb("#ffffff") },
                        { "textColor", Color.FromArgb("#000000") },
                        { "backgroundTextColor", Color.FromArgb("#ffffff") },
                        { "placeholder", Colors.Black }
                    };

                    logo.Source = "logo";
                    

                    SetLogoSource(true);


                    strttolower.BackgroundColor = Color.FromArgb("#ffffff");

                }
                else if (theme.Equals("dark"))
                {
                    this.Resources = new ResourceDictionary
                    {
                        { "backgroundColor", Color.FromArgb("#414040") },
                        { "textColor", Color.FromArgb("#ffffff") },
                        { "backgroundTextColor", Color.FromArgb("#3f3f3f") },
                        { "placeholder", Colors.White },
                    };
                    SetLogoSource(false);

                    strttolower.BackgroundColor = Color.FromArgb("#414040");
                }
                else
                {
                    // This covers the empty theme left by a freshly created settings row. The logo
                    // keeps the one set by the earlier SetLogoSource(true).
                    this.Resources = new ResourceDictionary
                    {
                        { "backgroundColor", Color.FromArgb("#ffffff") },
                        { "textColor", Color.FromArgb("#000000") },
                        { "backgroundTextColor", Color.FromArgb("#ffffff") },
                        { "placeholder", Colors.Black }
                    };
                }
            }
            catch
            {
                SetLogoSource(true);

            }

        }
        #endregion

        /// <summary>
        /// Returning true stops the default back navigation after the platform service has been
        /// asked to close the app.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            DependencyService.Get<Elmevo.IAndroid>().Close();
            return true;
        }

        /// <summary>
        /// The chained assignment gives the same value to the backing field, the spinner and the
        /// overlay shadow.
        /// </summary>
        public bool IsSpinnerVisible
        {
            get => _isSpinnerVisible;
            set => OverlayShadow.IsVisible = Spinner.IsVisible = _isSpinnerVisible = value;
        }
        private bool _isSpinnerVisible;

        private async void Regulations_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Regulations());
        }

        /// <summary>
        /// busy_districts and districts_ident are checked before LoadDistricts is called, so
        /// districts are not reloaded while a load is running or for an identifier already loaded.
        /// </summary>
        private bool busy_districts = false;
        private string districts_ident;

        /// <summary>
        /// Stores the picked district in Preferences "district". A null SelectedItem makes ToString
        /// throw, and the catch then keeps the earlier selection in both places.
        /// </summary>
        private void District_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                selected_district = district.SelectedItem.ToString();
                Preferences.Default.Set("district", selected_district);
            }
            catch
            {

            }
        }

        /// <summary>
        /// After the constructor this always holds at least one entry: either the stored
        /// identifiers or "demo".
        /// </summary>
        private ObservableCollection<Identyfikator> identCollection;

        #region ToolBar Actions
        /// <summary>
        /// The "updateCenter" key is removed each time the page appears, so it lasts only until the
        /// user returns here.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                if (Preferences.Default.ContainsKey("updateCenter"))
                {
                    Preferences.Default.Remove("updateCenter");
                }
            }
            catch (Exception)
            {

            }

            
            
            // Each Android toggle label offers the opposite of the current state. For example,
            // compass "nie" gives "Włącz kompas", and dodziewiatej "0" gives "Ukryj informację do
            // 8:00". A missing key is treated like its default.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                var items = new List<string>();

                if (Preferences.Default.ContainsKey("compass"))
                {
                    var mode = Preferences.Default.Get("compass", "nie");

                    if (mode == "tak")
                    {
                        items.Add("Wyłącz kompas");
                    }
                    else
                    {
                        items.Add("Włącz kompas");
                    }
                }
                else
                {
                    items.Add("Włącz kompas");
                }

                if (Preferences.Default.ContainsKey("urodziny"))
                {
                    var mode = Preferences.Default.Get("urodziny", "tak");

                    if (mode == "tak")
                    {
                        items.Add("Wyłącz życzenia");
                    }
                    else
                    {
                        items.Add("Włącz życzenia");
                    }
                }
                else
                {
                    items.Add("Włącz życzenia");
                }

                if (Preferences.Default.ContainsKey("reklamy"))
                {
                    var mode = Preferences.Default.Get("reklamy", "tak");

                    if (mode == "tak")
                    {
                        items.Add("Wyłącz sponsora");
                    }
                    else
                    {
                        items.Add("Włącz sponsora");
                    }
                }
                else
                {
                    items.Add("Włącz sponsora");
                }


                if (Preferences.Default.ContainsKey("dodziewiatej"))
                {
                    var mode = Preferences.Default.Get("dodziewiatej", "0");

                    if (mode == "0")
                    {
                        items.Add("Ukryj informację do 8:00");
                    }
                    else
                    {
                        items.Add("Pokaż informację do 8:00");
                    }
                }
                else
                {
                    items.Add("Ukryj informację do 8:00");
                }

                // The labels are bound to listView2 as a bindable layout, and the theme and menu
                // handlers later hide that list.
                BindableLayout.SetItemsSource(listView2, items);
            }

            // The district picker is filled for the identifier shown (the stored one, or "demo"),
            // unless it was already loaded for it.
            if (busy_districts.Equals(false) && strttolower.Text != districts_ident)
            {
                await LoadDistricts();
            }
        }

        /// <summary>
        /// Uses the same colour set as the light branch of the constructor. The choice is kept only
        /// in the theme field through ChangeTheme and is not written to the database here.
        /// </summary>
        private async void Light_Theme_Clicked(object sender, EventArgs e)
        {
            this.Resources = new ResourceDictionary
                    {
                        { "backgroundColor", Color.FromArgb("#ffffff") },
                        { "textColor", Color.FromArgb("#000000") },
                        { "backgroundTextColor", Color.FromArgb("#ffffff") },
                        { "placeholder", Colors.Black }
                    };
            logo.Source = "logo";

            SetLogoSource(true);

            ChangeTheme("light");
            strttolower.BackgroundColor = Color.FromArgb("#ffffff");
            listView2.IsVisible = false;
        }

        /// <summary>
        /// Mirrors the dark branch of the constructor, with the white logo chosen by
        /// SetLogoSource(false).
        /// </summary>
        private void Dark_Theme_Clicked(object sender, EventArgs e)
        {
            this.Resources = new ResourceDictionary
                    {
                        { "backgroundColor", Color.FromArgb("#414040") },
                        { "textColor", Color.FromArgb("#ffffff") },
                        { "backgroundTextColor", Color.FromArgb("#3f3f3f") },
                        { "placeholder", Colors.White },

                    };
            
            SetLogoSource(false);
            ChangeTheme("dark");
            strttolower.BackgroundColor = Color.FromArgb("#414040");
            listView2.IsVisible = false;
        }

        /// <summary>
        /// Remembers the chosen theme; the login saves it to the settings row.
        /// </summary>
        private void ChangeTheme(string theme)
        {
            this.theme = theme;
        }

        private async void Ident_Clicked(object sender, EventArgs e)
        {
            // Resets the identifier to the first stored one, or to "demo" when none was stored.
            strttolower.Text = identCollection.FirstOrDefault().Ident;
            listView2.IsVisible = false;
            // The district picker is reloaded for the identifier now shown.
            if (busy_districts.Equals(false))
            {
                // Unlike OnAppearing, no districts_ident check is made here, so districts are
                // reloaded even for the same identifier.
                await LoadDistricts();
            }
        }

        /// <summary>
        /// Deletes every cached Coordinates row and clears used_address before the districts are
        /// reloaded. A reload is skipped only while one is already running.
        /// </summary>
        private async void Refresh_Clicked(object sender, EventArgs e)
        {
            db_coordinates.DeleteAll<Coordinates>();
            used_address = string.Empty;
            listView2.IsVisible = false;
            if (busy_districts.Equals(false))
            {
                await LoadDistricts();
            }
        }

        private async void Offline_Clicked(object sender, EventArgs e)
        {
            listView2.IsVisible = false;
            // Offline work needs only a login.
            if (string.IsNullOrEmpty(login.Text))
            {
                await DisplayAlert("Logowanie", "Proszę wpisać login.", "OK");
                return;
            }
            string combinedUrl = string.Empty;
            // A "demo" or empty identifier uses the portal root. Any other identifier becomes a
            // path segment; for example, "abc" gives HuntingPortalAddress +
            // "abc/AndroidCross.php?". The URL ends with "?".
            if (strttolower.Text == "demo" || strttolower.Text == string.Empty)
            {
                combinedUrl = Elmevo.Constants.Settings.HuntingPortalAddress + "AndroidCross.php?";
            }
            else
            {
                combinedUrl = Elmevo.Constants.Settings.HuntingPortalAddress + strttolower.Text + "/AndroidCross.php?";
            }
            // These preferences give the offline pages their district, endpoint and club identifier.
            Preferences.Default.Set("district", selected_district);
            Preferences.Default.Set("address", combinedUrl);
            Preferences.Default.Set("huntingClubAcrronym", strttolower.Text);
            await Navigation.PushAsync(new Scouting());
        }
        /// <summary>
        /// Stores the map icon choice as "1" for the hunter or "2" for the vehicle. Cancelling or
        /// dismissing the sheet returns another value that matches no case, so "icon_map" stays
        /// unchanged.
        /// </summary>
        private async void Value_Clicked(object sender, EventArgs e)
        {
            try
            {
                var selectedOption = await DisplayActionSheet("Jaką ikonę wyświetlać na mapie w trybie wysyłania pozycji?", Language.Cancel, null, "Myśliwy", "Pojazd");

                switch (selectedOption)
                {
                    case "Myśliwy":
                        {
                            Preferences.Default.Set("icon_map", "1");
                            break;
                        }

                    case "Pojazd":
                        {
                            Preferences.Default.Set("icon_map", "2");
                            break;
                        }
                }
            }
            catch
            {

            }

            listView2.IsVisible = false;
        }

        /// <summary>
        /// Compares the running version with the one the server reports for the platform, as exact
        /// strings; for example, "1.2" and "1.2.0" count as different. A different version opens
        /// the app download, and an equal one opens the store page. The response status is not
        /// checked, so any body that fails to parse, or lacks the wersje field, ends in the catch.
        /// </summary>
        private async void About_Clicked(object sender, EventArgs e)
        {
            listView2.IsVisible = false;



            if (DeviceInfo.Platform == DevicePlatform.Android)
            {


                // The request waits at most 20 seconds; a failed or timed-out request shows the
                // current version as an unreadable reply does. used_address is appended as the last
                // path segment of the message URL.
                using var clientInformacja = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
                string zapytanieInformacja = $"{Elmevo.Constants.Settings.AppPortalAddress}welcome/komunikat/{used_address}";

                try
                {
                    HttpResponseMessage responseInformacja = await clientInformacja.GetAsync(zapytanieInformacja);
                    string jsonInformacja = await responseInformacja.Content.ReadAsStringAsync();

                    dynamic odebraneInformacja = JsonConvert.DeserializeObject(jsonInformacja);

                    String wersjaApp = VersionTracking.CurrentVersion;
                    // Read through dynamic, so a reply without wersje fails with an exception and
                    // goes to the catch rather than continuing with a null version.
                    string wersja_backapp = odebraneInformacja.wersje.android;

                    if (wersjaApp != wersja_backapp)
                    {

                        var uri = new Uri(Elmevo.Constants.Settings.ApkAddress + "apk/app.apk");
                        await Browser.Default.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
                    }
                    else
                    {
                        // The store app is opened through its URI scheme when the device can
                        // handle it; otherwise the web store page opens.
                        const string appUrl = "market://details?id=com.elmevo";

                        bool canOpen = await Launcher.CanOpenAsync(new Uri(appUrl));
                        if (canOpen)
                        {
                            await Launcher.OpenAsync(new Uri(appUrl));
                        }
                        else
                        {
                            const string webUrl = "https://play.google.com/store/apps/details?id=com.elmevo";
                            await Launcher.OpenAsync(new Uri(webUrl));
                        }
                    }
                }
                catch
                {
                    // Any failure, including a timeout, shows the current version and then opens
                    // the store page in the browser.
                    await DisplayAlert("Komunikat", "Aktualna wersja aplikacji: " + VersionTracking.CurrentVersion, "Ok");

                    var uri = new Uri("https://play.google.com/store/apps/details?id=com.elmevo");
                    await Browser.Default.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
                }

            }
            else if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // The iOS branch follows the Android steps but reads wersje.ios, and both outcomes
                // open the App Store page.
                using var clientInformacja = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
                string zapytanieInformacja = $"{Elmevo.Constants.Settings.AppPortalAddress}welcome/komunikat/{used_address}";

                try
                {
                    HttpResponseMessage responseInformacja = await clientInformacja.GetAsync(zapytanieInformacja);
                    string jsonInformacja = await responseInformacja.Content.ReadAsStringAsync();

                    dynamic odebraneInformacja = JsonConvert.DeserializeObject(jsonInformacja);

                    String wersjaApp = VersionTracking.CurrentVersion;
                    string wersja_backapp = odebraneInformacja.wersje.ios;

                    if (wersjaApp != wersja_backapp)
                    {
                        await Browser.Default.OpenAsync("https://apps.apple.com/app/elmevo/idAPP_STORE_ID", BrowserLaunchMode.SystemPreferred);
                    }
                    else
                    {
                        var uri = new Uri("itms-apps://apps.apple.com/app/elmevo/idAPP_STORE_ID");
                        await Browser.Default.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
                    }
                }
                catch
                {
                    // The alert and the App Store page follow each other for any failure of the
                    // request, the parsing or the version lookup.
                    DisplayAlert("Komunikat", "Aktualna wersja aplikacji: " + VersionTracking.CurrentVersion, "Ok");

                    await Browser.Default.OpenAsync("https://apps.apple.com/app/elmevo/idAPP_STORE_ID", BrowserLaunchMode.SystemPreferred);
                }
            }
        }
        #endregion



        #endregion




        /// <summary>
        /// Restores the login field from Preferences "login", or leaves it empty when that key is
        /// missing.
        /// </summary>
        public void Reinitialize()
        {
            login.Text = Preferences.Default.Get("login", "");
        }

        /// <summary>
        /// With OptIn, only members marked JsonProperty are read, so AppCenter is the only value
        /// taken from the configuration JSON.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public sealed class AppCfg
        {
            [JsonProperty]
            public string AppCenter { get; set; }
        }
    }
    /// <summary>
    /// Reads "GardaNor.build.configuration.json" from the assembly that holds Login. If that
    /// resource is missing the stream is null and the StreamReader throws. App Center starts with
    /// Analytics and Crashes only when the AppCenter value is non-empty; a JSON "null" or a missing
    /// property leaves it unstarted.
    /// </summary>
    public static class MyAppCenter
    {
        public static void Configure()
        {
            var asm = typeof(global::GardaNor.Login).Assembly;

            using var stream = asm.GetManifestResourceStream("GardaNor.build.configuration.json");
            using var reader = new StreamReader(stream!);
            var json = reader.ReadToEnd();
            var cfg = JsonConvert.DeserializeObject<Login.AppCfg>(json);

            var key = cfg?.AppCenter;

            if (!string.IsNullOrEmpty(key))
                AppCenter.Start(key, typeof(Analytics), typeof(Crashes));
        }
    }
}
