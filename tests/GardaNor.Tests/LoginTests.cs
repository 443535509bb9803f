/*
 * Drives the login screen through the text harness and asserts on the screen text that each Send
 * or WaitFor returns. Commands type into named fields, tap buttons, pick from pickers and press
 * toolbar items. Tests cover remembered credentials after a restart, validation alerts, password
 * reminders, districts that follow the club identifier, offline mode, theme persistence and the
 * about dialog's version check. Each test owns its Harness in a using block, so its Dispose runs
 * even when an assertion fails. Alerts must be dismissed with an "answer" command before the page
 * takes further input.
 */
using Microsoft.Maui.Graphics;
using Xunit;

namespace GardaNor.Tests;

// Issue 5: the Login screen (jobs 1-6).
public class LoginTests
{
    /// <summary>
    /// Shared start of a login: it waits for the login button so the page has loaded before typing.
    /// It returns the screen after the password is typed, and callers may ignore it.
    /// </summary>
    static string Fill(Harness app, string login, string password)
    {
        app.WaitFor("Zaloguj");
        app.Send("type login " + login);
        return app.Send("type password " + password);
    }

    [Fact]
    public void LogInOpensTheMenuAndARestartBringsBackLoginPasswordAndDistrict()
    {
        using var app = new Harness();
        Fill(app, "Kowalski Jan", "jan123");
        // The district picked here is the value that the restart must restore, and the
        // back-navigation check relies on it too.
        app.Send("pick district 102");
        // Remember-me is switched on, and the screen after the restart is expected to show it on
        // together with the stored login and masked password.
        app.Send("toggle rememberMe");
        // The page coming back (here from the regulations) keeps the district picked.
        app.Send("toolbar Regulamin");
        Assert.Contains("[district: 102 ▾]", app.Send("back"));
        app.Send("tap Zaloguj");
        // A successful login first shows an information screen, and back dismisses it to reach the
        // menu.
        app.WaitFor("Wiesz już wszystko");
        var menu = app.Send("back");
        Assert.Contains("== Menu ==", menu);
        Assert.Contains("Kowalski Jan", menu);
        // The menu shows the logged-in name and the district chosen on the login page.
        Assert.Contains("[district: 102 ▾]", menu);

        // Start is the restart this test relies on: the login page that comes up must be filled
        // from what the previous run kept.
        app.Start();
        // The picker renders as its selected value followed by every option, so this match also
        // proves the district list was loaded again.
        var screen = app.WaitFor("[district: 102 ▾] 101 | 102 | 210s");
        Assert.Contains("[login: Kowalski Jan]", screen);
        // The six asterisks match the six characters of the stored password.
        Assert.Contains("[password: ******]", screen);
        Assert.Contains("[rememberMe: wł.]", screen);
    }

    [Fact]
    public void LogInRefusesAnEmptyPasswordAndAWrongOne()
    {
        using var app = new Harness();
        app.WaitFor("Zaloguj");
        app.Send("type login Kowalski Jan");
        // With only a login typed, the tap gives the combined district-or-fields alert rather than
        // a server answer.
        Assert.Contains("Proszę wybrać obwód i/lub uzupełnić wszystkie pola.", app.Send("tap Zaloguj"));
        app.Send("answer OK");
        // The password is one character short of the right one, so the server refusal is shown and
        // the title shows the login page is still displayed.
        app.Send("type password jan12");
        var screen = app.Send("tap Zaloguj");
        Assert.Contains("Nieprawidłowy login lub hasło", screen);
        Assert.Contains("== Elmevo Mobile ==", screen);
    }

    [Fact]
    public void RemindPasswordSendsItToASeededMember()
    {
        using var app = new Harness();
        app.WaitFor("Zaloguj");
        app.Send("tap Przypomnij hasło");
        app.Send("type imie Piotr");
        app.Send("type nazwisko Nowak");
        app.Send("type email piotr.nowak@kolo-demo.example");
        // The seeded member's first name, surname and e-mail match, so the reminder is reported as
        // sent.
        Assert.Contains("Hasło zostało wysłane na wskazany adres email.", app.Send("tap Przypomnij"));
        // After success the reminder form is gone, so the screen no longer contains the email
        // field.
        Assert.DoesNotContain("[email:", app.Send("answer OK"));
    }

    [Fact]
    public void RemindPasswordWantsAllFieldsAndAKnownEmail()
    {
        using var app = new Harness();
        app.WaitFor("Zaloguj");
        app.Send("tap Przypomnij hasło");
        app.Send("type imie Jan");
        app.Send("type nazwisko Kowalski");
        // Without an e-mail the form is refused locally, before anything is asked of the server.
        Assert.Contains("Uzupełnij wszystkie pola", app.Send("tap Przypomnij"));
        app.Send("answer OK");
        app.Send("type email inny@kolo-demo.example");
        Assert.Contains("Wystąpił błąd. Możliwe przyczyny:", app.Send("tap Przypomnij"));
        // After the error the reminder form stays open with the typed address, so the user can
        // correct it.
        Assert.Contains("[email: inny@kolo-demo.example]", app.Send("answer OK"));
    }

