/*
 * Exercises the map page through the text harness: district pins and borders, GPS warnings, saved
 * points and paths, public sets, group positions, route recording, marker filters, compass,
 * weather and moon phases. Configure and PointForm are shared setup sequences that leave the app
 * on a known page. Server posts form fields straight to the club backend the way another phone
 * would. Tests use it to change server state under the app or to poll it for data the app
 * uploaded. Uploads queued offline are sent in the background, so those tests poll for up to 30
 * seconds. Moon phases are checked on the Moon class directly, without the harness.
 */
using System.Net.Http;
using Xunit;

namespace GardaNor.Tests;

// Issue 10: the map page, points and paths, group positions, route recording, marker filters, compass, weather and moon.
public class MapTests
{
    // Konfiguracja as the user fills it: the toggles named are switched on, then "Zapisz".
    static void Configure(Harness app, string group, params string[] toggles)
    {
        // Waits for the group field so typing reaches the configuration page, and the group name
        // is typed even when empty.
        app.Send("menu Konfiguracja");
        app.WaitFor("[group_name:");
        app.Send("type group_name " + group);
        foreach (var toggle in toggles)
            app.Send("toggle " + toggle);
        // Saving shows a confirmation alert, and it must be answered before the menu takes input.
        app.Send("tap Zapisz");
        app.WaitFor("Ustawienia zapisane.");
        app.Send("answer OK");
        // Waits for the menu's map button, so the caller's next command runs on the menu.
        app.WaitFor("[ Mapy ]");
    }

    // The map's point form for the set Tropy of GRUPA1, its first point named Dzik.
    static void PointForm(Harness app)
    {
        // Opens the point form for a named set in a group, so a following map long-click places
        // the first point.
        app.Send("tap Mapy");
        app.Send("toolbar Dodaj punkty");
        app.Send("type ident_point1 GRUPA1");
        app.Send("type name_route1 Tropy");
        app.Send("tap Dalej");
        app.Send("type name_point1 Dzik");
    }

