/*
 * Drives the app through the Harness, which takes text commands such as "menu", "tap", "pick" and
 * "answer" and returns the rendered screen as text, to check the main menu. The tests cover the
 * flyout items and tiles each account sees, the season-dependent entries, confirming district
 * messages, birthdays, rotating sponsor ads, the one-time help tip and the two ways of logging
 * out. Each test builds its own Harness and disposes it, so no screen state carries over between
 * tests. Winter is read from the clock on every call, so the expected labels follow the month the
 * test runs in.
 */
using Xunit;

namespace GardaNor.Tests;

// Issue 6: the main menu (jobs.md §0 and jobs 7, 34, 35, 36, 37).
public class MenuTests
{
    /// <summary>
    /// Months 8 to 12 and 1 to 2 count as winter. For example, month 8 gives true and months 3 to 7
    /// give false.
    /// </summary>
    static bool Winter => DateTime.Now.Month > 7 || DateTime.Now.Month < 3;

    [Fact]
    public void EveryFlyoutItemAndTileOpensItsPage()
    {
        using var app = new Harness();
        var menu = app.LogIn("Kowalski Jan", "jan123", "102");
        // In winter the flyout offers the works register and the tile row offers the group hunts.
        // In summer they swap, so both lists below pick their label and page title from Winter.
        Assert.Contains("≡ Menu: Elmevo | Menu | Konfiguracja | " + (Winter ? "Prace gospodarcze" : "Zbiorówki") + " | Okresy polowań | Szkody łowieckie | Pomocna dłoń | Kupię/Sprzedam | Moje odstrzały | Obserwacje | Edytuj profil | Zgłoś dzika do WET-u | Uchwały | Wyloguj", menu);
        // Each pair is a flyout item and the heading expected on its page. The item that opens an
        // outside link is checked against the browser line built from the Harness URL.
        foreach (var (item, page) in new[] { ("Konfiguracja", "== Konfiguracja =="), (Winter ? "Prace gospodarcze" : "Zbiorówki", Winter ? "== Rejestr prac gospodarczych ==" : "== Zbiorówki =="),
            ("Okresy polowań", "== Okresy polowań =="), ("Szkody łowieckie", "== Szkody łowieckie =="), ("Pomocna dłoń", "== Pomocna dłoń =="),
            ("Kupię/Sprzedam", "== Ogłoszenia Kupię / Sprzedam =="), ("Moje odstrzały", "== Moje odstrzały =="), ("Obserwacje", "== Obserwacje =="),
            ("Edytuj profil", "== Edytuj profil =="), ("Uchwały", "== Uchwały =="), ("Zgłoś dzika do WET-u", "» otwiera: " + app.Url), ("Menu", "== Menu ==") })
            Assert.Contains(page, app.Send("menu " + item));

        // Tile headings start with "< " because the tiles open pushed pages with a back arrow,
        // unlike the flyout pages.
        foreach (var (tile, page) in new[] { ("Nowy wpis", "== < Nowy wpis =="), ("Wpis z mapy", "== < Nowy wpis - Obwód 102 =="), ("Ewidencja", "== < Ewidencja =="),
            ("Komunikaty", "== < Komunikaty obwodu: 102 =="), ("Wykonanie planu", "== < Wykonanie Planu Obw. 102 =="), ("Mapy", "== < Navi =="), ("Konfiguracja", "== < Informacje finansowe =="),
            (Winter ? "Zbiorówki" : "Prace gosp.", Winter ? "== < Zbiorówki ==" : "== < Rejestr prac gospodarczych ==") })
        {
            var screen = app.Send("tap " + tile);
            Assert.Contains(page, screen);
            // The page's own notices (not this test's concern) are closed.
            while (screen.Contains("└─ [ OK ]"))
                screen = app.Send("answer OK");
            // Each tile starts from the menu, so the loop goes back to it after every page.
            app.Send("menu Menu");
        }
    }

    [Fact]
    public void MenuFollowsMemberTypeAndClubFlags()
    {
        using var app = new Harness();
        var menu = app.LogIn("Nowak Piotr", "piotr123", "102");
        // This account's flyout has no damage or personal-permit entries. In winter it has no
        // seasonal entry at all, so the empty string drops it together with its separator.
        Assert.Contains("≡ Menu: Elmevo | Menu | Konfiguracja | " + (Winter ? "" : "Zbiorówki | ") + "Okresy polowań | Pomocna dłoń | Kupię/Sprzedam | Obserwacje | Edytuj profil | Zgłoś dzika do WET-u | Uchwały | Wyloguj", menu);
        // The newline right after the tile checks that no "(nieaktywny)" suffix follows, which
        // means the tile is active.
        Assert.Contains("[ Konfiguracja ]\n", menu);

        app.Send("menu Wyloguj");
        // The fourth argument logs in to a second club, whose member gets the same flyout tail but
        // an inactive settings tile and no ad image.
        menu = app.LogIn("Zieliński Marek", "marek123", "302", "darzbor");
        Assert.Contains("| Kupię/Sprzedam | Obserwacje |", menu);
        Assert.Contains("[ Konfiguracja ] (nieaktywny)", menu);
        Assert.DoesNotContain("adImage", menu);
    }

