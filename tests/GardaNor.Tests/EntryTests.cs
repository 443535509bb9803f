/*
 * Tests adding register entries by form and from the map, including the consent step when the
 * chosen ground is already booked. Window and SaveOlszyny fill the form's pickers in a fixed
 * order: permit, time window, ground, place, then save. NextHour keeps every start within the
 * accepted range ahead of now. Some tests stop the server, or post bookings directly, to reach the
 * connection-failure and time-window cases.
 */
using Xunit;

namespace GardaNor.Tests;

// Issue 7: new entry by form (job 8), on the map (job 9), consent for an occupied ground (job 10).
public class EntryTests
{
    // The next whole hour, within the 24 hours the form accepts for a start.
    static DateTime NextHour => DateTime.Today.AddHours(DateTime.Now.Hour + 1);

    /// <summary>
    /// Sets the start date and hour, then the end date and hour, by picker name.
    /// </summary>
    static void Window(Harness app, DateTime start, DateTime end)
    {
        app.Send("pick StartDatePicker " + start.ToString("yyyy-MM-dd"));
        app.Send("pick StartHourPicker " + start.ToString("HH:mm"));
        app.Send("pick EndDatePicker " + end.ToString("yyyy-MM-dd"));
        app.Send("pick EndTimePicker " + end.ToString("HH:mm"));
    }

    // The form filled for Olszyny / Lizawka in the given window, saved.
    static string SaveOlszyny(Harness app, string permit, DateTime start, DateTime end)
    {
        // Returns the screen shown right after saving, so callers can assert on a refusal alert as
        // well as on success.
        app.Send("pick ShootingNumberPicker " + permit);
        Window(app, start, end);
        app.Send("pick HuntingNamePicker Olszyny");
        app.Send("pick AnotherInfoPicker Lizawka");
        return app.Send("tap Zapisz");
    }