    // What the club backend answers another member's phone.
    static string Server(Harness app, params string[] fields)
    {
        // Fields come as alternating name and value pairs. An odd count makes fields[i + 1] run
        // past the end, and a repeated name keeps its last value.
        var form = new Dictionary<string, string>();
        for (int i = 0; i < fields.Length; i += 2)
            form[fields[i]] = fields[i + 1];
        using var client = new HttpClient();
        // Blocks on the POST and returns the raw response body, which callers search for JSON
        // fragments.
        return client.PostAsync(app.Url + "AndroidCross.php", new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
    }

    [Fact]
    public void MapShowsTheDistrictKeepsTheScreenOnAndWarnsOnLeavingTheGround()
    {
        using var app = new Harness();
        app.LogIn("Wiśniewski Adam", "adam123");
        var screen = app.Send("tap Mapy");
        // The map opens in hybrid view, centred on the logged-in member's district at zoom 13.
        Assert.Contains("[mapa: Hybrid, środek 50.8118, 19.1203, zoom 13]", screen);
        Assert.Contains("pinezka: Dąbrowa : Ambona nr 1 (50.8205, 19.118) Obwód 101", screen);
        Assert.Contains("pinezka: Olszyny : Lizawka", screen);
        Assert.Contains("obszar: Pod Lasem : Uprawy", screen);
        // Keeping the screen on applies only while the map is open, and the back navigation at the
        // end checks that it is released.
        Assert.Contains("(ekran nie wygasa)", screen);

        // This fix lies inside the district, so no warning appears.
        Assert.DoesNotContain("Jesteś poza obwodem!", app.Send("gps 50.8200 19.1180"));
        // This fix lies 0.01 degrees further south and is outside the district, so the warning
        // appears together with a vibration.
        screen = app.Send("gps 50.8100 19.1180");
        Assert.Contains("Jesteś poza obwodem!", screen);
        Assert.Contains("» wibracja", screen);
        // Returning inside the district clears the warning.
        Assert.DoesNotContain("Jesteś poza obwodem!", app.Send("gps 50.8220 19.1180"));

        Assert.DoesNotContain("Obwód 101", app.Send("toolbar Schowaj obwód"));
        Assert.Contains("pinezka: Dąbrowa : Ambona nr 2", app.Send("toolbar Pokaż obwód"));
        // The BDOL style draws the hunting districts over the forest base map.
        Assert.Matches(@"kafelki: \S+/WMTS_BDL/\S+\n  kafelki: \S+/WMTS_BDL_Obwody_lowieckie/", app.Send("pick style_map Widok BDOL"));

        screen = app.Send("back");
        Assert.Contains("[ Mapy ]", screen);
        Assert.DoesNotContain("(ekran nie wygasa)", screen);
    }

    [Fact]
    public void PointsAndPathsAreSavedShownAgainAndDeleted()
    {
        using var app = new Harness();
        app.LogIn("Wiśniewski Adam", "adam123");
        PointForm(app);
        // The long-click places the first point under the name typed in PointForm, and the name
        // field then moves on to a default for the next point.
        Assert.Contains("[name_point1: Punkt nr. 2]", app.Send("maplongclick 50.8190 19.1190"));
        // The second point gets a type and a typed name before its long-click.
        app.Send("pick type_point1 Postrzałek");
        app.Send("type name_point1 Lis");
        app.Send("maplongclick 50.8200 19.1200");
        app.Send("tap Wstecz");
        // Switching to typed coordinates requires going back from the map step and passing through
        // Dalej again.
        app.Send("toggle write1");
        app.Send("tap Dalej");
        app.Send("type write_name_point1 Ambona");
        // In typed mode a long-click also places a pin, using the typed name.
        Assert.Contains("pinezka: Ambona (50.8215, 19.1215)", app.Send("maplongclick 50.8215 19.1215"));
        app.Send("type write_name_point1 Paśnik");
        // A comma is used as the decimal separator here and is accepted: the later listing shows
        // this point at 50.8211.
        app.Send("type latitude_point 50,8211");
        app.Send("type longitude_point 19.1222");
        app.Send("tap Dodaj punkt");
        app.Send("gps 50.8230 19.1230");
        app.Send("type write_name_point1 Nęcisko");
        // The own-position button uses the last GPS fix, so this point is saved at 50.823, 19.123.
        app.Send("tap Dodaj moją pozycję");
        Assert.Contains("Punkty zapisano poprawnie.", app.Send("tap Zapisz"));
        app.Send("answer OK");

        app.Send("toolbar Rysuj ścieżkę");
        app.Send("type ident_point GRUPA1");
        app.Send("type name_route Na ambonę");
        app.Send("tap Dalej");
        // A path starts as a line of one point after the first long-click.
        Assert.Contains("linia: Na ambonę (1 punktów)", app.Send("maplongclick 50.8100 19.1100"));
        app.Send("maplongclick 50.8110 19.1110");
        app.Send("type name_point Drabina");
        // The third path point comes from the same last fix, 50.823, 19.123, so the reloaded path
        // has three points.
        app.Send("tap Dodaj moją pozycję");
        Assert.Contains("Ścieżkę zapisano poprawnie.", app.Send("tap Zapisz"));
        app.Send("answer OK");
        // A path typed by coordinates keeps the typed point name.
        app.Send("toolbar Rysuj ścieżkę");
        app.Send("type ident_point GRUPA1");
        app.Send("type name_route Do paśnika");
        app.Send("toggle write");
        app.Send("tap Dalej");
        app.Send("type write_name_point Start");
        app.Send("type latitude_point_route 50.8120");
        app.Send("type longitude_point_route 19.1120");
        app.Send("tap Dodaj punkt");
        Assert.Contains("Ścieżkę zapisano poprawnie.", app.Send("tap Zapisz"));
        app.Send("answer OK");

        // The next visit loads them from the server.
        app.Send("back");
        app.Send("tap Mapy");
        Assert.Contains("Tropy | Na ambonę", app.Send("toolbar Pokaż moje punkty/ścieżki"));
        Assert.Contains("pinezka: Start (50.812, 19.112) Do paśnika", app.Send("pick my_points_picker Do paśnika"));
        var screen = app.Send("pick my_points_picker Tropy");
        Assert.Contains("pinezka: Dzik (50.819, 19.119) Tropy", screen);
        Assert.Contains("pinezka: Lis (50.82, 19.12) Tropy", screen);
        Assert.Contains("pinezka: Paśnik (50.8211, 19.1222) Tropy", screen);
        Assert.Contains("pinezka: Ambona (50.8215, 19.1215) Tropy", screen);
        Assert.Contains("pinezka: Nęcisko (50.823, 19.123) Tropy", screen);
        // Tapping a saved pin asks for confirmation before deleting it.
        Assert.Contains("Usunąć punkt?", app.Send("pin Dzik"));
        app.Send("answer Tak");
        screen = app.Send("pick my_points_picker Tropy");
        Assert.DoesNotContain("Dzik", screen);
        Assert.Contains("pinezka: Lis", screen);

        screen = app.Send("pick my_points_picker Na ambonę");
        Assert.Contains("pinezka: Drabina (50.823, 19.123) Na ambonę", screen);
        Assert.Contains("linia: Na ambonę (3 punktów)", screen);
        // Tapping a saved line asks for confirmation before deleting the whole path.
        Assert.Contains("Usunąć ścieżkę?", app.Send("polyline Na ambonę"));
        screen = app.Send("answer Tak");
        Assert.DoesNotContain("Na ambonę", screen);
        // After the path is deleted, the picker is still shown and offers only the remaining sets.
        Assert.Contains("[my_points_picker:", screen);

        // A delete the server does not answer leaves the map working.
        app.Send("pick my_points_picker Tropy");
        app.StopServer();
        app.Send("pin Lis");
        app.Send("answer Tak");
        Assert.Contains("[Pokaż moje punkty/ścieżki]", app.Send("toolbar Schowaj moje punkty/ścieżki"));
    }

    [Fact]
    public void PointsSavedWhileTheServerIsDownAreSentOnceItIsBack()
    {
        using var app = new Harness();
        app.LogIn("Wiśniewski Adam", "adam123");
        PointForm(app);
        app.Send("maplongclick 50.8190 19.1190");
        // The server is stopped before saving, yet the save still reports success, and the check
        // below expects the point to reach the server later.
        app.StopServer();
        Assert.Contains("Punkty zapisano poprawnie.", app.Send("tap Zapisz"));
        app.Send("offline");
        app.Send("answer OK");
        app.StartServer();
        app.Send("online");
        // The loop stops on a match or after 30 seconds. On timeout the assertion below is what
        // fails.
        var until = DateTime.UtcNow.AddSeconds(30);
        while (!Server(app, "method", "PokazMojePunktyMapy", "login", "Wiśniewski Adam").Contains("\"nazwa\":\"Dzik\"") && DateTime.UtcNow < until)
            Thread.Sleep(200);
        Assert.Contains("\"nazwa_sciezki\":\"Tropy\"", Server(app, "method", "PokazMojePunktyMapy", "login", "Wiśniewski Adam"));
    }

    [Fact]
    public void PublicPointsOfAnIdentifierOfferOnlySharedSetsAndCentreOnThem()
    {
        using var app = new Harness();
        app.LogIn("Wiśniewski Adam", "adam123");
        app.Send("tap Mapy");
        app.Send("toolbar Pokaż publiczne punkty/ścieżki");
        app.Send("type ident GRUPA1");
        // Picking the zoom loads the shared sets of the typed identifier. The chosen zoom is used
        // later when the map centres on a set.
        var screen = app.Send("pick zoom Powiększenie x15");
        Assert.Contains("Dojście do ambony | Punkty Nowaka", screen);
        // A set that is not shared is left out of the picker.
        Assert.DoesNotContain("Prywatne", screen);
        screen = app.Send("pick ident_points_picker Dojście do ambony");
        Assert.Contains("linia: Dojście do ambony (3 punktów)", screen);
        // Choosing a set centres the map on it at the zoom picked earlier.
        Assert.Contains("środek 50.8205, 19.118, zoom 15", screen);
        // Offline, hiding the district leaves the public points, which have no address.
        app.Send("offline");
        screen = app.Send("toolbar Schowaj obwód");
        Assert.DoesNotContain("Obwód 101", screen);
        Assert.Contains("linia: Dojście do ambony (3 punktów)", screen);
    }

    [Fact]
    public void GroupPositionsShowRefreshAndTheLastPointIsShared()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123");
        // Only the group is set, so the map can show the positions of that group's members.
        Configure(app, "GRUPA1");
        app.Send("tap Mapy");
        var screen = app.Send("toolbar Pokaż pozycję grupy");
        Assert.Contains("pinezka: Nowak Piotr (50.8207, 19.1183) Myśliwy", screen);
        Assert.Contains("pinezka: Wiśniewski Adam (50.815, 19.121) Naganiacz", screen);
        Assert.Contains("pinezka: Dąbrowa : Ambona nr 1", screen);

        // Adam's phone moves him; the page's timer shows it.
        Server(app, "method", "KasujPolozenie", "identyfikator", "GRUPA1", "login", "Wiśniewski Adam");
        Server(app, "method", "ZapiszPolozenie", "identyfikator", "GRUPA1", "lat", "50.8166", "lon", "19.1222", "typ_usera", "Naganiacz", "login", "Wiśniewski Adam");
        // The 30-second wait gives the page's refresh timer time to pick up the new position.
        app.WaitFor("pinezka: Wiśniewski Adam (50.8166, 19.1222)", 30000);

        app.Send("gps 50.8190 19.1190");
        // The shared link is built from the last fix, with trailing zeros dropped: 50.8190 becomes
        // 50.819.
        Assert.Contains("» SMS do : https://maps.google.com/maps?q=50.819,19.119", app.Send("toolbar Udostępnij ostatni punkt"));
    }