    [Fact]
    public void ChoosingADistrictAsksToConfirmItsMessagesOneByOne()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123", "102");
        var screen = app.Send("pick district 101");
        Assert.Contains("== < Komunikaty do zatwierdzenia ==", screen);
        // Choosing a district with unconfirmed messages opens the confirmation page first, with a
        // picker listing both messages.
        Assert.Contains("[Tytul: Komunikat nr. 1 ▾] Komunikat nr. 1 | Komunikat nr. 2", screen);
        screen = app.Send("tap Potwierdź");
        // After one confirmation the picker holds a single entry, and the page shows that
        // message's text.
        Assert.Contains("[Tytul: Komunikat nr. 1 ▾] Komunikat nr. 1\n", screen);
        Assert.Contains("ASF w sąsiednim obwodzie", screen);
        // Back from the notice's link the page appears again with the notice once.
        app.Send("tap Mapa strefy");
        // Following the message's link and coming back must not add the message to the picker a
        // second time.
        Assert.Contains("[Tytul: Komunikat nr. 1 ▾] Komunikat nr. 1\n", app.Send("back"));
        screen = app.Send("tap Potwierdź");
        // Confirming the last message lands on the menu with the chosen district kept.
        Assert.Contains("== Menu ==", screen);
        Assert.Contains("[district: 101 ▾]", screen);

