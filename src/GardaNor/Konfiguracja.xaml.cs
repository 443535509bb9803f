/*
 * A settings page that loads hunting, tracking, display and accident-detection options, lets the
 * user change them, and writes them back. The constructor opens two SQLite files and sets the
 * initial switch states from static settings and the accident-detection view model. OnAppearing
 * fills the pickers and switches from the settings table and Preferences. Save_Clicked writes the
 * row with ID "1" in each table, stores Preferences, and starts or stops detection from
 * accidentDetectionPhoneNumber. Turning the detection switch on runs a chain: prompt for a number,
 * notification permission, when-in-use location, background location, then device location
 * settings. Every refusal in that chain clears the number and turns the switch off.
 */
using Elmevo.db;
using Elmevo.ViewModels;
using SQLite;
using Plugin.LocalNotification;
using Android.Gms.Location;

namespace GardaNor;

[XamlCompilation(XamlCompilationOptions.Compile)]

public partial class Konfiguracja : ContentPage
{

    //Szablon pliku z ustawieniami - 2.3.2+
    readonly String settings_path = Path.Combine(FileSystem.AppDataDirectory, "settings2.db3");
    //Szablon pliku z parametrami GPS - 2.3.2+
    readonly String localization_path = Path.Combine(FileSystem.AppDataDirectory, "localization.db3");


    //Baza - 2.3.2+
    readonly SQLiteAsyncConnection db_settings;
    readonly SQLiteAsyncConnection db_localization;

    /// <summary>
    /// Re-read from Elmevo.Constants.Settings in both OnAppearing and Save_Clicked before use.
    /// </summary>
    string address;//Adres serwera - 2.3.2+
    /// <summary>
    /// The saved_* fields hold the last row read from the settings table. The yes/no values are
    /// stored as "T" or "N".
    /// </summary>
    String saved_type = "";//Typ pracy - 2.3.2+
    string userId;
    String saved_interval = "";
    String saved_you = "";
    String saved_line = "";
    String saved_group = "";

    /// <summary>
    /// The number picked in the detection flow, kept until Save. An empty value means detection is
    /// stopped on save.
    /// </summary>
    private string accidentDetectionPhoneNumber = string.Empty;