    [Fact]
    public void RecordedRouteAndSharedPositionReachTheServerAlsoAfterOfflineFixes()
    {
        using var app = new Harness();
        app.LogIn("Wiśniewski Adam", "adam123");
        // The two toggles switch on the options that route recording and position sharing rely on.
        // The error test below shows recording refused without them.
        Configure(app, "GRUPA1", "line", "you");
        // This toolbar item opens the recording form, and its save starts the recording.
        app.Send("toolbar rec_stop");
        app.Send("type gps_ident GRUPA1");
        app.Send("type gps_name_route Obchód");
        app.Send("tap Zapisz");
        app.Send("gps 50.8100 19.1100");
        // Visiting the map leaves the recording on.
        app.Send("tap Mapy");
        app.Send("gps 50.8110 19.1110");
        app.Send("back");
        app.Send("offline");
        // This fix arrives while the app is offline, so it must wait in the queue.
        app.Send("gps 50.8120 19.1120");
        app.Send("online");
        // The queue is sent from the background within seconds of being online.
        var until = DateTime.UtcNow.AddSeconds(30);
        while (!Server(app, "method", "PokazMojePunktyMapy", "login", "Wiśniewski Adam").Contains("50.812") && DateTime.UtcNow < until)
            Thread.Sleep(200);
        // The shared group position reached the server too: another group member sees the last
        // latitude, 50.812.
        Assert.Contains("\"lat\":\"50.812\"", Server(app, "method", "PokazPolozenie", "identyfikator", "GRUPA1", "login", "Kowalski Jan"));

        app.Send("tap Mapy");
        app.Send("toolbar Pokaż moje punkty/ścieżki");
        var screen = app.Send("pick my_points_picker Obchód");
        Assert.Contains("pinezka: Punkt ścieżki Obchód (50.81, 19.11) Obchód", screen);
        Assert.Contains("pinezka: Punkt ścieżki Obchód (50.812, 19.112) Obchód", screen);
        // Three fixes were recorded at 50.81, 50.811 and 50.812, so the line has three points.
        Assert.Contains("linia: Obchód (3 punktów)", screen);

        // A point queued while the server is out of reach is sent once it is back.
        app.Send("back");
        app.Send("offline");
        app.Send("gps 50.8130 19.1130");
        app.StopServer();
        app.Send("online");
        // After going online the server stays down for 12 seconds, so the queued point must
        // survive sends that find no server.
        Thread.Sleep(12000);
        app.StartServer();
        until = DateTime.UtcNow.AddSeconds(30);
        while (!Server(app, "method", "PokazMojePunktyMapy", "login", "Wiśniewski Adam").Contains("50.813") && DateTime.UtcNow < until)
            Thread.Sleep(200);
        Assert.Contains("\"lat\":\"50.813\"", Server(app, "method", "PokazMojePunktyMapy", "login", "Wiśniewski Adam"));
    }

