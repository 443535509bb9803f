/*
 * Checks the settings page and the services behind it through the Harness: saved values shown
 * again and reaching the map and the server, accident detection, the APK updater and the two Jager
 * XML writers. Accident detection is followed through the "accidentDetection" preference, which
 * takes the values yes, no and was. The 30-minute stillness timer is reached by reflection: Timer
 * reads the private static cancellation source of the current countdown, and TimerRunsOut calls
 * the private completion handler with a given source. This lets a test fire an old or current
 * countdown without waiting. Settings take effect only after Save, which waits for the
 * confirmation and the return to the menu.
 */
using System.Reflection;
using Elmevo.ViewModels;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using Xunit;

namespace GardaNor.Tests;

// Issue 13: settings (job 23), accident detection (job 38), the APK updater (job 39), the platform helpers (job 40),
// the Jager XML writers (job 46).
public class SettingsTests
{
    /// <summary>
    /// Returns the menu screen once its map tile has appeared, which shows the save finished and
    /// the app has left the settings page.
    /// </summary>
    static string Save(Harness app)
    {
        app.Send("tap Zapisz");
        app.WaitFor("Ustawienia zapisane.");
        app.Send("answer OK");
        return app.WaitFor("[ Mapy ]");
    }

    // Accident detection switched on in Konfiguracja with the alarm phone given and notifications allowed.
    static void EnableAccidentDetection(Harness app)
    {
        app.Send("menu Konfiguracja");
        app.Send("toggle accidentDetectionSwitch");
        // Switching detection on asks for the alarm phone, then for notification permission, then
        // shows a reminder about the phone settings. All three must be answered before saving.
        app.WaitFor("Podaj telefon alarmowy");
        app.Send("answer 600100200");
        app.WaitFor("Zezwolić aplikacji na wysyłanie powiadomień?");
        app.Send("answer Zezwól");
        app.WaitFor("Upewnij się, że w ustawieniach telefonu");
        app.Send("answer OK");
        Save(app);
    }

    static string AccidentState => Preferences.Default.Get("accidentDetection", string.Empty);

