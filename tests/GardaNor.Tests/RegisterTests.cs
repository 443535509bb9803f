/*
 * Exercises the hunting register through the Harness: the list, its filters and details, editing a
 * running hunt, recording shots and harvested game, and sending the boar report. Test data comes
 * from the seeded server. Seed entry 1 is a hunt running from today 00:00. The helper Server posts
 * the app's own API form methods directly, so the tests can compare plan, permit and entry state
 * before and after a save. OpenRunningHunt and AddBoar repeat the UI steps most edits start with.
 * Each test uses a fresh Harness.
 */
using System.Text.Json.Nodes;
using Xunit;

namespace GardaNor.Tests;

// Issue 8: the hunting register (job 11), editing an entry / ending a hunt / recording the harvest and the ZIPOD report (job 12).
public class RegisterTests
{
    /// <summary>
    /// The dates are formatted the way the register lists and the date pickers show them.
    /// </summary>
    static readonly string Today = DateTime.Today.ToString("yyyy-MM-dd");

    // Nowak Piotr's hunt running today (seed entry 1: today 00:00 until tomorrow 12:00).
    static readonly string Running = "Nowak Piotr / 101/20 | Dąbrowa | Od: " + Today;

    // Opens the register and the edit page of the running hunt.
    static void OpenRunningHunt(Harness app)
    {
        app.Send("tap Ewidencja");
        // Waiting for the running entry makes sure the list has finished loading before it is
        // selected.
        app.WaitFor(Running);
        app.Send("select " + Running);
        app.Send("tap Edytuj");
        // The hunter e-mails field appears only once the edit page has loaded, so its presence
        // shows the page is ready.
        app.WaitFor("[hunterMails:");
    }

    // A boar row: species, carcass use and weight; the count is fixed to 1 for big game.
    static void AddBoar(Harness app, int row, string weight)
    {
        // The toolbar button adds a new game row. The row number passed in must match the order of
        // adds, or the "animal"/"weight" commands aim at a row that does not exist.
        app.Send("toolbar add25");
        app.Send($"pick animal{row} Dzik");
        // This picker is chosen without a row number.
        app.Send("pick Przeznaczenie Punkt skupu");
        app.Send($"type weight{row} {weight}");
    }