    [Fact]
    public void MarkerFiltersHideAndShowACategoryOnBothMaps()
    {
        using var app = new Harness();
        app.LogIn("Wiśniewski Adam", "adam123");
        app.Send("tap Mapy");
        var screen = app.Send("tap Filtry");
        Assert.Contains("[x]  | Ambony", screen);
        Assert.Contains("[x]  | Paśniki", screen);
        // Selecting a category flips its check mark, and OK applies the filter to the map.
        Assert.Contains("[ ]  | Ambony", app.Send("select Ambony"));
        screen = app.Send("tap OK");
        Assert.DoesNotContain("Ambona", screen);
        Assert.Contains("pinezka: Dąbrowa : Paśnik przy dębie", screen);
        // This pin disappears together with the stands, and re-selecting the category brings it
        // back below, so it belongs to the same filter.
        Assert.DoesNotContain("Zwyżka", screen);
        // The district shown again follows the filter.
        app.Send("toolbar Schowaj obwód");
        screen = app.Send("toolbar Pokaż obwód");
        // Showing the district again redraws its pins through the active filter rather than all of
        // them.
        Assert.DoesNotContain("Ambona", screen);
        Assert.Contains("pinezka: Dąbrowa : Paśnik przy dębie", screen);
        app.Send("tap Filtry");
        app.Send("select Ambony");
        Assert.Contains("pinezka: Pod Lasem : Zwyżka", app.Send("tap OK"));

        app.Send("back");
        // The map page of a new entry has its own filter list, and the stand category is shown
        // there because it was re-selected.
        app.Send("tap Wpis z mapy");
        app.WaitFor("Nowy wpis - Obwód 101");
        app.Send("tap Filtry");
        app.Send("select Paśniki");
        screen = app.Send("tap OK");
        Assert.DoesNotContain("Paśnik przy dębie", screen);
        Assert.Contains("pinezka: Dąbrowa : Ambona nr 2", screen);
    }

