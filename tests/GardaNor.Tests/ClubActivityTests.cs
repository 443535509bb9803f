/*
 * Drives the club-activity screens end to end through a Harness that takes text commands and
 * returns the rendered screen as text. Each test starts its own Harness and logs a member into a
 * district. It then sends taps, typing, picks and dialog answers in the order a user would. Before
 * asserting, it waits for a marker string, so the list or alert under test is already on screen.
 * Expected dates come from Day, so the seeded rows stay relative to today whenever the tests run.
 * The tests cover collective hunts, economic work and its plan, hunting seasons and helping-hand
 * offers.
 */
using GardaNor.Controls;
using GardaNor.Views.Polowania_zbiorowe;
using Xunit;

namespace GardaNor.Tests;

// Issue 11: collective hunts (job 20), economic work (job 21), planned maintenance work (job 22), hunting seasons (job 24),
// helping hand (job 25).
public class ClubActivityTests
{
    /// <summary>
    /// Formats today plus an offset as yyyy-MM-dd, the form the screens print, so Day(-20) is
    /// twenty days ago and Day(10) is ten days ahead.
    /// </summary>
    static string Day(int days) => DateTime.Today.AddDays(days).ToString("yyyy-MM-dd");

    [Fact]
    public void CollectiveHuntSignUpWithDogsGuestAndWithdrawalMoveTheCount()
    {
        // The using declaration disposes the harness when the test ends, even when an assertion
        // throws, so no test reuses another's session.
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123", "101");

        app.Send("tap Zbiorówki");
        // Waiting for the third row's marker guarantees that all rows up to it are present before
        // the first and third rows are checked.
        var screen = app.WaitFor("• 3 |");
        Assert.Contains("== < Zbiorówki ==", screen);
        // This hunt is dated twenty days back, which is why the next test expects a refusal when
        // it is selected; "1/10" reads as signed-up over maximum.
        Assert.Contains("• 1 | Data: " + Day(-20) + " | Polujemy na: \nDzik | Miejsce polowania: \nOlszyny | Ilość osób: 1/10 (zgł/max)", screen);
        Assert.Contains("• 3 | Data: " + Day(10) + " | Polujemy na: \nDzik, lis | Miejsce polowania: \nDąbrowa, zbiórka przy leśniczówce | Ilość osób: 2/12 (zgł/max) | Uwagi: Kamizelki obowiązkowe", screen);

        screen = app.Send("select Dąbrowa");
        // Two attendees are already listed, matching the "2/12" count in the list row.
        Assert.Contains("Potwierdzili swoją obecność:\nNowak Piotr\nZieliński Marek (gość)\n", screen);
        // The first confirm opens the sign-up form and the second one submits it with one dog and
        // one beater, so the count goes from 2/12 to 3/12.
        app.Send("tap Potwierdź");
        app.Send("type iloscpsow 1");
        app.Send("type iloscnaganiaczy 1");
        app.Send("type rasa1 Jamnik");
        app.Send("type naganiacz1 Kowalski Tomasz");
        app.Send("tap Potwierdź");
        app.WaitFor("Ilość osób: 3/12");

        screen = app.Send("select Dąbrowa");
        // The member is appended after the earlier attendees, and the withdraw button is offered
        // only once the member is signed up.
        Assert.Contains("Zieliński Marek (gość)\nKowalski Jan\n", screen);
        Assert.Contains("[ Wypisz się ]", screen);
        // A guest counts as one more person: 3/12 becomes 4/12.
        app.Send("tap Zgłoś gościa");
        app.Send("type gosc Lewandowska Anna");
        app.Send("tap Potwierdź");
        app.WaitFor("Ilość osób: 4/12");

        app.Send("select Dąbrowa");
        // Withdrawing removes only the member and keeps the guest the member brought, so 4/12
        // falls back to 3/12 and the withdraw button is gone.
        app.Send("tap Wypisz się");
        app.WaitFor("Ilość osób: 3/12");
        screen = app.Send("select Dąbrowa");
        Assert.Contains("Zieliński Marek (gość)\nLewandowska Anna\n[ Zamknij ]", screen);
        Assert.DoesNotContain("Wypisz się", screen);
    }