        // The server keeps the confirmations: choosing the district again asks nothing.
        app.Send("pick district 102");
        // A second choice of the same district goes straight to the menu, because the
        // confirmations were stored on the server and not only on the device.
        Assert.Contains("== Menu ==", app.Send("pick district 101"));
    }

    [Fact]
    public void MessagesToConfirmWithTheServerGoneStayUnconfirmed()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123", "102");
        app.Send("pick district 101");
        app.Send("tap Potwierdź");
        // The first message was confirmed while the server was up. The second confirmation fails
        // once the server is stopped.
        app.StopServer();
        Assert.Contains("Nie można zapisać. Spróbuj ponownie", app.Send("tap Potwierdź"));
        // Closing the error leaves the remaining message unconfirmed on the page.
        Assert.Contains("[Tytul: Komunikat nr. 1 ▾] Komunikat nr. 1\n", app.Send("answer OK"));
        app.Send("tap Mapa strefy");
        Assert.DoesNotContain("FATAL EXCEPTION", app.Send("back"));
    }

    [Fact]
    public void ATileNeedingADistrictWithNoneChosenSaysBrakObwodu()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123", "102");
        app.Send("menu Wyloguj");
        // Offline, with another club's identifier: its district is not among those of the club logged in to.
        app.Send("type strttolower darzbor");
        app.Send("type login Kowalski Jan");
        app.Send("pick district 301");
        app.Send("toolbar Tryb offline");
        var screen = app.Send("tap Przejdź do menu");
        // Offline, the menu district picker comes up blank while still offering the cached
        // districts, so no district is chosen.
        Assert.Contains("[district:  ▾] 101 | 102 | 210s", screen);
        // A tile that needs a district answers with the re-login message instead of opening.
        Assert.Contains("Funkcja niedostępna. Zaloguj się jeszcze raz.", app.Send("tap Ewidencja"));
    }

    [Fact]
    public void BirthdaysShowOneAfterAnotherWithSmsAndCall()
    {
        using var app = new Harness();
        var screen = app.LogIn("Kowalski Jan", "jan123", "102");
        // Logging in on the member's own birthday shows a personal greeting first, and only then
        // the list of other members whose birthday is today.
        Assert.Contains("Wszystkiego najlepszego z okazji urodzin!", screen);
        screen = app.Send("tap Zamknij");
        Assert.Contains("Dziś urodziny obchodzi:\nKamiński Paweł", screen);
        Assert.Contains("» SMS do 600700800: Wszystkiego Najlepszego z okazji urodzin.", app.Send("tap SMS"));
        Assert.Contains("» telefon: 600700800", app.Send("tap Zadzwoń"));
        // After the last dialog is closed, no birthday text is left on the menu.
        Assert.DoesNotContain("urodzin", app.Send("tap Zamknij"));
    }

    [Fact]
    public void BirthdaysGreetOthersAndStopWhenSwitchedOff()
    {
        using var app = new Harness();
        var screen = app.LogIn("Nowak Piotr", "piotr123", "102");
        // This account has no birthday today, so it sees only the list of others, with no personal
        // greeting.
        Assert.Contains("Dziś urodziny obchodzi:\nKowalski Jan", screen);
        Assert.DoesNotContain("Wszystkiego najlepszego z okazji urodzin!", screen);
        app.Send("menu Konfiguracja");
        // Switching birthdays off and saving in settings stops the birthday dialog from coming
        // back on the menu.
        app.Send("toggle urodziny");
        app.Send("tap Zapisz");
        app.Send("answer OK");
        Assert.DoesNotContain("urodziny", app.Send("menu Menu"));
    }

    [Fact]
    public void SponsorAdsRotateOpenTheirLinkAndCanBeSwitchedOff()
    {
        using var app = new Harness();
        app.LogIn("Nowak Piotr", "piotr123", "102");
        // The first ad shown opens the demo message page of the server.
        Assert.Contains("» otwiera: " + app.Url + "welcome/komunikat/demo", app.Send("tap adImage"));
        // The next ad comes after the 5-second rotation.
        var until = DateTime.UtcNow.AddSeconds(30);
        while (!app.Send("tap adImage").Contains("» otwiera: " + app.Url + "images/reklama1.png"))
        {
            Assert.True(DateTime.UtcNow < until, "the ads did not rotate");
            Thread.Sleep(500);
        }

        app.Send("menu Konfiguracja");
        app.Send("toggle reklamySwitch");
        app.Send("tap Zapisz");
        app.Send("answer OK");
        Assert.DoesNotContain("adImage", app.Send("menu Menu"));
    }

    [Fact]
    public void HelpOpensTheManualAndTheTipShowsOnce()
    {
        using var app = new Harness();
        app.WaitFor("Zaloguj");
        app.Send("type login Nowak Piotr");
        app.Send("type password piotr123");
        app.Send("pick district 102");
        // The tip appears only on the first login of this account.
        Assert.Contains("Wiesz już wszystko na temat ELMEVO?", app.Send("tap Zaloguj"));
        app.Send("back");
        // The help icon in the toolbar opens the PDF manual in the browser.
        Assert.Contains("» otwiera: https://docs.example/help/Mobile.pdf", app.Send("toolbar helpandroid.png"));

        app.Send("menu Wyloguj");
        // The login name is kept after logging out, so only the password is typed again.
        app.Send("type password piotr123");
        var screen = app.Send("tap Zaloguj");
        // The second login goes straight to the menu without the tip, which shows that the tip was
        // remembered.
        Assert.DoesNotContain("Wiesz już", screen);
        Assert.Contains("== Menu ==", screen);
    }

    [Fact]
    public void LogOutReturnsToLoginOrQuitsClearingTheFlags()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123", "102");
        app.Send("offline");
        // Logging out with no connection shows the no-internet message.
        Assert.Contains("Brak internetu", app.Send("menu Wyloguj"));
        app.Send("answer OK");
        app.Send("online");
        app.Send("menu Menu");
        var screen = app.Send("menu Wyloguj");
        // Once back online, logging out returns to the login page with the login name filled in.
        Assert.Contains("== Elmevo Mobile ==", screen);
        Assert.Contains("[login: Kowalski Jan]", screen);

        app.Send("type password jan123");
        app.Send("tap Zaloguj");
        // Back from the menu returns to the login page.
        Assert.Contains("== Elmevo Mobile ==", app.Send("back"));
        app.Send("type password jan123");
        app.Send("tap Zaloguj");
        // The logout icon in the toolbar closes the app instead of returning to the login page.
        Assert.Contains("(aplikacja zamknięta)", app.Send("toolbar wylogujandroid.png"));

        // The flags the login stored are gone: offline, the tiles they enable stay off.
        app.Start();
        app.WaitFor("[login: Kowalski Jan]");
        app.Send("toolbar Tryb offline");
        screen = app.Send("tap Przejdź do menu");
        // The tiles the server-side flags enable stay disabled offline, because logging out with
        // the toolbar icon removed the stored flags.
        Assert.Contains("[ Nowy wpis ] (nieaktywny)", screen);
        Assert.Contains("[ Wykonanie planu ] (nieaktywny)", screen);
    }
}