    [Fact]
    public void FormEntryIsSavedAndShownInRegister()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123");
        app.Send("tap Nowy wpis");
        // The permit picker offers each of the member's permits and their combination.
        app.WaitFor("[ShootingNumberPicker:  ▾] 101/12 | 101/15 | 101/12,101/15");
        var start = NextHour;
        app.Send("type comments Na dziki");
        SaveOlszyny(app, "101/12", start, start.AddHours(2));
        app.WaitFor("Darz Bór!");
        var screen = app.Send("answer OK");
        Assert.Contains("== < Ewidencja ==", screen);
        // The register is checked line by line, so hunter and permit, ground, start hour and
        // remarks must all sit in one row.
        Assert.Contains(screen.Split('\n'), l => l.Contains("Kowalski Jan / 101/12 | Olszyny") && l.Contains(start.ToString("HH:mm")) && l.Contains("Na dziki"));
    }

    [Fact]
    public void MapEntryOnFreeGroundIsSavedAndShownInRegister()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123");
        var screen = app.Send("tap Wpis z mapy");
        // The map shows occupied and free places as pins, grounds as areas, and opens at zoom 13.
        Assert.Contains("pinezka: Dąbrowa : Ambona nr 1 (50.8205, 19.118) Zajęte przez: Nowak Piotr", screen);
        Assert.Contains("pinezka: Olszyny : Lizawka (50.807, 19.129) Wolne", screen);
        Assert.Contains("obszar: Pod Lasem : Uprawy", screen);
        Assert.Contains("zoom 13", screen);
        // The BDOL style draws the hunting districts over the forest base map.
        Assert.Matches(@"kafelki: \S+/WMTS_BDL/\S+\n  kafelki: \S+/WMTS_BDL_Obwody_lowieckie/", app.Send("pick mapStyle Widok BDOL"));
        // A free place raises an alert that offers to add an entry; answering it opens the map
        // entry form with that place.
        Assert.Contains("Łowisko jest wolne.", app.Send("pin Olszyny : Lizawka"));
        screen = app.Send("answer Dodaj");
        Assert.Contains("== < Nowy wpis z mapy ==", screen);
        Assert.Contains("Lizawka", screen);
        // On the map form the permit picker is the one called "no".
        app.Send("pick no 101/12");
        app.Send("type comments Z mapy");
        app.Send("tap Zapisz");
        app.WaitFor("Darz Bór!");
        screen = app.Send("answer OK");
        Assert.Contains("== < Ewidencja ==", screen);
        Assert.Contains(screen.Split('\n'), l => l.Contains("Kowalski Jan / 101/12 | Olszyny") && l.Contains("Z mapy"));
    }

    [Fact]
    public void OccupiedGroundNeedsConsentThenRegisterListsBoth()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123");
        app.Send("tap Nowy wpis");
        app.Send("pick ShootingNumberPicker 101/12");
        var start = NextHour;
        Window(app, start, start.AddHours(2));
        // Picking a booked ground switches to the consent page, which lists the existing booking.
        var screen = app.Send("pick HuntingNamePicker Dąbrowa");
        Assert.Contains("== Pozwolenie ==", screen);
        Assert.Contains("• Nowak Piotr | Ambona nr 1 | Dąbrowa | ", screen);
        Assert.Contains("Polowanie na dziki", screen);
        // Confirm stays inactive until the consent toggle is set, and tapping it while inactive
        // leaves the consent page open.
        Assert.Contains("[ Potwierdzam ] (nieaktywny)", screen);
        Assert.Contains("== Pozwolenie ==", app.Send("tap Potwierdzam"));
        app.Send("toggle permiss");
        screen = app.Send("tap Potwierdzam");
        // After consent, the form keeps the chosen ground and permit.
        Assert.Contains("[HuntingNamePicker: Dąbrowa ▾]", screen);
        Assert.Contains("[ShootingNumberPicker: 101/12 ▾]", screen);
        app.Send("pick AnotherInfoPicker Ambona nr 1");
        app.Send("tap Zapisz");
        app.WaitFor("Darz Bór!");
        screen = app.Send("answer OK");
        Assert.Contains("Kowalski Jan / 101/12 | Dąbrowa", screen);
        // The register lists the new entry alongside the earlier booking of the same ground.
        Assert.Contains(screen.Split('\n'), l => l.Contains("Nowak Piotr / 101/20 | Dąbrowa") && l.Contains("Polowanie na dziki"));
    }

    [Fact]
    public void ConsentRefusedGoesBackToFormWithoutTheGround()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123");
        app.Send("tap Nowy wpis");
        // The form's own end wraps to an earlier time from 20:00 on, so the window is set.
        Window(app, NextHour, NextHour.AddHours(2));
        Assert.Contains("== Pozwolenie ==", app.Send("pick HuntingNamePicker Dąbrowa"));
        var screen = app.Send("tap Brak zgody");
        Assert.Contains("== < Nowy wpis ==", screen);
        // Refusing consent returns to the form with the ground picker cleared.
        Assert.Contains("[HuntingNamePicker:  ▾]", screen);
    }

    [Fact]
    public void FormRefusesEmptyRequiredFieldAndEndAfterNineWhenSet()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123");
        app.Send("tap Nowy wpis");
        app.Send("pick ShootingNumberPicker 101/12");
        // Saving with only the permit chosen is refused.
        Assert.Contains("Nie wszystkie wymagane pola zostały uzupełnione poprawnie.", app.Send("tap Zapisz"));
        app.Send("answer OK");

        // With this preference set to "1" the form limits the end to 09:00; the form is reopened
        // afterwards.
        Microsoft.Maui.Storage.Preferences.Default.Set("dodziewiatej", "1");
        app.Send("toolbar Menu");
        app.Send("tap Nowy wpis");
        var start = NextHour;
        // The end is set to 10:00 the next day and refused, while 09:00 is accepted.
        var screen = SaveOlszyny(app, "101/12", start, start.Date.AddDays(1).AddHours(10));
        Assert.Contains("Możesz ustawić polowanie maksymalnie do godziny 9:00.", screen);
        app.Send("answer OK");
        app.Send("pick EndTimePicker 09:00");
        Assert.Contains("Darz Bór!", app.Send("tap Zapisz"));
        app.Send("answer OK");
    }

    [Fact]
    public void FormShowsDubletForOtherHuntersEntryAndPauzaInMinutes()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123");
        app.Send("tap Nowy wpis");
        var start = NextHour;
        // Another hunter picked: his own permits, and his booking of the seed in the same hours.
        Assert.Contains("[ShootingNumberPicker:  ▾] 101/20", app.Send("pick HunterNameCombo Nowak Piotr"));
        var screen = SaveOlszyny(app, "101/20", start, start.AddHours(2));
        // Saving for another hunter is refused when that hunter already has an entry overlapping
        // the window.
        Assert.Contains("Myśliwy ma już wpis w tym czasie: Nowak Piotr, Dąbrowa Ambona nr 1", screen);
        app.Send("answer OK");

        // Kowalski Jan back on the same ground right after his own entry: the club's 30-minute pause.
        app.Send("pick HunterNameCombo Kowalski Jan");
        // A one-hour entry is saved first, so a second entry starting exactly at its end falls
        // inside the 30-minute pause.
        SaveOlszyny(app, "101/12", start, start.AddHours(1));
        app.WaitFor("Darz Bór!");
        app.Send("answer OK");
        app.Send("toolbar Nowy_Wpis");
        screen = SaveOlszyny(app, "101/12", start.AddHours(1), start.AddHours(2));
        Assert.Contains("Po zakończeniu polowania w tym łowisku obowiązuje przerwa: 30 minut.", screen);
        app.Send("answer OK");

        // No connection: the form says the entry cannot be added.
        app.StopServer();
        // With the server stopped, saving reports that the entry cannot be added.
        Assert.Contains("nie można dodać nowego wpisu", app.Send("tap Zapisz"));
    }

    [Fact]
    public void MapRefusesGroundOutOfUse()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123");
        app.Send("pick district 102");
        var screen = app.Send("tap Wpis z mapy");
        // A ground taken out of use is drawn as an area marked as excluded, and selecting it is
        // refused.
        Assert.Contains("obszar: Bagna | Całe łowisko | łowisko wyłączone.", screen);
        Assert.Contains("Łowisko jest wyłączone z użytku.", app.Send("polygon Bagna"));
        app.Send("answer OK");
        Assert.Contains("Łowisko jest wolne.", app.Send("polygon Zagórze"));
        app.Send("answer Anuluj");

        // No connection when the end hour changes: the map says it cannot load the grounds.
        app.StopServer();
        // With the server stopped, changing the end hour makes the map report a load failure.
        Assert.Contains("Niepowodzenie autoryzacji lub błąd API", app.Send("pick Hours2 22:00"));
    }

    [Fact]
    public void MapWindowFromAnHourPastTodayEndsTheDayAfterTomorrow()
    {
        // The window starts tomorrow when its start hour has passed today, so one hour of today must have passed.
        int hour = DateTime.Now.Hour;
        // The test returns early before 02:00, since the booking below uses hour - 2 and that hour
        // must not be negative.
        if (hour < 2)
            return;
        using var app = new Harness();
        string tomorrow = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");
        // Posts a half-hour booking of the same place tomorrow at hour - 2; the reply is not
        // checked.
        using (var http = new HttpClient())
            http.PostAsync(app.Url + "AndroidCross.php", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["method"] = "ZapiszPolowanie", ["nr_obw"] = "101", ["login"] = "Wiśniewski Adam", ["imie_nazwisko"] = "Wiśniewski Adam",
                ["nazwa_low_miejsce"] = "Olszyny", ["miejsce_pol"] = "Lizawka", ["start_pol"] = tomorrow, ["godz_start"] = $"{hour - 2:00}:00:00",
                ["end_pol"] = tomorrow, ["godz_end"] = $"{hour - 2:00}:30:00"
            })).Wait();
        app.LogIn("Kowalski Jan", "jan123");
        app.Send("tap Wpis z mapy");
        // From tomorrow at the hour before this one until the day after at the hour before that: the booking
        // of tomorrow at that hour lies before the window.
        app.Send($"pick Hours1 {hour - 1:00}:00");
        // For example at 14:xx the booking is tomorrow 12:00 to 12:30 and the window runs from
        // tomorrow 13:00 to the day after at 12:00, so the place stays free.
        Assert.Contains("pinezka: Olszyny : Lizawka (50.807, 19.129) Wolne", app.Send($"pick Hours2 {hour - 2:00}:00"));
    }

    [Fact]
    public void MapFilterHidesMarkersOfUncheckedCategory()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123");
        app.Send("tap Wpis z mapy");
        var screen = app.Send("tap Filtry");
        // Categories start checked; unchecking the feeders hides their markers, while the other
        // pins remain, each shown once.
        Assert.Contains("[x]  | Paśniki", screen);
        app.Send("select Paśniki");
        screen = app.Send("tap OK");
        Assert.DoesNotContain("Paśnik przy dębie", screen);
        Assert.Contains("pinezka: Olszyny : Lizawka", screen);
        Assert.Single(screen.Split('\n'), l => l.Contains("pinezka: Olszyny : Lizawka"));
    }

    [Fact]
    public void SecondMemberOnSamePlaceByMapGetsConsentThenRegisterListsBoth()
    {
        using var app = new Harness();
        // The club argument logs in to a different club from the other tests.
        app.LogIn("Zieliński Marek", "marek123", club: "darzbor");
        app.Send("tap Wpis z mapy");
        app.Send("pin Borek : Ambona A");
        app.Send("answer Dodaj");
        app.Send("type no2 301/1");
        app.Send("tap Zapisz");
        app.WaitFor("Darz Bór!");
        app.Send("answer OK");

        // The device is stopped and the harness started again, so a second member logs in while
        // the first member's booking stays on the server.
        AndroidStandIn.Device.Stop();
        app.Start();
        app.LogIn("Lewandowska Anna", "anna123", club: "darzbor");
        var screen = app.Send("tap Wpis z mapy");
        Assert.Contains("pinezka: Borek : Ambona A (52.23, 21.012) Zajęte przez: Zieliński Marek", screen);
        screen = app.Send("pin Borek : Ambona A");
        Assert.Contains("== Pozwolenie ==", screen);
        Assert.Contains("• Zieliński Marek | Ambona A | Borek | ", screen);
        app.Send("toggle permiss");
        screen = app.Send("tap Potwierdzam");
        Assert.Contains("== < Nowy wpis z mapy ==", screen);
        app.Send("type no2 301/2");
        app.Send("tap Zapisz");
        app.WaitFor("Darz Bór!");
        screen = app.Send("answer OK");
        Assert.Contains("Zieliński Marek / 301/1 | Borek", screen);
        // The register shows the first member's entry and two lines for the second member's entry
        // on the same place.
        Assert.Equal(2, screen.Split('\n').Count(l => l.Contains("Lewandowska Anna / 301/2 | Borek")));
    }
}