    public Konfiguracja()
	{
	    InitializeComponent();

		Title = "Konfiguracja"; //Nagłówek - 2.3.2+

        // The second argument is sqlite-net's storeDateTimeAsTicks flag, set to false for both
        // files.
        db_settings = new SQLiteAsyncConnection(settings_path, false);
        db_localization = new SQLiteAsyncConnection(localization_path, false);

		edycjaWpisuSwitch.IsToggled = Elmevo.Constants.Settings.EdycjaWpisu;

		// Anything other than exactly "1", including null, hides Stack4.
		if (Elmevo.Constants.Settings.PokazUrodziny != "1" ) {
			Stack4.IsVisible = false;
		} else {
			Stack4.IsVisible = true;
		}

		if (AccidentDetectionViewModel.IsDisabled)
		{
			accidentDetectionSwitch.IsToggled = false;
			accidentDetectionAlarmPhoneNumber.IsVisible = false;
		}
		else
		{
			accidentDetectionSwitch.IsToggled = true;
			// Kept for Save, which otherwise stops detection that was on before the page opened.
			accidentDetectionPhoneNumber = AccidentDetectionViewModel.AlarmPhoneNumber;
			SetAccidentDetectionAlarmPhoneNumber(AccidentDetectionViewModel.AlarmPhoneNumber);
		}

		// Subscribed only after the initial IsToggled is set, so the constructor never opens the
		// phone-number prompt.
		accidentDetectionSwitch.Toggled += AccidentDetection_Toggled;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        var q_settings = db_settings.Table<Elmevo.db.Settings>();//2.3.2+

        address = Elmevo.Constants.Settings.Address;

        //Pobiera wstępne ustawienia z tabeli - 2.3.2+
        foreach (var q_settings_a in await q_settings.ToListAsync())//2.3.2+
        {
            // Each row overwrites the fields, so the last row's values are used. With no rows, the
            // saved_* fields stay empty and userId stays null.
            userId = q_settings_a.LOGIN;
            saved_type = q_settings_a.CONFIGURATION_TYPE;//2.3.2+
            saved_interval = q_settings_a.CONFIGURATION_INTERVAL;//2.3.2+
            saved_you = q_settings_a.CONFIGURATION_YOU;//2.3.2+
            saved_line = q_settings_a.CONFIGURATION_LINE;//2.3.2+
            saved_group = q_settings_a.CONFIGURATION_GROUP;//2.3.2+
        }
	
        //Wczytuje zasoby - 2.3.2+
        Resources = Elmevo.Constants.Settings.SetResources();

        type.Items.Add("Myśliwy");
        type.Items.Add("Naganiacz");


        interval.Items.Add("15 m");
        interval.Items.Add("20 m (domyślnie)");
        interval.Items.Add("30 m");
	
        // The stored labels are the picker item texts, for example "Myśliwy" or "30 m", so a saved
        // value selects its item by text.
        type.SelectedItem = saved_type;
        interval.SelectedItem = saved_interval;
        // Only "T" turns a switch on. Any other stored value leaves it off.
        you.IsToggled = saved_you == "T";
        line.IsToggled = saved_line == "T";
        group_name.Text = saved_group;
        
        // These Preferences hold "tak" or "nie". A missing key reads as an empty string, which
        // leaves the switch off.
        compass.IsToggled = Preferences.Default.Get("compass", string.Empty) == "tak";
        wyjsciePozaObszarSwitch.IsToggled = Preferences.Default.Get("wyjscieZaLowisko", string.Empty) == "tak";
        reklamySwitch.IsToggled = Preferences.Default.Get("reklamy", string.Empty) == "tak";
		urodziny.IsToggled = Preferences.Default.Get("urodziny", string.Empty) == "tak";
        
        ShowHuntingGroundNumberSwitch.IsToggled = App.ShouldShowHuntingGroundNumber;
        HuntingGroundNumberColorPicker.SelectedItem = HuntingGroundNumberColorLabel();
        FontSizePicker.SelectedItem = FontSizeLabel();
    }

    /// <summary>
    /// Maps the stored font size to its picker label, for example "18" to "Duży". Unknown sizes
    /// give an empty label. SelectedFontSize does the reverse mapping.
    /// </summary>
    private string FontSizeLabel()
	{
		switch (App.EwidencjaFontSize)
		{
			case "11":
				return "Mały";
            case "14":
				return "Średni";
            case "18":
				return "Duży";
			default:
				return string.Empty;
		}
	}

    /// <summary>
    /// Compares the app's colour with five named colours in turn. Any other colour gives an empty
    /// label, so no picker item matches it.
    /// </summary>
    private static string HuntingGroundNumberColorLabel()
    {
        if (App.HuntingGroundNumberColor == Colors.Red)
        {
            return "Czerwony";
        }
        else if (App.HuntingGroundNumberColor == Colors.Black)
        {
            return "Czarny";
        }
        else if (App.HuntingGroundNumberColor == Colors.White)
        {
            return "Biały";
        }
        else if (App.HuntingGroundNumberColor == Colors.Yellow)
        {
            return "Żółty";
        }
        else if (App.HuntingGroundNumberColor == Colors.Blue)
        {
            return "Niebieski";
        }

        return string.Empty;
    }