    [Fact]
    public void CompassShowsTheHeadingAlsoAfterTheMapIsOpenedAgain()
    {
        using var app = new Harness();
        app.LogIn("Wiśniewski Adam", "adam123");
        Configure(app, "", "compass");
        // The heading starts at zero degrees when the map opens.
        Assert.Contains("0°", app.Send("tap Mapy"));
        Assert.Contains("45°", app.Send("compass 45"));
        app.Send("back");
        app.Send("tap Mapy");
        app.Send("toolbar Pokaż pogodę");
        // Headings are rounded to whole degrees, so 120.6 is shown as 121. The compass keeps
        // updating after the map is reopened and the weather panel is shown.
        Assert.Contains("121°", app.Send("compass 120.6"));
    }

    [Fact]
    public void WeatherPanelShowsTheNearestStationAndTheMoon()
    {
        using var app = new Harness();
        app.LogIn("Wiśniewski Adam", "adam123");
        app.Send("tap Mapy");
        // The weather panel uses the current fix to choose the station whose readings it shows.
        app.Send("gps 52.2300 21.0100");
        var screen = app.Send("toolbar Pokaż pogodę");
        Assert.Contains("Temperatura: 5 °C", screen);
        Assert.Contains("Wiatr: 5.1 m/s", screen);
        Assert.Contains("Mgła", screen);
        Assert.Contains("Wschód: 21:05", screen);
        // The phase depends on the day the test runs, so any of the eight phase names is accepted
        // as a whole line.
        Assert.Contains(new[] { "Nów", "Druga faza", "Pierwsza kwadra", "Czwarta faza", "Pełnia", "Szósta faza", "Ostatnia kwadra", "Ósma faza" }, phase => screen.Contains("\n" + phase + "\n"));
        Assert.DoesNotContain("Temperatura", app.Send("toolbar Przestań pokazywać pogodę"));
    }

