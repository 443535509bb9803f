/*
 * Application object: it creates the shared API service, a local SQLite settings connection, a
 * Login page inside a green-barred NavigationPage, and a notification category with OK and WYŁĄCZ
 * actions. SetProperties loads display settings from device Preferences into static properties,
 * using defaults when a key is absent, and other code such as the message cell reads those
 * properties. When the app starts, App Center runs with Analytics and Crashes.
 */
using Elmevo;
using Elmevo.Services;
using Elmevo.ViewModels;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Graphics;
using Plugin.LocalNotification;
using SQLite;
using System.Collections.Generic;

namespace GardaNor;

public partial class App : Application
{
    public static string PracId { get; set; }
    public static IApiService ApiService { get; set; }
    public static SQLiteConnection Database { get; set; }
    public static bool ShouldShowHuntingGroundNumber { get; set; }
    public static Color HuntingGroundNumberColor { get; set; }
    public static string EwidencjaFontSize { get; set; }

    public App()
    {
        // Assigned before InitializeComponent and before the Login page is created, so the page
        // and anything it builds can already reach App.ApiService.
        ApiService = new ApiService();
        InitializeComponent();
        // Opens settings2.db3 in the app data folder; false turns off storing DateTime values as
        // ticks.
        Database = new SQLiteConnection(System.IO.Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, "settings2.db3"), false);
        var navigationPage = new NavigationPage(new Login())
        {
            BarBackgroundColor = Color.FromArgb("#336633"),
            BarTextColor = Colors.White,
        };
        // Fills the static display settings; code that runs earlier, including the Login
        // constructor above, sees them still unset on the first launch.
        SetProperties();
        MainPage = navigationPage;
        // Registers the Android update helper as the IAndroid implementation for DependencyService
        // lookups.
        DependencyService.Register<IAndroid, Elmevo.Droid.AndroidUaktualnienie>();

        //shared categories
        LocalNotificationCenter.Current.RegisterCategoryList(new HashSet<Plugin.LocalNotification.NotificationCategory>(new List<Plugin.LocalNotification.NotificationCategory>()
        {
            //accident_dialog
            new Plugin.LocalNotification.NotificationCategory(Plugin.LocalNotification.NotificationCategoryType.Call)
            {
                // The action ids are constants defined in AccidentDetectionViewModel, so both
                // buttons share their identifiers with that class.
                ActionList = new HashSet<Plugin.LocalNotification.NotificationAction>(new List<Plugin.LocalNotification.NotificationAction>
                {
                    new Plugin.LocalNotification.NotificationAction(AccidentDetectionViewModel.LOCAL_NOTIFICATION_BUTTON_OK_ACTION_ID)
                    {
                        Title = "OK"
                    },
                    new Plugin.LocalNotification.NotificationAction(AccidentDetectionViewModel.LOCAL_NOTIFICATION_BUTTON_TURN_OFF_ACTION_ID)
                    {
                        Title = "WYŁĄCZ"
                    }
                })
            }
        }));
    }

    /// <summary>
    /// Each value falls back to a default when its key is missing: numbers shown, font size "12",
    /// yellow. bool.Parse accepts "True" or "False" in any letter case and throws on any other
    /// stored text.
    /// </summary>
    public static void SetProperties()
    {
        ShouldShowHuntingGroundNumber = Microsoft.Maui.Storage.Preferences.ContainsKey("WyswietlNumeryLowisk") ? bool.Parse(Microsoft.Maui.Storage.Preferences.Get("WyswietlNumeryLowisk", string.Empty).ToString()) : true;
        EwidencjaFontSize = Microsoft.Maui.Storage.Preferences.ContainsKey("EwidencjaFontSize") ? Microsoft.Maui.Storage.Preferences.Get("EwidencjaFontSize", string.Empty).ToString() : "12";
        HuntingGroundNumberColor = Microsoft.Maui.Storage.Preferences.ContainsKey("KolorWyswietlaniaNumerowLowisk") ? HuntingGroundColorFromName(Microsoft.Maui.Storage.Preferences.Get("KolorWyswietlaniaNumerowLowisk", string.Empty).ToString()) : Colors.Yellow;
    }

    /// <summary>
    /// Maps the Polish colour names stored in Preferences to colours; any other name falls back to
    /// yellow, the same default used when the key is missing.
    /// </summary>
    static Color HuntingGroundColorFromName(string colorName)
    {
        return colorName switch
        {
            "Czerwony" => Colors.Red,
            "Czarny" => Colors.Black,
            "Biały" => Colors.White,
            "Żółty" => Colors.Yellow,
            "Niebieski" => Colors.Blue,
            _ => Colors.Yellow,
        };
    }

    /// <summary>
    /// Starts App Center with the Analytics and Crashes services each time the app starts.
    /// </summary>
    protected override void OnStart()
    {
        // Handle when your app starts
        AppCenter.Start("android={Your Android App secret here};" +
            "uwp={Your UWP App secret here};" +
            "ios={Your iOS App secret here};",
            typeof(Analytics), typeof(Crashes));
    }

    protected override void OnSleep()
    {
        // Handle when your app sleeps
    }

    protected override void OnResume()
    {
        // Handle when your app resumes
    }
}