    /// <summary>
    /// The field holds the cancellation source of the countdown running now. A new object here
    /// means a new 30-minute countdown was started.
    /// </summary>
    static object Timer => typeof(AccidentDetectionViewModel).GetField("LastCancellationTokenSource", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

    // What the 30-minute timer started with this source does when it runs out (the 30 minutes are not waited for).
    static void TimerRunsOut(object timer) =>
        typeof(AccidentDetectionViewModel).GetMethod("OnStartDelayCompleted", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new[] { timer });

    [Fact]
    public void SettingsAreSavedShownAgainAndFollowedByTheMapAndTheServer()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123", "102");
        app.Send("menu Konfiguracja");
        app.Send("pick type Naganiacz");
        app.Send("type group_name Grupa 7");
        app.Send("pick interval 30 m");
        foreach (var name in new[] { "you", "line", "compass", "ShowHuntingGroundNumberSwitch", "edycjaWpisuSwitch", "reklamySwitch" })
            app.Send("toggle " + name);
        app.Send("pick HuntingGroundNumberColorPicker Niebieski");
        app.Send("pick FontSizePicker Duży");
        Save(app);

        var screen = app.Send("menu Konfiguracja");
        foreach (var shown in new[] { "[type: Naganiacz ▾]", "[group_name: Grupa 7]", "[interval: 30 m ▾]", "[you: wł.]", "[line: wł.]", "[compass: wł.]",
            "[ShowHuntingGroundNumberSwitch: wył.]", "[edycjaWpisuSwitch: wł.]", "[reklamySwitch: wył.]", "[wyjsciePozaObszarSwitch: wł.]",
            "[HuntingGroundNumberColorPicker: Niebieski ▾]", "[FontSizePicker: Duży ▾]" })
            Assert.Contains(shown, screen);
        // The large font size is applied to the register as 18.
        Assert.Equal("18", App.EwidencjaFontSize);

        using var http = new HttpClient();
        var login = http.PostAsync(app.Url + "AndroidCross.php", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["method"] = "Zaloguj", ["login"] = "Kowalski Jan", ["haslo"] = Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData("jan123"u8)), ["nr_obw"] = "102"
        })).Result.Content.ReadAsStringAsync().Result;
        Assert.Contains("\"EdycjaWpisu\":\"1\"", login);

        app.Send("menu Menu");
        app.Send("tap Wpis z mapy");
        screen = app.WaitFor("obszar: Zagórze");
        // With the district-number switch off, the map shows the area name but no number overlay.
        Assert.DoesNotContain("nakładka:", screen);
    }

    [Fact]
    public void SavingKeepsTheLastDistrictAndAccidentDetection()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123", "102");
        EnableAccidentDetection(app);
        app.Send("menu Konfiguracja");
        app.Send("toggle compass");
        Save(app);
        var screen = app.Send("menu Konfiguracja");
        Assert.Contains("[accidentDetectionSwitch: wł.]", screen);
        Assert.Contains("Alarmowy numer telefonu: 600100200", screen);
        Assert.Equal("yes", AccidentState);

        // The device is stopped and the app started again, so the district comes from stored
        // settings and not from memory.
        AndroidStandIn.Device.Stop();
        app.Start();
        Assert.Contains("[district: 102 ▾]", app.Send("toolbar Odśwież obwody"));
    }

    [Fact]
    public void CancellingThePromptOrRefusingNotificationsTurnsDetectionOff()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123", "102");
        app.Send("menu Konfiguracja");
        app.Send("toggle accidentDetectionSwitch");
        app.WaitFor("Podaj telefon alarmowy");
        // Cancelling the phone prompt turns the switch back off, and no phone is shown.
        var screen = app.Send("answer Cancel");
        Assert.Contains("[accidentDetectionSwitch: wył.]", screen);
        Assert.DoesNotContain("Alarmowy numer telefonu", screen);

        app.Send("toggle accidentDetectionSwitch");
        app.Send("answer 600100200");
        app.WaitFor("Zezwolić aplikacji na wysyłanie powiadomień?");
        // Refusing notifications also turns it back off. After saving, the stored state is "no".
        Assert.Contains("[accidentDetectionSwitch: wył.]", app.Send("answer Nie zezwalaj"));
        Save(app);
        Assert.Equal("no", AccidentState);
        Assert.Contains("[accidentDetectionSwitch: wył.]", app.Send("menu Konfiguracja"));
    }

    [Fact]
    public void AccidentPromptComesOnlyAfterStillnessAsDialogOrNotification()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123", "102");
        EnableAccidentDetection(app);
        Assert.Equal("yes", AccidentState);

        // A shock starts the 30 minutes again: the earlier timer no longer asks.
        var timer = Timer;
        // A shock above the stillness threshold replaces the countdown source.
        app.Send("accel 0.6 0.4 1.3");
        Assert.NotSame(timer, Timer);
        TimerRunsOut(timer);
        // The replaced countdown ending asks nothing. The next accelerometer reading only
        // refreshes the screen.
        Assert.DoesNotContain("Czy wszystko w porządku?", app.Send("accel 0 0 1"));

        // In the foreground it asks in a dialog; "Wszystko OK" starts watching again.
        TimerRunsOut(Timer);
        var screen = app.WaitFor("Czy wszystko w porządku?");
        Assert.Contains("[ Wyłącz czuwanie ]  [ Wszystko OK ]", screen);
        timer = Timer;
        app.Send("answer Wszystko OK");
        // "Wszystko OK" starts a new countdown and keeps detection on.
        Assert.NotSame(timer, Timer);
        Assert.Equal("yes", AccidentState);

        // In the background it asks in the notification; WYŁĄCZ disarms and removes it.
        app.Send("sleep");
        TimerRunsOut(Timer);
        app.WaitFor("🔔 Wykrywanie wypadków: Czy wszystko w porządku? [OK] [WYŁĄCZ]");
        // In the background the question comes as a notification. WYŁĄCZ removes it and sets the
        // state to "was", which means on in settings but not watching.
        Assert.DoesNotContain("🔔", app.Send("notification WYŁĄCZ"));
        Assert.Equal("was", AccidentState);
    }

    [Fact]
    public void NotificationOkKeepsWatchingAndTheNextLoginRearmsAfterWylaczCzuwanie()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123", "102");
        EnableAccidentDetection(app);
        app.Send("sleep");
        TimerRunsOut(Timer);
        app.WaitFor("🔔 Wykrywanie wypadków");
        var timer = Timer;
        Assert.DoesNotContain("🔔", app.Send("notification OK"));
        // OK in the notification removes it and starts a new countdown.
        Assert.NotSame(timer, Timer);
        Assert.Equal("yes", AccidentState);

        app.Send("resume");
        TimerRunsOut(Timer);
        app.WaitFor("Czy wszystko w porządku?");
        app.Send("answer Wyłącz czuwanie");
        Assert.Equal("was", AccidentState);
        // "Wyłącz czuwanie" stops watching, but the settings switch stays on.
        Assert.Contains("[accidentDetectionSwitch: wł.]", app.Send("menu Konfiguracja"));

        app.Send("menu Wyloguj");
        app.LogIn("Kowalski Jan", "jan123", "102");
        // The next login turns the "was" state back into "yes".
        Assert.Equal("yes", AccidentState);
    }

    [Fact]
    public void UpdateDownloadsTheApkAndOffersToInstallAndBackOnLoginCloses()
    {
        using var app = new Harness();
        app.WaitFor("Zaloguj");
        // A download that fails offers to download again, not to install.
        var server = Elmevo.Constants.Settings.UpdateAddress;
        // Pointing the update address at a missing path makes the download fail. The error then
        // offers a new download, not an install.
        Elmevo.Constants.Settings.UpdateAddress = server + "brak/";
        // The updater runs on the main thread, as when the app calls it itself.
        MainThread.InvokeOnMainThreadAsync(() => DependencyService.Get<Elmevo.IAndroid>().Uaktualnienie()).Wait();
        Assert.DoesNotContain("Zainstaluj nową wersję", app.WaitFor("Błąd pobierania"));
        // The address is restored before "Pobierz ponownie", so the retry downloads from the
        // server.
        Elmevo.Constants.Settings.UpdateAddress = server;
        app.Send("tap Pobierz ponownie");
        var screen = app.WaitFor("Zainstaluj nową wersję");
        Assert.Contains("Pobieranie: 100%", screen);
        Assert.Contains("» otwiera: android.intent.action.VIEW content://com.elmevo.fileprovider/Elmevo/Nowa_AplikacjaElmevo.apk", app.Send("tap Zainstaluj nową wersję"));
        // Back from the installer, it is not opened again by itself.
        app.Send("sleep");
        // Resuming after the installer must not open it again.
        Assert.DoesNotContain("» otwiera:", app.Send("resume"));

        app.Send("back");
        // Back on the login page closes the app.
        Assert.Contains("(aplikacja zamknięta)", app.Send("back"));
    }

    [Fact]
    public void JagerXmlWritersWriteTheFileWhereEachSays()
    {
        // A fresh temporary folder per run keeps the file from an earlier run out of the asserts.
        var folder = Directory.CreateTempSubdirectory("jager").FullName;
        try
        {
            Elmevo.Services.IEpiXml android = new GardaNor.Platforms.Android.Services.AndroidJagerXml();
            android.SendXml(folder, "<jager>1</jager>");
            android.SendXml(folder, "<jager>2</jager>");
            // The second write replaces the first, so the file holds only the last XML.
            Assert.Equal("<jager>2</jager>", File.ReadAllText(Path.Combine(folder, "jagerXml.xml")));

            Elmevo.Services.IEpiXml uwp = new Epi24Windows.Platforms.UWP.UwpJagerXml();
            uwp.SendXml(folder, "<jager>ż</jager>");
            // The Polish letter read back unchanged shows the written and read encodings agree.
            // The Windows writer's path is built with a backslash, so the test looks there too.
            Assert.Equal("<jager>ż</jager>", File.ReadAllText(folder + "\\jagerXml.xml"));
        }
        finally
        {
            Directory.Delete(folder, true);
            File.Delete(folder + "\\jagerXml.xml");
        }
    }
}