    private async void Save_Clicked(object sender, EventArgs e)
    {
        AsyncTableQuery<Elmevo.db.Localization> tablel = db_localization.Table<Elmevo.db.Localization>();//2.3.2+

        address = Elmevo.Constants.Settings.Address;

		// The server call comes first. The local EdycjaWpisu flag changes only if that call
		// returns true.
		if (await App.ApiService.EdycjaWpisu(address, Elmevo.Constants.Settings.IDUzytkownika, edycjaWpisuSwitch.IsToggled ? "1" : "0")) {
			Elmevo.Constants.Settings.EdycjaWpisu = edycjaWpisuSwitch.IsToggled;
		}

        //Parametry śledzenia położenia - 2.3.2+
        foreach (var t in await tablel.ToListAsync())//2.3.2+
        {
            // Only the row with ID "1" is written. A new object is built that copies the route
            // fields from the stored row.
            if (t.ID == "1")//2.3.2+
            {
                // DISTANCE keeps the first two characters of the interval label, for example "15
                // m" gives "15" and "20 m (domyślnie)" gives "20". Every label therefore has to
                // start with a two-digit number. With no label selected the stored distance stays.
                Elmevo.db.Localization localization = new Localization
                {
                    DISTANCE = interval.SelectedIndex < 0 ? t.DISTANCE : interval.Items[interval.SelectedIndex].Substring(0, 2),
                    ID = "1",
                    ROUTE = t.ROUTE,
                    ROUTE_NAME = t.ROUTE_NAME,
                    ROUTE_IDENT = t.ROUTE_IDENT,
                    ROUTE_SHARE = t.ROUTE_SHARE
                };

                // The same "you" switch is also saved as CONFIGURATION_YOU in the settings table.
                if (you.IsToggled)
                {
                    localization.POSITION = "T";
                }
                else
                {
                    localization.POSITION = "N";
                }                            

                await db_localization.UpdateAsync(localization);
            }
        }

        //Pozostałe ustawienia - 2.3.2+
        foreach (var q in await db_settings.Table<Elmevo.db.Settings>().ToListAsync())
        {
            // Every column is copied from the stored row. Only the CONFIGURATION_* values are
            // replaced by what is on the page.
            if (q.ID == "1")
            {
                Elmevo.db.Settings settings = new Settings
                {
                    ID = "1",
                    ADDRESS = q.ADDRESS,
                    CZAS_ZMIANY = q.CZAS_ZMIANY,
                    DISTRICTS = q.DISTRICTS,
                    DOKLADNA_GODZINA = q.DOKLADNA_GODZINA,
                    FIRST = q.FIRST,
                    LAST = q.LAST,
                    LOGIN = q.LOGIN,
                    NAZWISKO_SZTYWNE = q.NAZWISKO_SZTYWNE,
                    ODSTRZALY_JEDNOZNACZNE = q.ODSTRZALY_JEDNOZNACZNE,
                    PASSWORD = q.PASSWORD,
                    PLAN = q.PLAN,
                    POWIADOM_LOWCZEGO = q.POWIADOM_LOWCZEGO,
                    STRAZ_GRANICZNA = q.STRAZ_GRANICZNA,
                    THEME = q.THEME,
                    WPIS = q.WPIS,
                    WPIS_NEW = q.WPIS_NEW,
                    WPIS_OLD = q.WPIS_OLD,
                    ShowFinancialInfo = q.ShowFinancialInfo,
                    REGULATIONS = q.REGULATIONS,
                    LAST_DISTRICT = q.LAST_DISTRICT,
                    SMS = q.SMS,
                    BlokujCzasPoPolowaniu = q.BlokujCzasPoPolowaniu,
                    
                    CONFIGURATION_GROUP = group_name.Text
                };

                // With nothing selected, SelectedIndex is -1 and the Items indexer throws. The
                // catch then keeps the stored interval.
                try
                {
                    settings.CONFIGURATION_INTERVAL = interval.Items[interval.SelectedIndex];
                }
                catch
                {
                    settings.CONFIGURATION_INTERVAL = q.CONFIGURATION_INTERVAL;
                }

                // Same fallback as the interval: no selected type keeps the stored type.
                try
                {
                    settings.CONFIGURATION_TYPE = type.Items[type.SelectedIndex];
                }
                catch
                {
                    settings.CONFIGURATION_TYPE = q.CONFIGURATION_TYPE;
                }                

                settings.CONFIGURATION_LINE = line.IsToggled ? "T" : "N";

                settings.CONFIGURATION_YOU = you.IsToggled ? "T" : "N";

                await db_settings.UpdateAsync(settings);

                await DisplayAlert("Konfiguracja", "Ustawienia zapisane.", "OK");

                // The main page is replaced after the alert is dismissed. The method still runs
                // on, so the Preferences and detection steps below happen after navigation. If
                // there is no settings row with ID "1", they run without the alert.
                Application.Current.MainPage = new GardaNor.Views.MenuPage();

                break;
            }
        }


        // "tak" and "nie" are the same strings OnAppearing compares against.
        Preferences.Default.Set("compass", compass.IsToggled ? "tak" : "nie");
        Preferences.Default.Set("urodziny", urodziny.IsToggled ? "tak" : "nie");
        Preferences.Default.Set("wyjscieZaLowisko", wyjsciePozaObszarSwitch.IsToggled ? "tak" : "nie");
        Preferences.Default.Set("reklamy", reklamySwitch.IsToggled ? "tak" : "nie");
        Preferences.Default.Set("WyswietlNumeryLowisk", ShowHuntingGroundNumberSwitch.IsToggled.ToString());
        Preferences.Default.Set("KolorWyswietlaniaNumerowLowisk", HuntingGroundNumberColorPicker.SelectedItem.ToString());
        Preferences.Default.Set("EwidencjaFontSize", HuntingGroundNumberColorPicker.SelectedItem.ToString());

        // The detection flow and the constructor set this field. Turning the switch off clears it,
        // so saving then calls Stop.
        if (string.IsNullOrEmpty(accidentDetectionPhoneNumber))
        {
	        AccidentDetectionViewModel.Stop();
        }
        else
        {
	        AccidentDetectionViewModel.Start(accidentDetectionPhoneNumber);
        }

        // The label is mapped to a numeric size before storing, for example "Mały" gives "11".
        Preferences.Default.Set("EwidencjaFontSize", SelectedFontSize());

        App.SetProperties();
    }