    [Fact]
    public void DistrictsFollowTheIdentifierTypedOrChangedBack()
    {
        using var app = new Harness();
        app.WaitFor("[district: 101 ▾] 101 | 102 | 210s");
        // Typing the identifier is followed by typing the login, and the new club's districts
        // appear in the screen returned for that second command.
        app.Send("type strttolower darzbor");
        Assert.Contains("[district: 301 ▾] 301 | 302", app.Send("type login Zieliński Marek"));
        // This toolbar item resets the identifier to the demo value and reloads its districts,
        // while the typed login is kept.
        var screen = app.Send("toolbar Zmień identyfikator");
        Assert.Contains("[strttolower: demo]", screen);
        Assert.Contains("[district: 101 ▾] 101 | 102 | 210s", screen);
        Assert.Contains("[login: Zieliński Marek]", screen);

        // An empty identifier is the demo club: the Login page shown after logging out loads its districts.
        app.LogIn("Nowak Piotr", "piotr123", "210s", "");
        // Logging out opens the login page with the demo club's districts, and the district used
        // for the last login is still selected.
        Assert.Contains("[district: 210s ▾] 101 | 102 | 210s", app.Send("menu Wyloguj"));
        // The shortened LogIn overload also succeeds from the logged-out page.
        app.LogIn("Nowak Piotr", "piotr123");
    }

    [Fact]
    public void AnUnknownIdentifierIsRefusedAndLeavesNoDistrict()
    {
        using var app = new Harness();
        app.WaitFor("[district: 101 ▾]");
        app.Send("type strttolower xyz");
        var screen = app.Send("type login Nowak Piotr");
        // An unknown identifier produces a numbered error alert instead of a district list.
        Assert.Contains("Błąd - 0001", screen);
        app.Send("answer OK");
        app.Send("type password piotr123");
        // With no district loaded, a filled login and password are still refused by the
        // district-or-fields check.
        Assert.Contains("Proszę wybrać obwód i/lub uzupełnić wszystkie pola.", app.Send("tap Zaloguj"));
        app.Send("answer OK");
        app.Send("type strttolower demo");
        // Refreshing districts after the identifier is set back reloads the full demo list.
        Assert.Contains("[district: 101 ▾] 101 | 102 | 210s", app.Send("toolbar Odśwież obwody"));
    }

    [Fact]
    public void OfflineModeNeedsOnlyALogin()
    {
        using var app = new Harness();
        app.WaitFor("Zaloguj");
        // Offline mode checks only the login field, and an empty one gets its own alert.
        Assert.Contains("Proszę wpisać login.", app.Send("toolbar Tryb offline"));
        app.Send("answer OK");
        app.Send("type login Nowak Piotr");
        Assert.Contains("== < Tryb offline ==", app.Send("toolbar Tryb offline"));
        // Offline mode also passes through the information screen before the menu.
        app.Send("tap Przejdź do menu");
        app.WaitFor("Wiesz już wszystko");
        var menu = app.Send("back");
        Assert.Contains("== Menu ==", menu);
        // The first demo district is the default selection, and the offline menu shows it.
        Assert.Contains("[district: 101 ▾]", menu);
    }

    [Fact]
    public void ThemeIsKeptForTheLoginAndRegulationsOpen()
    {
        using var app = new Harness();
        Fill(app, "Nowak Piotr", "piotr123");
        // Dark then light is switched, so the light theme is the last choice and the one the
        // restart must bring back.
        app.Send("toolbar Ciemna kompozycja");
        app.Send("toolbar Jasna kompozycja");
        app.Send("tap Zaloguj");
        app.WaitFor("Wiesz już wszystko");
        app.Send("back");
        app.Start();
        app.WaitFor("[login: Nowak Piotr]");
        // The text screen shows no colours: the restored theme is read from the page itself.
        var login = (Login)((Microsoft.Maui.Controls.NavigationPage)Microsoft.Maui.Controls.Application.Current.Windows[0].Page).CurrentPage;
        // White is the background resource expected for the light theme.
        Assert.Equal(Color.FromArgb("#ffffff"), login.Resources["backgroundColor"]);

        var screen = app.Send("toolbar Regulamin");
        Assert.Contains("== < Regulamin ==", screen);
        // The regulations page shows the address of the page it displays, and back returns to the
        // login title.
        Assert.Contains("(strona: https://www.regulations.example/regulamin.html)", screen);
        Assert.Contains("== Elmevo Mobile ==", app.Send("back"));
    }

    [Fact]
    public void AboutOffersTheNewerVersionFromTheAppPortal()
    {
        using var app = new Harness();
        app.WaitFor("Zaloguj");
        // With the harness server answering, the about dialog offers a browser link to the app
        // package that the harness serves.
        Assert.Contains("» przeglądarka: " + app.Url + "apk/app.apk", app.Send("toolbar O programie..."));
    }

    [Fact]
    public void AboutWithAnUnreadableReplyShowsTheCurrentVersion()
    {
        using var app = new Harness();
        // The app pointed at an address where no app portal answers.
        Environment.SetEnvironmentVariable("ELMEVO_SERVER", app.Url + "brak/");
        app.Start();
        app.WaitFor("Błąd - 0001");
        app.Send("answer OK");
        // When the version check cannot be read, only the installed version is reported.
        Assert.Contains("Aktualna wersja aplikacji: 1.0.0", app.Send("toolbar O programie..."));
        // Answering the dialog opens the store page in the browser.
        Assert.Contains("» przeglądarka: https://play.google.com/store/apps/details?id=com.elmevo", app.Send("answer Ok"));

        // No server answering at all: the same message.
        app.StopServer();
        // After StopServer the about dialog falls back to the same installed-version text.
        Assert.Contains("Aktualna wersja aplikacji: 1.0.0", app.Send("toolbar O programie..."));
    }
}