    [Theory]
    [InlineData(2024, 1, 11, Elmevo.Moon.MoonPhases.newmoon)]
    [InlineData(2024, 1, 25, Elmevo.Moon.MoonPhases.fullmoon)]
    [InlineData(2024, 2, 2, Elmevo.Moon.MoonPhases.lastquarter)]
    [InlineData(2024, 2, 16, Elmevo.Moon.MoonPhases.firstquarter)]
    [InlineData(2026, 12, 14, Elmevo.Moon.MoonPhases.waxingcrescent)]
    public void MoonPhaseOfKnownDates(int year, int month, int day, Elmevo.Moon.MoonPhases phase)
    {
        // The days are fixed calendar days, so each case checks Moon's phase calculation without
        // depending on the current date.
        Assert.Equal(phase, new Elmevo.Moon.Moon(year, month, day).Phase);
    }

    [Fact]
    public void MistakesAreAnsweredWithTheirMessages()
    {
        using var app = new Harness();
        app.LogIn("Wiśniewski Adam", "adam123");
        // With location permission off, the map refuses to open and shows its own alert.
        app.Send("permission location off");
        Assert.Contains("Musisz nadać pozwolenia do lokalizacji aby przejść do mapy.", app.Send("tap Mapy"));
        app.Send("answer OK");
        app.Send("permission location on");

        app.Send("tap Mapy");
        // Before any GPS fix there is no last position to share.
        Assert.Contains("Brak ostatniego położenia.", app.Send("toolbar Udostępnij ostatni punkt"));
        app.Send("answer OK");
        app.Send("toolbar Dodaj punkty");
        app.Send("toggle write1");
        app.Send("tap Dalej");
        // A non-numeric latitude is rejected when the point is added.
        app.Send("type latitude_point 50.8x");
        app.Send("type longitude_point 19.12");
        Assert.Contains("Podane współrzędne nie są prawidłowe", app.Send("tap Dodaj punkt"));
        app.Send("answer OK");
        app.Send("tap Dodaj moją pozycję");
        // With no fix available, the own-position button reports a location error after a delay,
        // so the test waits for it.
        app.WaitFor("Nie można pobrać lokalizacji!");
        app.Send("answer OK");
        app.Send("tap Anuluj");
        app.Send("toolbar Rysuj ścieżkę");
        app.Send("toggle write");
        app.Send("tap Dalej");
        app.Send("type latitude_point_route 50.8x");
        Assert.Contains("Podane współrzędne nie są prawidłowe", app.Send("tap Dodaj punkt"));
        app.Send("answer OK");
        app.Send("back");

        Configure(app, "GRUPA1");
        // Configure was saved without the recording options, so the recording button refers the
        // user to the configuration.
        Assert.Contains("Musisz włączyć opcję w konfiguracji.", app.Send("toolbar rec_stop"));
    }
}