    /// <summary>
    /// Runs on every change of the switch, including changes this handler makes itself. Setting
    /// IsToggled to false re-enters it through the else branch, which clears the number and hides
    /// the label.
    /// </summary>
    private async void AccidentDetection_Toggled(object sender, ToggledEventArgs e)
    {
	    var isOn = (sender as Switch).IsToggled;
	    
	    if(isOn)
	    {
		    // The entry is capped at 14 characters. Cancel returns null. An empty entry passes the
		    // null check, but Save treats an empty number as detection off.
		    accidentDetectionPhoneNumber = await DisplayPromptAsync("Wykrywanie wypadków",
			    "Podaj telefon alarmowy, pod który zostanie wysłana wiadomość SMS o ewentualnym wypadku. Wiadomość SMS zostanie wysłana po 30 minutach całkowitego bezruchu telefonu.",
			    cancel: "Cancel", maxLength: 14, keyboard: Keyboard.Telephone);
		    
		    if (accidentDetectionPhoneNumber is null)
		    {
			    accidentDetectionSwitch.IsToggled = false;
			    return;
		    }

		    var localNotificationsEnabled = true;

		    // Permission is requested only when notifications are off. A refusal turns the switch
		    // off through the else branch below.
		    if (!await LocalNotificationCenter.Current.AreNotificationsEnabled())
		    {
			    localNotificationsEnabled = await LocalNotificationCenter.Current.RequestNotificationPermission();
		    }

		    if (localNotificationsEnabled)
		    {
			    // Foreground location must be granted, whether it was already or after the
			    // request, before background location is checked.
			    var locationPermissionStatus = await Microsoft.Maui.ApplicationModel.Permissions.CheckStatusAsync<Microsoft.Maui.ApplicationModel.Permissions.LocationWhenInUse>();
		    
			    if (locationPermissionStatus != PermissionStatus.Granted)
			    {
				    var locationPermissionResult = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<Microsoft.Maui.ApplicationModel.Permissions.LocationWhenInUse>();
		        
				    if (locationPermissionResult != PermissionStatus.Granted)
				    {
					    accidentDetectionPhoneNumber = string.Empty;
					    accidentDetectionSwitch.IsToggled = false;
					    return;
				    }
				    CheckPositionAlwaysPermissionForAccidentDetection();
				    return;
			    }
			    CheckPositionAlwaysPermissionForAccidentDetection();
		    }
		    else
		    {
			    accidentDetectionPhoneNumber = string.Empty;
			    accidentDetectionSwitch.IsToggled = false;
		    }
	    }
	    else
	    {
		    accidentDetectionPhoneNumber = string.Empty;
		    accidentDetectionAlarmPhoneNumber.IsVisible = false;
	    }
    }