    [Fact]
    public void CollectiveHuntRefusesPastClosedAndNamelessGuestAndDistrictWithoutHuntsGoesBack()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123", "101");

        app.Send("tap Zbiorówki");
        app.WaitFor("• 3 |");
        // The first hunt is twenty days in the past, so selecting it only raises an alert that
        // must be answered before the next command.
        app.Send("select Olszyny");
        app.WaitFor("Polowanie już się odbyło.");
        app.Send("answer OK");
        // Two days ahead, with sign-ups closing three days before.
        app.Send("select Pod Lasem");
        // The closing-date alert is raised instead of the sign-up form because the hunt is two
        // days ahead and sign-ups close three days before.
        app.WaitFor("Upłynął termin zgłoszeń.");
        app.Send("answer OK");

        app.Send("select Dąbrowa");
        app.Send("tap Zgłoś gościa");
        app.Send("tap Potwierdź");
        // An empty guest name is refused, and so is the single word typed next, so one word does
        // not pass as a full name.
        app.WaitFor("Nazwisko i imię gościa jest wymagane.");
        app.Send("answer OK");
        app.Send("type gosc Ala");
        app.Send("tap Potwierdź");
        app.WaitFor("Nazwisko i imię gościa jest wymagane.");
        app.Send("answer OK");
        app.Send("tap Anuluj");
        // Cancelling after the refusals leaves the count at 2/12, which shows that no guest was
        // stored.
        Assert.Contains("Ilość osób: 2/12", app.Send("tap Zamknij"));

