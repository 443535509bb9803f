/*
 * Holds the state of the edit page: per-row control lists that New_Animal fills in step with
 * matching indices, plus values read from Settings and Preferences. The constructor creates the
 * lists, calls AddBigAnimals once _bigAnimals exists, sets StartDate and starts listening to the
 * geolocator. OnAppearing does its setup only on the first appearance: it binds the XAML controls
 * to BindingContext properties, reads the stored district and address, sets the notification
 * controls, then awaits Start.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using Elmevo.Constants;
using Elmevo.db;
using Elmevo.Services;
using GardaNor;
using GeolocatorPlugin;
using GeolocatorPlugin.Abstractions;
using Newtonsoft.Json;
using SQLite;
using IDispatcherTimer = Microsoft.Maui.Dispatching.IDispatcherTimer;

namespace GardaNor;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class Edycja : ContentPage
{
    public SQLiteAsyncConnection db_settings;
    
    
    string settings = Path.Combine(FileSystem.AppDataDirectory, "settings2.db3");
    
    /// <summary>
    /// These values are read from Settings once, when the page object is created.
    /// </summary>
    string theme = Elmevo.Constants.Settings.Theme;
    string address = string.Empty, selected_district = string.Empty;
    string login = Elmevo.Constants.Settings.Login;
    string plate = string.Empty;
    string city = string.Empty;
    string mark = string.Empty;
    string powiadom = Elmevo.Constants.Settings.PowiadomLowczego;
    string dataStart = string.Empty, hourStart = string.Empty;
    string sms = Elmevo.Constants.Settings.SMS;
    
    List<string> zipodNr = new();
    
    /// <summary>
    /// Per-row lists, where index i of each list refers to the controls of row i as created by
    /// New_Animal.
    /// </summary>
    private List<Picker> _type;
    private List<Entry> _count;

    
    private List<Picker> _destination;
    private List<Picker> _nrOdstrz;

    private List<Entry> _marker;
    private List<Entry> _weight;
    private List<Label> _infoDziki;
    
    private List<DatePicker> _datePickers;
    private List<TimePicker> _timePickers;
    private List<Entry> _placeEntry;

    private List<Picker> _plec;
    private List<Entry> _wiek;
    
    List<Entry> _lonEntry;
    List<Entry> _latEntry;
    
    private DateTime _originalEndDate;
    private TimeSpan _originalEndTime;
    
    private bool _polowanieZakonczone;

    private bool _isUpdatingDateTime;
    
    
    private ObservableCollection<Animals> _animals;
    private ObservableCollection<Hunters> _mails;
        
    private int animals_count = 1;
    /// <summary>
    /// Number of rows built so far, which is also the 0-based index of the next row.
    /// </summary>
    private int count;
    public int wpisyZipod = -1;
    
    /// <summary>
    /// Species names whose rows get count fixed at "1" and an editable weight.
    /// </summary>
    private List<string> _bigAnimals;

    private string BlokujCzas;
    public string ToNine;
    
    /// <summary>
    /// Passed to the constructor and preselected in each row's shot-number picker when it holds no
    /// comma.
    /// </summary>
    private string _nrOdstrzEwid;
    
    
    private bool _doOnce; // Guard
    
    public List<string> nrOdstrzalu;
    /// <summary>
    /// One photo list per row when SendZipod is on, and the list index matches the Id on that row's
    /// add-photo button.
    /// </summary>
    private List<List<string>> zdjeciaZipod = new();
    
    string _emailZipod; // email do zipod
    string emailMysliwego, telefonMysliwego;

    #region -----DODATKOWE POLA-----
    public List<Button> btnZipod = new();
    
    private List<StackLayout> _latStack = new(), _lonStack = new();
    private List<Button> _btns1 = new(), _btns2 = new();
    
    // GPS
    private bool finishClicked = false;
    private IGeolocator locator;
    #endregion
    
    #region ----UI elements-----
    private Button sendbutt;
    private DatePicker pozyskanieDate;
    private TimePicker pozyskanieTime;
    private Entry pozyskanieMiejsce;
    private Entry pozyskanieWiek;
    private Picker pozyskaniePlec;
    #endregion
    public Edycja(DateTime startDate, string nrOdstrzaluEwid)
    {
        InitializeComponent();
        _nrOdstrzEwid = nrOdstrzaluEwid;
        Title = "Edycja";
        // Stores "LastEwidencja" under the "loading" key in the default preferences store.
        Preferences.Default.Set("loading", "LastEwidencja", null);
        
        ToNine = Preferences.Default.ContainsKey("dodziewiatej", null) ? Preferences.Default.Get("dodziewiatej", string.Empty, null) : string.Empty;
        
        _type = new();
        _destination = new();
        _nrOdstrz = new();
        _count = new();
        _marker = new();
        _weight = new();

        _animals = new();
        _mails = new();

        _infoDziki = new();
        _plec = new();
        _timePickers = new();
        _datePickers = new();
        _wiek = new();
        nrOdstrzalu = new();
        
        _lonEntry = new();
        _latEntry = new();
        _placeEntry = new();
        _bigAnimals = new();
        // Called after _bigAnimals is created, so the list exists when this runs.
        AddBigAnimals();
        StartDate = startDate;

        locator = CrossGeolocator.Current;
        locator.DesiredAccuracy = 3; 
        // Listening starts with a 1 s minimum interval and a 3 m minimum distance; the task is
        // discarded, so the constructor does not wait for it.
        _ = locator.StartListeningAsync(TimeSpan.FromSeconds(1), 3);
    }
    
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        if (_doOnce) return; // we are coming back from a slide-up page → skip
        _doOnce = true;

        
        Resources = Elmevo.Constants.Settings.SetResources();
        
        // Falls back to "0" when the setting is null.
        BlokujCzas = Elmevo.Constants.Settings.BlokujCzasPoPolowaniu ?? "0";

        try
        {
            idbook.SetBinding(Label.TextProperty, new Binding("Book"));
            name.SetBinding(Label.TextProperty, new Binding("Name"));
            hunt_ex.SetBinding(Microsoft.Maui.Controls.Switch.IsToggledProperty, new Binding("Exhunting"));
            // A separate try, so a failure binding Hours2 does not skip the remaining bindings; a
            // failure anywhere else in the outer block skips every binding after it.
            try
            {
                Hours2.SetBinding(TimePicker.TimeProperty, new Binding("Hour"));
            }
            catch
            {
            }
            data_end.SetBinding(DatePicker.DateProperty, new Binding("Date"));
            comments.SetBinding(Entry.TextProperty, new Binding("Comments"));
            animal.SetBinding(Label.TextProperty, new Binding("Animals"));
            shoots.SetBinding(Entry.TextProperty, new Binding("Shoots"));
            nazwa_low_miejsce.SetBinding(Label.TextProperty, new Binding("Nazwa_Low_Miejsce"));
            miejsce_pol.SetBinding(Label.TextProperty, new Binding("Miejsce_Pol"));
        }
        catch
        {
        }
        
        if (Preferences.Default.ContainsKey("district", null))
            selected_district = Preferences.Default.Get("district", string.Empty, null);
        
        if (Preferences.Default.ContainsKey("address", null))
            address = Preferences.Default.Get("address", string.Empty, null);
        
        // Only "1" shows the lowczy section with mail pre-toggled; any other value hides it.
        if (powiadom == "1")
        {
            lowczy.IsVisible = true;
            mail.IsToggled = true;
        }
        else
        {
            lowczy.IsVisible = false;
        }
        
        await Start();
    }
}
