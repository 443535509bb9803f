/*
 * Checks club messages, the hunting-plan execution table and the member's financial summary
 * against seeded backend data. Post writes directly to the backend endpoint that the app uses, to
 * stand for actions taken elsewhere. RecordGame uses Post to store a hunt result, so a test can
 * show the plan table following newly recorded game after the page is reopened. Tests log in with
 * different members, districts or clubs to reach the empty and disabled cases.
 */
using Xunit;

namespace GardaNor.Tests;

// Issue 9: club messages (job 13), hunting-plan execution (job 14), financial information (job 19).
public class ClubInfoTests
{
    // What another device (or the member earlier) sends to the club backend.
    static void Post(Harness app, params (string, string)[] fields)
    {
        // Form-encodes the name/value pairs and posts them synchronously, then requires a quoted
        // OK in the reply, so a failed setup stops the test at once instead of surfacing later as
        // a wrong screen.
        using var http = new HttpClient();
        var reply = http.PostAsync(app.Url + "AndroidCross.php", new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2)))).Result;
        Assert.Contains("\"OK\"", reply.Content.ReadAsStringAsync().Result);
    }

    // Game recorded for a register entry, as the entry's edit page sends it (ZapiszWynikPolowania).
    static void RecordGame(Harness app, string idBook, string district, string animal, string count)
    {
        // Every result uses a fixed 05:00 to 09:00 window today, with a single game row at index 0
        // taken for own use; only the entry, district, species and count vary.
        string today = DateTime.Now.ToString("yyyy-MM-dd");
        Post(app, ("method", "ZapiszWynikPolowania"), ("id_book", idBook), ("nr_obw", district), ("start_pol", today), ("godz_start", "05:00"),
            ("end_pol", today), ("godz_end", "09:00"), ("anulowano", "N"), ("animals0", animal), ("ilosc0", count), ("przeznaczenie0", "Użytek własny"),
            ("datapozyskania0", today), ("godzinapozyskania0", "06:00"));
    }

    [Fact]
    public void MessagesOfTheDistrictAreNumberedWithTheirLinks()
    {
        using var app = new Harness();
        var menu = app.LogIn("Kowalski Jan", "jan123", "102");
        // While district 102 has messages, the tile shows an extra image; the district with only
        // expired messages shows the tile without it.
        Assert.Contains("[ Komunikaty ] komunikaty_1.png", menu);

        var screen = app.Send("tap Komunikaty");
        screen = app.WaitFor("• 2 |");
        Assert.Contains("== < Komunikaty obwodu: 102 ==", screen);
        // A message's links are rendered as buttons after its text, and the author's name comes
        // last.
        Assert.Contains("• 1 | Od jutra zmiana granicy z obwodem 101: rozporządzenie i mapa w załącznikach. | [ Rozporządzenie ] | [ Mapa obwodu 101 ] | [ Aktualności ] | Nowak Piotr", screen);
        Assert.Contains("• 2 | Nowa ambona w łowisku Zagórze jest już gotowa. | Kowalski Jan", screen);

        screen = app.Send("tap Rozporządzenie");
        Assert.Contains("== Rozporządzenie ==", screen);
        // A document link opens through an embedded viewer page, and its address is shown in full
        // rather than shortened.
        Assert.Contains("(strona: https://drive.google.com/viewerng/viewer?embedded=true&url=https://www.pzlow.example/akty/rozporzadzenie.pdf)", screen);
        Assert.DoesNotContain("(…)", screen);
        app.Send("back");
        screen = app.Send("tap Mapa obwodu 101");
        // A relative image link is resolved against the server's base URL.
        Assert.Contains("(strona: " + app.Url + "images/mapa_101.png)", screen);
        app.Send("back");
        // Going back returns to the same district list with both messages.
        Assert.Contains("• 2 |", app.WaitFor("Komunikaty obwodu: 102"));
    }

    [Fact]
    public void ExpiredMessagesAreNotShownNorMarked()
    {
        using var app = new Harness();
        var menu = app.LogIn("Wiśniewski Adam", "adam123", "210s");
        Assert.Contains("[ Komunikaty ]\n", menu);

        app.Send("tap Komunikaty");
        // Expired messages are neither listed nor counted, so the no-messages alert appears.
        var screen = app.WaitFor("Brak Wiadomości.");
        Assert.DoesNotContain("Odstrzał sanitarny", screen);
        app.Send("answer OK");
        Assert.Contains("[ Komunikaty ]", app.WaitFor("== Menu =="));
    }

    [Fact]
    public void PlanShowsPlannedDoneAndLeftAndFollowsRecordedGame()
    {
        using var app = new Harness();
        app.LogIn("Wiśniewski Adam", "adam123", "102");

        app.Send("tap Wykonanie planu");
        // The columns are planned, taken and left: 10, 0, 10 for wild boar before any game is
        // recorded.
        var screen = app.WaitFor("Sarna Koza\n6\n");
        Assert.Contains("== < Wykonanie Planu Obw. 102 ==", screen);
        Assert.Contains("Dzik\n10\n0\n10\n", screen);
        Assert.Contains("Sarna Koza\n6\n0\n6\n", screen);

        RecordGame(app, "5", "102", "Dzik", "2");
        // The table is left and reopened so it reloads; after two boars it reads 10, 2, 8, and the
        // roe row is unchanged.
        app.Send("back");
        app.WaitFor("== Menu ==");
        app.Send("tap Wykonanie planu");
        screen = app.WaitFor("Dzik\n10\n2\n8\n");
        Assert.Contains("Sarna Koza\n6\n0\n6\n", screen);
    }

    [Fact]
    public void PlanHidesUnplannedSpeciesUntilTakenBeyondThePlan()
    {
        using var app = new Harness();
        // Read earlier, so no message waits for confirmation in district 101.
        foreach (var id in new[] { "1", "2" })
            Post(app, ("method", "ZapiszPotwierdzeniePrzeczytania"), ("id_info", id), ("login", "Nowak Piotr"));
        app.LogIn("Nowak Piotr", "piotr123", "101");

        app.Send("tap Wykonanie planu");
        // A species with no plan, such as fox, is left out of the table until some of it is taken.
        var screen = app.WaitFor("Zwierzyna gruba RAZEM\n36\n");
        Assert.DoesNotContain("Lis", screen);

        RecordGame(app, "1", "101", "Lis", "1");
        app.Send("back");
        app.WaitFor("== Menu ==");
        app.Send("tap Wykonanie planu");
        // One fox taken against no plan gives 0 planned, 1 taken and -1 left.
        app.WaitFor("Lis\n0\n1\n-1\n");
    }

    [Fact]
    public void DistrictWithoutPlanSaysSoAndClubWithoutFinancesDisablesTheirTile()
    {
        using var app = new Harness();
        var menu = app.LogIn("Zieliński Marek", "marek123", "302", "darzbor");
        // A club with no financial data shows its finance tile as inactive.
        Assert.Contains("[ Konfiguracja ] (nieaktywny)", menu);

        app.Send("tap Wykonanie planu");
        // A district with no plan raises an alert, and the app then returns to the menu.
        app.WaitFor("Brak planu.");
        app.Send("answer OK");
        Assert.Contains("[ Wykonanie planu ]", app.WaitFor("== Menu =="));
    }

    [Fact]
    public void FinancialInfoShowsBalanceCashDocumentsSettlementsAndClubAccount()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123", "102");

        app.Send("tap Konfiguracja");
        var screen = app.WaitFor("Wartość zwrotu:");
        Assert.Contains("== < Informacje finansowe ==", screen);
        // A negative balance is labelled as a debt to the club.
        Assert.Contains("Myśliwy: Kowalski Jan\nSaldo: -120.00\nZaległość wobec koła łowieckiego\n", screen);
        Assert.Contains("Konto koła: 12 1020 3040 0000 1111 2222 3333", screen);
        Assert.Contains("PK/9/2025\nData: " + DateTime.Today.AddDays(-20).ToString("yyyy-MM-dd") + "\nRodzaj: Obciążenie\nOpis: Opłata za odstrzał\nKwota: -120.00\n", screen);
        Assert.Contains("KP/14/2025", screen);
        Assert.Contains("PK/3/2025", screen);
        // The carcass value is 62 kg × 6.50 = 403.00, and the refund of 241.80 is 60% of that.
        Assert.Contains("Dzik\nData: " + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd") + "\nObwód: 101\nMasa: 62\nPrzeznaczenie: Punkt skupu\nCena: 6.50 PLN\nWartość tuszy: 403.00 PLN\nWartość zwrotu: 241.80 PLN", screen);
    }

    [Fact]
    public void FinancialInfoOfMemberWithoutEntriesSaysTheAccountIsZero()
    {
        using var app = new Harness();
        app.LogIn("Wiśniewski Adam", "adam123", "102");

        app.Send("tap Konfiguracja");
        // With no entries, three alerts appear in turn and each must be answered before the next
        // one shows.
        app.WaitFor("Twoje konto jest zerowe.");
        app.Send("answer OK");
        app.WaitFor("W kasie nie masz dokumentów.");
        app.Send("answer OK");
        app.WaitFor("Brak rozliczeń z pozyskania.");
        var screen = app.Send("answer OK");
        // With no balance the balance line is left out, while the club account number is still
        // shown.
        Assert.DoesNotContain("Saldo:", screen);
        Assert.Contains("Konto koła: 12 1020 3040 0000 1111 2222 3333", screen);
    }
}