    /// <summary>
    /// Posts the given name/value pairs form-encoded to the API endpoint and blocks on the reply,
    /// then parses it as JSON. A reply that is not JSON makes JsonNode.Parse throw, and the test
    /// fails.
    /// </summary>
    static JsonNode Server(Harness app, params (string, string)[] form)
    {
        using var http = new HttpClient();
        var reply = http.PostAsync(app.Url + "AndroidCross.php", new FormUrlEncodedContent(form.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2)))).GetAwaiter().GetResult();
        return JsonNode.Parse(reply.Content.ReadAsStringAsync().GetAwaiter().GetResult());
    }

    /// <summary>
    /// Returns the "Wykonano" count of the row whose "Gatunek" equals the species. First throws if
    /// the species is missing, and int.Parse throws if the count is not an integer.
    /// </summary>
    static int Done(JsonNode list, string species) => int.Parse(list.AsArray().First(r => (string)r["Gatunek"] == species)["Wykonano"].ToString());

    [Fact]
    public void RegisterListsEntriesFiltersThemAndShowsDetails()
    {
        using var app = new Harness();
        app.LogIn("Nowak Piotr", "piotr123");
        app.Send("tap Ewidencja");
        // The "Wszystkie" filter on district 101 is shown by default. An entry with no
        // hunting-ground number shows an empty slot after the slash.
        var screen = app.WaitFor(Running);
        Assert.Contains("Kowalski Jan / 101/12 | Olszyny", screen);
        Assert.Contains("Wiśniewski Adam /  | Pod Lasem", screen);

        // Switching district reloads the list with only that district's entries.
        screen = app.Send("pick district 102");
        Assert.Contains("Wiśniewski Adam / 102/03 | Zagórze", screen);
        Assert.DoesNotContain("Dąbrowa", screen);
        app.Send("pick district 101");
        // "Aktualne" keeps only hunts still running, so the finished entry disappears.
        screen = app.Send("pick hunts Aktualne");
        Assert.Contains(Running, screen);
        Assert.DoesNotContain("Olszyny", screen);

        screen = app.Send("select " + Running);
        Assert.Contains("Polowanie na dziki", screen);
        Assert.Contains("[ Edytuj ]", screen);
        Assert.Contains("» telefon: 600300400", app.Send("tap Zadzwoń"));
        Assert.Contains("» SMS do 600300400", app.Send("tap SMS"));
    }

    [Fact]
    public void RegisterWithTheServerGoneSaysSoAndReloadsOnceItIsBack()
    {
        using var app = new Harness();
        app.LogIn("Nowak Piotr", "piotr123");
        app.StopServer();
        // With the server gone, opening the register shows the authorization/API error.
        Assert.Contains("Niepowodzenie autoryzacji lub błąd API", app.Send("tap Ewidencja"));
        app.Send("answer OK");
        app.StartServer();
        // Changing the filter is enough to reload the list once the server is back.
        Assert.Contains(Running, app.Send("pick hunts Aktualne"));

        // A reload that fails takes its loading overlay away.
        app.StopServer();
        // "(…)" is the loading overlay. A failed reload must remove it, not leave it over the
        // list.
        Assert.DoesNotContain("(…)", app.Send("pick hunts Wszystkie"));
    }

    [Fact]
    public void EditEndsTheHuntRecordsTheGameAndReportsTheBoarToZipod()
    {
        using var app = new Harness();
        app.LogIn("Nowak Piotr", "piotr123");
        // The plan and permit counts are read before the save, so the asserts at the end check
        // increments of exactly 1.
        var plan = Server(app, ("method", "PokazPlan"), ("nr_obw", "101"))["tab"];
        var permits = Server(app, ("method", "MojeOdstrzaly"), ("login", "Nowak Piotr"))["tab"][0]["Odstrzal"];
        OpenRunningHunt(app);
        app.Send("pick data_end " + Today);
        app.Send("pick Hours2 23:59");
        app.Send("type shoots 1");
        // The weight is typed with a decimal comma.
        AddBoar(app, 1, "70,5");
        app.Send("pick plec1 Samiec");
        app.Send("type wiek1 14");
        app.Send("gps 50.8229 19.1151");
        // The GPS button fills the coordinate field rounded to five decimals, for example 50.8229
        // to 50.82290.
        Assert.Contains("[0.00000: 50.82290]", app.Send("tap z GPS"));
        app.Send("tap Dodaj zdjęcie - Id:0");
        Assert.Contains("Dodano zdjęcie. Ilość zdjęć: 1", app.Send("answer Dodaj zdjęcie"));
        app.Send("answer OK");
        // A second photo, then both removed, first the first: one added again is the only one.
        app.Send("tap Dodaj zdjęcie - Id:0");
        app.Send("answer Dodaj zdjęcie");
        app.Send("answer OK");
        app.Send("tap Usuń zdjęcie");
        app.Send("tap Usuń zdjęcie");
        app.Send("tap Dodaj zdjęcie - Id:0");
        Assert.Contains("Dodano zdjęcie. Ilość zdjęć: 1", app.Send("answer Dodaj zdjęcie"));
        app.Send("answer OK");
        app.Send("toolbar add25");
        app.Send("pick animal2 Sarna Koza");
        app.Send("pick animal2 Użytek własny");
        app.Send("type weight2 18");
        // The roe deer is big game: one shot is too few for it and the boar.
        Assert.Contains("Ilość strzałów nie może być mniejsza od liczby upolowanej zwierzyny", app.Send("tap Zapisz"));
        app.Send("answer OK");
        app.Send("type shoots 2");

        // With 2 shots the save passes its checks and offers to report the boar first.
        Assert.Contains("Czy chcesz wysłać dane do ZIPOD?", app.Send("tap Zapisz"));
        Assert.Contains("Zapisano poprawnie w systemie ZIPOD", app.Send("answer Tak"));
        Assert.Contains("Zapisano poprawnie.", app.Send("answer OK"));
        var screen = app.Send("answer OK");
        // The list row now shows the chosen end (today 23:59), 2 shots and 2 animals harvested.
        Assert.Contains($"Nowak Piotr / 101/20 | Dąbrowa | Od: {Today} | 00:00 | Do: {Today} | 23:59 | Strzały: 2 | Pozyskano: 2", screen);
        screen = app.Send("select " + Running);
        Assert.Contains("Dzik - 1szt.", screen);
        Assert.Contains("Sarna Koza - 1szt.", screen);

        var boar = Server(app, ("method", "PokazSzczegolyPolowania"), ("id_book", "1"))["tab"][0];
        // The saved boar carries the report identifier that was returned, and the age typed on its
        // row.
        Assert.StartsWith("ZIPOD/", (string)boar["zipod"]);
        Assert.Equal("14", (string)boar["wiek"]);
        var planAfter = Server(app, ("method", "PokazPlan"), ("nr_obw", "101"))["tab"];
        // The district plan counts one more for each species recorded.
        Assert.Equal(Done(plan, "Dzik") + 1, Done(planAfter, "Dzik"));
        Assert.Equal(Done(plan, "Sarna Koza") + 1, Done(planAfter, "Sarna Koza"));
        var after = Server(app, ("method", "MojeOdstrzaly"), ("login", "Nowak Piotr"))["tab"][0]["Odstrzal"];
        // The member's permit count goes up for the roe deer.
        Assert.Equal(Done(permits, "Sarna Koza") + 1, Done(after, "Sarna Koza"));
    }

    [Fact]
    public void SaveRefusesMoreBigGameThanShotsAndABoarWithoutAge()
    {
        using var app = new Harness();
        app.LogIn("Nowak Piotr", "piotr123");
        OpenRunningHunt(app);
        app.Send("pick data_end " + Today);
        app.Send("pick Hours2 23:59");
        AddBoar(app, 1, "55");
        // A single boar with the shot count left empty is refused like too few shots.
        Assert.Contains("Ilość strzałów nie może być mniejsza od liczby upolowanej zwierzyny", app.Send("tap Zapisz"));
        app.Send("answer OK");
        // Finishing now saves nothing either while a check fails.
        Assert.Contains("Ilość strzałów nie może być mniejsza od liczby upolowanej zwierzyny", app.Send("tap Zakończ teraz i Zapisz"));
        Assert.DoesNotContain("ZIPOD", app.Send("answer OK"));
        app.Send("type shoots 1");
        // Once the shots are enough, a boar with no age is refused.
        Assert.Contains("Brak podanego wieku dzika.", app.Send("tap Zapisz"));
        app.Send("answer OK");
        // Neither refused save wrote a game row for entry 1.
        Assert.Equal(0, Server(app, ("method", "PokazSzczegolyPolowania"), ("id_book", "1"))["tab"].AsArray().Count);
        // No connection for the check of other entries: a message, and nothing saved.
        app.StopServer();
        // Saving first asks the server about other entries. With no connection it stops with the
        // API error.
        Assert.Contains("Niepowodzenie autoryzacji lub błąd API", app.Send("tap Zapisz"));
    }

    [Fact]
    public void ZipodNeedsAPhotoAndADeclinedReportSavesWithoutItsId()
    {
        using var app = new Harness();
        app.LogIn("Nowak Piotr", "piotr123");
        OpenRunningHunt(app);
        app.Send("pick data_end " + Today);
        app.Send("pick Hours2 23:59");
        app.Send("type shoots 1");
        AddBoar(app, 1, "55");
        app.Send("type wiek1 8");
        // A latitude typed in degrees: the save asks for the location, the map opens on the district.
        app.Send("type 0.00000 50°48'");
        Assert.Contains("Wprowadź lokalizację.", app.Send("tap Zapisz"));
        app.Send("answer OK");
        // The map picker opens centered on the district at zoom 13.
        Assert.Contains("zoom 13", app.Send("tap z mapy"));
        // The BDOL style draws the hunting districts over the forest base map.
        Assert.Matches(@"kafelki: \S+/WMTS_BDL/\S+\n  kafelki: \S+/WMTS_BDL_Obwody_lowieckie/", app.Send("pick mapStyle Widok BDOL"));
        app.Send("mapclick 50.8111 19.1222");
        // Confirming a tap on the map fills the longitude field with five decimals.
        Assert.Contains("[0.00000: 19.12220]", app.Send("toolbar ok"));
        // The latitude retyped with a decimal comma is saved as the same number.
        app.Send("type 0.00000 50,8111");
        app.Send("tap Zapisz");
        // Agreeing to the report without any photo is refused, so a boar report needs a photo.
        Assert.Contains("Formularz jest nie poprawnie wypełniony. Dodaj zdjęcia.", app.Send("answer Tak"));
        app.Send("answer OK");
        app.Send("tap Zapisz");
        // Declining the report still saves the entry, and the boar keeps an empty report
        // identifier.
        Assert.Contains("Zapisano poprawnie.", app.Send("answer Nie"));
        var boar = Server(app, ("method", "PokazSzczegolyPolowania"), ("id_book", "1"))["tab"][0];
        Assert.Equal("", (string)boar["zipod"]);
        Assert.Equal("50.8111", (string)boar["lat"]);
    }

    [Fact]
    public void FinishEndsTheHuntNowAndItsEndIsThenLocked()
    {
        using var app = new Harness();
        app.LogIn("Nowak Piotr", "piotr123");
        OpenRunningHunt(app);
        app.Send("tap Zakończ teraz i Zapisz");
        var screen = app.Send("answer OK");
        // The server's end time is cut to "HH:mm" to match the list. It must not be later than the
        // current time, since the hunt was ended now.
        var end = ((string)Server(app, ("method", "PokazEwidencje"), ("nr_obw", "101"))["tab"][0]["godz_end"])[..5];
        Assert.Contains($"{Running} | 00:00 | Do: {Today} | {end} |", screen);
        Assert.True(TimeSpan.Parse(end) <= DateTime.Now.TimeOfDay);

        app.Send("select " + Running);
        app.Send("tap Edytuj");
        app.WaitFor("[hunterMails:");
        // Once the hunt has ended, finishing it again is disabled.
        Assert.Contains("[ Zakończ teraz i Zapisz ] (nieaktywny)", app.Screen);
        screen = app.Send("pick data_end " + DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"));
        // Moving the end date of an ended hunt is refused, and the picker returns to today.
        Assert.Contains("Polowanie dobiegło końca. Nie można zmienić daty zakończenia.", screen);
        Assert.Contains("[data_end: " + Today + "]", screen);
    }

    [Fact]
    public void EditIsOfferedOnlyForRunningEntriesAndNotToControllers()
    {
        using (var app = new Harness())
        {
            app.LogIn("Kowalski Jan", "jan123");
            app.Send("tap Ewidencja");
            app.WaitFor(Running);
            // A finished entry shows its game but no edit button, because only running entries can
            // be edited.
            var screen = app.Send("select Kowalski Jan / 101/12");
            Assert.Contains("Dzik - 1szt.", screen);
            Assert.DoesNotContain("[ Edytuj ]", screen);
            screen = app.Send("select Wiśniewski Adam /  | Pod Lasem");
            Assert.Contains("Deszcz", screen);
            // This entry has no phone, so calling is disabled.
            Assert.Matches(@"\[ Zadzwoń \].*\(nieaktywny\)", screen);
            Assert.DoesNotContain("[ Edytuj ]", screen);
        }
        using (var app = new Harness())
        {
            // A control account of the second club lists entries without a hunter name. Its
            // details leave out the place line.
            app.LogIn("Kontrola PZŁ", "kontrola1", club: "darzbor");
            app.Send("tap Ewidencja");
            app.WaitFor("• 301/2 | Borek");
            Assert.DoesNotContain("Miejsce:", app.Send("select 301/2"));
        }
    }
}