    /// <summary>
    /// Declared async void, so the handler's return does not wait for this flow. The explanation
    /// alert appears before the system request for background location.
    /// </summary>
    private async void CheckPositionAlwaysPermissionForAccidentDetection()
    {
	    var locationAlwaysPermissionStatus = await Microsoft.Maui.ApplicationModel.Permissions.CheckStatusAsync<Microsoft.Maui.ApplicationModel.Permissions.LocationAlways>();
	    if (locationAlwaysPermissionStatus != PermissionStatus.Granted)
	    {
		    await DisplayAlert("Wykrywanie wypadków", "ELMEVO w celu wysłania SMS pod Numer Alarmowy o Twoim wypadku, potrzebuje dostępu do lokalizacji w tle. Twoją lokalizację uzyskamy nawet wtedy gdy ekran telefonu będzie zablokowany lub aplikacja zamknięta. Aby włączyć funkcję 'WYKRYWANIE WYPADKÓW' na następnym ekranie, w Uprawnieniach aplikacji, zaznacz opcję 'Zawsze zezwalaj'.", "OK");
	        
		    var locationAlwaysPermissionResult = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<Microsoft.Maui.ApplicationModel.Permissions.LocationAlways>();
		    if (locationAlwaysPermissionResult != PermissionStatus.Granted)
		    {
			    accidentDetectionPhoneNumber = string.Empty;
			    accidentDetectionSwitch.IsToggled = false;
			    return;
		    }
		    EnablePositionForAccidentDetectionAndProceed();
		    return;
	    }
	    EnablePositionForAccidentDetectionAndProceed();
    }

    /// <summary>
    /// Checks that high-accuracy location is on: a 10000 ms interval, with updates at most every
    /// 5000 ms.
    /// </summary>
    private async void EnablePositionForAccidentDetectionAndProceed()
    {
	    var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
	    
	    var googleApiClient = new Android.Gms.Common.Apis.GoogleApiClient.Builder(activity).AddApi(LocationServices.API).Build();
	    googleApiClient.Connect();
	    
	    var locationRequest = Android.Gms.Location.LocationRequest.Create();
	    
	    locationRequest.SetPriority(LocationRequest.PriorityHighAccuracy);
	    locationRequest.SetInterval(10000);
	    locationRequest.SetFastestInterval(5000);

	    var builder = new Android.Gms.Location.LocationSettingsRequest.Builder().AddLocationRequest(locationRequest);
	    builder.SetAlwaysShow(false);
	    
	    var result = await LocationServices.SettingsApi.CheckLocationSettingsAsync(googleApiClient, builder.Build());
	    // If the settings need changing, the system dialog opens with request code 0. Its result
	    // is not awaited, so the number label is shown either way.
	    if (result.Status.StatusCode == Android.Gms.Common.Apis.CommonStatusCodes.ResolutionRequired)
	    {
		    result.Status.StartResolutionForResult(activity, 0);
	    }

	    SetAccidentDetectionAlarmPhoneNumber(accidentDetectionPhoneNumber);
	    
	    await DisplayAlert("Wykrywanie wypadków", "Upewnij się, że w ustawieniach telefonu masz dźwięki i/lub wibracje włączone. W przeciwnym wypadku możesz przegapić notyfikację Wykrywania wypadków.", "OK"); 
    }

    private string SelectedFontSize()
    {
	    // Unknown labels fall back to "14", the "Średni" size.
	    var selectedValue = FontSizePicker.SelectedItem.ToString();
	    switch (selectedValue)
	    {
		    case "Mały":
			    return "11";
		    case "Średni":
			    return "14";
		    case "Duży":
			    return "18";
		    default:
			    return "14";
	    }
    }

    /// <summary>
    /// Goes back to MenuPage instead of the default navigation. Returning true marks the back press
    /// as handled.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
	    Application.Current.MainPage = new GardaNor.Views.MenuPage();
	    return true;
    }
    
    private void SetAccidentDetectionAlarmPhoneNumber(string phoneNumber)
    {
	    accidentDetectionAlarmPhoneNumber.Text = "Alarmowy numer telefonu: " + phoneNumber;
	    accidentDetectionAlarmPhoneNumber.IsVisible = true;
    }
}
