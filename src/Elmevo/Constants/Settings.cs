/*
 * Process-wide static state: user and club options held mostly as string flags, the base addresses
 * of the outside servers, and the theme colour set. UseServer redirects every server address to
 * one origin. SetResources turns the Theme string into a ResourceDictionary of five named colours.
 * Values are only held here; nothing in this class loads or saves them.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Elmevo.Constants;

public static class Settings
{
    public static bool SendZipod { get; set; }
    public static string ZipodEmail { get; set; }
    public static string PokazUrodziny { get; set; }
    public static Reklama ReklamyTest { get; set; }
    public static string KontoKola { get; set; }
    public static string TypCzlonka { get; set; }
    public static bool SzkodyLowieckieDodawanie { get; set; }
    public static string Address { get; set; }
    public static string DniDoZbiorowki { get; set; }
    public static bool EdycjaWpisu { get; set; }
    public static bool DodatkoweInfoDziki { get; set; }
    public static string SMS { get; set; }
    public static string InformujOZajetymLowisku { get; set; }
    public static string Zarzad { get; set; }
    public static string Login { get; set; }
    public static string Theme { get; set; }
    public static string WpisOld { get; set; }
    public static string WpisNew { get; set; }
    public static string OdstrzałyJednoznaczne { get; set; }
    public static string StrazGraniczna { get; set; }
    public static string PowiadomLowczego { get; set; }
    public static string CzasZmiany { get; set; }
    public static string DokladnaGodzina { get; set; }
    public static string NazwiskoSztywne { get; set; }
    public static string Wpis { get; set; }
    public static string Plan { get; set; }
    public static string TypeUser { get; set; }
    public static string ShareRoute { get; set; }
    public static string Districts { get; set; }
    public static string ShowFinancialInfo { get; set; }
    /// <summary>
    /// Holds a dictionary that a caller has stored, for example the result of SetResources; nothing
    /// in this class assigns it.
    /// </summary>
    public static ResourceDictionary Resources { get; set; }
    public static string Identyfikator { get; set; }
    public static bool IsNewMessage { get; set; }
    public static string IDUzytkownika { get; set; }
    public static string BlokujCzasPoPolowaniu { get; set; }

    // The outside servers the app calls, each defaulting to the code's own address.
    // UseServer points all of them at one origin (MauiProgram does so when ELMEVO_SERVER is set).
    public static string HuntingPortalAddress { get; set; } = "https://www.hunting-portal.example/";
    public static string AppPortalAddress { get; set; } = "https://www.app-portal.example/";
    public static string ApkAddress { get; set; } = "https://www.app-portal-pl.example/";
    public static string UpdateAddress { get; set; } = "https://www.app-updates.example/";
    public static string ZipodAddress { get; set; } = "https://zipod.wetgiw.gov.pl:4443/";
    public static string WeatherAddress { get; set; } = "https://www.weather.example/";

    /// <summary>
    /// Overwrites all six addresses at once, so it has to run before any caller reads them; setting
    /// one address afterwards makes that one differ again.
    /// </summary>
    public static void UseServer(string address)
    {
        if (!address.EndsWith("/"))
            address += "/";
        HuntingPortalAddress = AppPortalAddress = ApkAddress = UpdateAddress = ZipodAddress = WeatherAddress = address;
    }

    /// <summary>
    /// Builds a new dictionary on each call instead of returning Resources. Both branches define
    /// the same five keys, so any key can be looked up whatever the theme.
    /// </summary>
    public static ResourceDictionary SetResources()
    {
        // Only the exact lowercase string "light" selects the light palette; null, "Light", "dark"
        // or any other value falls through to the dark one.
        if (Theme == "light")
        {
            return new ResourceDictionary()
            {
                { "backgroundColor", Color.FromArgb("#ffffff") },
                { "textColor", Color.FromArgb("#000000") },
                { "backgroundTextColor", Color.FromArgb("#ffffff") },
                { "placeholder", Colors.LightGray },
                { "line", Colors.DarkGray }
            };
        }
        // Dark palette, used for every Theme value other than "light".
        return new ResourceDictionary()
        {
            { "backgroundColor", Color.FromArgb("#414040") },
            { "textColor", Color.FromArgb("#ffffff") },
            { "backgroundTextColor", Color.FromArgb("#3f3f3f") },
            { "placeholder", Color.FromArgb("#696a69") },
            { "line", Colors.Black }
        };
    }
}