        app.Send("menu Menu");
        // District 102 has no hunts, so the list is not shown: the alert is answered and the app
        // returns to the menu.
        app.Send("pick district 102");
        app.Send("tap Zbiorówki");
        app.WaitFor("Brak wprowadzonego planu polowań.");
        app.Send("answer OK");
        app.WaitFor("== Menu ==");
    }

    [Fact]
    public void EconomicWorkListsMyWorksAndTakesAWorkForAChosenHunter()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123", "101");

        app.Send("menu Prace gospodarcze");
        var screen = app.WaitFor("• 2 |");
        // The credited total is 4 because only the approved four-hour entry counts; the three-hour
        // entry with no approver adds nothing.
        Assert.Contains("== Rejestr prac gospodarczych ==\nPasek: [Dodaj pracę]  [Plan prac]\nIlość zaliczonych godzin: 4\n", screen);
        Assert.Contains("• 1 | Data: " + Day(-3) + " | Dowóz karmy | Ilość godzin: 3 | Kowalski Jan | " + Day(-3) + " 20:00:00 | Zatwierdził: \n", screen);
        Assert.Contains("• 2 | Data: " + Day(-15) + " | Budowa paśnika | Ilość godzin: 4 | Kowalski Jan | " + Day(-14) + " 18:20:00 | Zatwierdził: Nowak Piotr", screen);
        // Tapping an entry reports its approval state: approved here, and "awaiting approval" for
        // the new entry at the end of the test.
        app.Send("tap Budowa paśnika");
        app.WaitFor("Praca zatwierdzona!");
        app.Send("answer OK");

        app.Send("toolbar Dodaj pracę");
        // The hunter box opens pre-filled with the logged-in member.
        Assert.Contains("[HunterNameAutoComplete: Kowalski Jan]", app.WaitFor("== < Nowa praca gospodarcza =="));
        // The first touch focuses the box, which the page clears; then the typing filters the club's hunters.
        app.Send("type HunterNameAutoComplete Now");
        // The second identical typing is the one that returns the filtered suggestion list.
        Assert.Contains("  ↳ Nowak Piotr\n", app.Send("type HunterNameAutoComplete Now"));
        app.Send("select Nowak Piotr");
        app.Send("type Desc Sprzątanie paśnika");
        app.Send("pick Date " + Day(-2));
        app.Send("type HoursCount 5");
        app.Send("tap Zapisz");
        app.WaitFor("Zapisano pomyślnie");
        app.Send("answer OK");
        screen = app.WaitFor("• 3 |");
        // The new entry, dated two days back, becomes row 1 ahead of the older ones, and its
        // registration stamp is today.
        Assert.Contains("• 1 | Data: " + Day(-2) + " | Sprzątanie paśnika | Ilość godzin: 5 | Nowak Piotr | " + Day(0), screen);
        app.Send("tap Sprzątanie paśnika");
        app.WaitFor("Oczekuje na zatwierdzenie.");
    }

    [Fact]
    public void PlannedWorkSignUpWithRemarksAndWithdrawalEachOfferedOnlyWhenTheyApply()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123", "101");

        app.Send("menu Prace gospodarcze");
        app.Send("toolbar Plan prac");
        var screen = app.WaitFor("Wykoszenie poletka");
        Assert.Contains("== < Plan prac gospodarczych ==", screen);
        // The plan row prints its date, district, description and the signed-up count over the
        // limit, 0 out of 4 here.
        Assert.Contains("• Szczegóły planowanej pracy | Data:  | " + Day(5) + " | Obwód:  | 101 | Opis pracy:  | Naprawa ambony nr 2 | Ilość osób:  | 0 | / | 4 |", screen);

        app.Send("select Naprawa ambony nr 2");
        screen = app.WaitFor("[ Zapisz się ]");
        // The remarks box and sign-up button are offered only while the member is not signed up,
        // and no resign button is shown.
        Assert.Contains("Uwagi: Zabrać wkrętarki\nZapisani myśliwi\n[mojeUwagi: ]\n[ Zapisz się ]\n", screen);
        Assert.DoesNotContain("Zrezygnuj", screen);
        app.Send("type mojeUwagi Przywiozę drabinę");
        app.Send("tap Zapisz się");
        app.WaitFor("Potwierdziłeś(aś) obecność na pracy gospodarczej!");
        app.Send("answer OK");
        // After sign-up the count goes from 0 to 1 out of 4.
        app.WaitFor("Ilość osób:  | 1 | / | 4");

        app.Send("select Naprawa ambony nr 2");
        screen = app.WaitFor("[ Zrezygnuj ]");
        // The member's name and the typed remark are listed, and only the resign button remains.
        Assert.Contains("Zapisani myśliwi\nKowalski Jan\nPrzywiozę drabinę\n[ Zrezygnuj ]", screen);
        Assert.DoesNotContain("Zapisz się", screen);
        app.Send("tap Zrezygnuj");
        app.WaitFor("Rezygnacja z tej pracy została poprawnie zapisana.");
        app.Send("answer OK");
        // Resigning brings the count back to 0 out of 4.
        app.WaitFor("Ilość osób:  | 0 | / | 4");
    }

    [Fact]
    public void WorkFormsRefuseEmptyFieldsPastAndFullWorks()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123", "101");

        app.Send("menu Prace gospodarcze");
        app.Send("toolbar Dodaj pracę");
        // Only the hours are filled, so saving is refused, and after the alert the form stays
        // open.
        app.Send("type HoursCount 2");
        app.Send("tap Zapisz");
        app.WaitFor("Uzupełnij wszystkie pola!");
        Assert.Contains("== < Nowa praca gospodarcza ==", app.Send("answer OK"));
        app.Send("back");

        app.Send("toolbar Plan prac");
        app.WaitFor("Wykoszenie poletka");
        // A planned work dated in the past is refused with an alert instead of opening its
        // details.
        app.Send("select Budowa paśnika");
        app.WaitFor("Wskazana praca już się odbyła");
        app.Send("answer OK");
        // Today's work is not past.
        app.Send("select Przegląd ambon");
        app.WaitFor("[ Zapisz się ]");
        app.Send("back");
        // A work whose places are all taken is refused, and the app stays on the plan list.
        app.Send("select Wykoszenie poletka");
        app.WaitFor("Ilość osób jest wystarczająca");
        Assert.Contains("== < Plan prac gospodarczych ==", app.Send("answer OK"));
    }

    [Fact]
    public void HuntingSeasonsListEverySpeciesTintedByWhetherItIsOpenToday()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123", "101");

        var screen = app.Send("menu Okresy polowań");
        Assert.Contains("== Okresy polowań ==\nJeleń szlachetny\nbyki\nod: 21.08 \ndo: 28.02\nłanie\nod: 01.10 \ndo: 15.01\ncielęta\nod: 01.10 \ndo: 28.02\n", screen);
        Assert.Contains("Sarna\nkozły\nod: 11.05 \ndo: 30.09\nkozy i koźlęta\nod: 01.10 \ndo: 15.01\n", screen);
        Assert.Contains("Łoś\n-    -    -  \nDzik\ncały rok\n", screen);

        // The live page is read directly: the top of the flyout detail's navigation stack must be
        // the HuntingDates page, or the cast throws.
        var page = (HuntingDates)((FlyoutPage)Application.Current.Windows[0].Page).Detail.Navigation.NavigationStack.Last();
        var rows = ((Layout)((ScrollView)page.Content).Content).Children.OfType<ContentView>().ToList();
        // Each species and sub-group has its own row, which gives 22 rows.
        Assert.Equal(22, rows.Count);
        // Finds the single row of the given species across the three row control types and reports
        // whether its background is the open-season tint; Single throws if the name is missing or
        // appears twice.
        bool Open(string species) => rows.Single(r => r switch
        {
            HuntingDateItemControl c => c.SpeciesName,
            HuntingDateItem2Control c => c.SpeciesName,
            HuntingDateItem3Control c => c.SpeciesName,
            _ => null
        } == species).BackgroundColor.Equals(Color.FromArgb("#CDF7CD"));
        // Each expectation is computed from today's date, so the test holds in any month, for
        // example wild boar open all year and elk never.
        var today = DateTime.Today;
        Assert.True(Open("Dzik"));
        Assert.False(Open("Łoś"));
        Assert.Equal(today.Month >= 9 && today.Month <= 11, Open("Borsuk"));
        Assert.Equal(today.Month >= 10 || today.Month <= 3, Open("Kuna leśna i kamionka"));
        Assert.Equal(today.Month >= 11, Open("Zając szarak"));
        // Open while either roebuck (11.05-30.09) or doe (01.10-15.01) season runs.
        Assert.Equal(today >= new DateTime(today.Year, 5, 11) || today <= new DateTime(today.Year, 1, 15), Open("Sarna"));
        // Red deer counts as open from 21 August through the end of February, because stags run
        // 21.08 to 28.02.
        Assert.Equal(today >= new DateTime(today.Year, 8, 21) || today.Month <= 2, Open("Jeleń szlachetny"));
    }

    [Fact]
    public void HelpingHandListsHelpersContactsThemAndSavesAndRemovesMyOffer()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123", "101");

        app.Send("menu Pomocna dłoń");
        var screen = app.WaitFor("• Wiśniewski Adam");
        // Each helper row lists the hours as seconds-precision times, each kind of help offered,
        // and the phone number last.
        Assert.Contains("• Nowak Piotr | Od: 06:00:00 | Do: 22:00:00 | Ręce do pracy | Pies do postrzałków | Samochód terenowy | 600300400\n", screen);
        Assert.Contains("• Wiśniewski Adam | Od: 16:00:00 | Do: 21:00:00 | Ręce do pracy | Traktor\n", screen);
        app.Send("select Nowak Piotr");
        // Choosing SMS in the contact dialog composes a message to the helper's number.
        Assert.Contains("» SMS do 600300400", app.Send("answer SMS"));
        app.Send("select Nowak Piotr");
        // Choosing call opens a telephone URI for the same number.
        Assert.Contains("» otwiera: tel:600300400", app.Send("answer Zadzwoń"));

        // The saved row shows both work help and the dog for tracking wounded game from these two
        // toggles, with the member's own phone appended.
        app.Send("toggle canHelp");
        app.Send("toggle dog");
        app.Send("pick fromDate 08:00");
        app.Send("pick dueDate 18:30");
        app.Send("tap Zapisz");
        app.WaitFor("Zapisano. Dziękujemy za gotowość do pomocy!");
        app.Send("answer OK");
        app.WaitFor("• Kowalski Jan | Od: 08:00:00 | Do: 18:30:00 | Ręce do pracy | Pies do postrzałków | 600100200");

        // Saving with the remove toggle set deletes the member's offer, so the member's row
        // disappears from the list.
        app.Send("toggle remove");
        app.Send("tap Zapisz");
        app.WaitFor("Usunięto Cię z listy pomocnej dłoni.");
        Assert.DoesNotContain("• Kowalski Jan", app.Send("answer OK"));
    }
}
