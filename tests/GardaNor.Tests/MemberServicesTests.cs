/*
 * Covers the member pages reached from the menu: adverts, cull permits, observations, profile and
 * password, resolutions, hunting damages and an external reporting link. Each test logs in with a
 * district and drives the page through the harness, sometimes stopping the server to check failure
 * messages. Expected texts are built as offsets from today, so the seeded records are dated
 * relative to the day the tests run. Get and a direct POST reach the harness server without the
 * app, to check the files it serves or to change a register entry.
 */
using Xunit;

namespace GardaNor.Tests;

// Issue 12: adverts (jobs 26, 27), my cull permits (28), observations (29), profile and password (30), resolutions (31),
// hunting damages (32), the ZIPOD link (33).
public class MemberServicesTests
{
    /// <summary>
    /// Dates use the yyyy-MM-dd form both in posted fields and in expected screen text, so both
    /// sides must use this same format.
    /// </summary>
    static readonly string Today = DateTime.Today.ToString("yyyy-MM-dd");

    /// <summary>
    /// Blocks on the request. The body is read after the client is disposed, which works because
    /// GetAsync buffers the content by default.
    /// </summary>
    static HttpResponseMessage Get(string url)
    {
        using var http = new HttpClient();
        return http.GetAsync(url).Result;
    }

    [Fact]
    public void AdvertsFilterContactAndDeleteOwn()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123", "102");
        app.Send("menu Kupię/Sprzedam");
        // Waits for a specific advert so that the list has been loaded before it is inspected.
        var screen = app.WaitFor("• Lornetka 8x56");
        // An advert without a photo shows a placeholder image address.
        Assert.Contains("• Szczenięta jamnika szorstkowłosego | (obraz: https://images.example/img/nophoto.png) | Rodowodowe, po użytkowych rodzicach. | Cena: 2500 | Województwo: mazowieckie", screen);
        Assert.Contains("• Lornetka 8x56 | (obraz: " + app.Url + "images/reklama0.png) | Stan bardzo dobry, z pokrowcem. | Cena: 1200 | Województwo: śląskie", screen);
        // The default filters leave out this advert and the buy advert, which the scope and type
        // changes below bring in.
        Assert.DoesNotContain("Przyczepka do dzików", screen);
        Assert.DoesNotContain("Kupię sztucer", screen);

        // Another member's advert: call, SMS, e-mail.
        Assert.Contains("[ Zadzwoń ]  [ Wyślij SMS ]  [ Wyślij email ]", app.Send("select Szczenięta jamnika"));
        Assert.Contains("» SMS do 700300400", app.Send("answer Wyślij SMS"));
        app.Send("select Szczenięta jamnika");
        Assert.Contains("» otwiera: tel:700300400", app.Send("answer Zadzwoń"));

        // With the server out of reach, deleting my own advert says it failed.
        app.StopServer();
        app.Send("select Lornetka 8x56");
        // Two alerts follow the failed delete, and both are answered before the server is
        // restarted.
        Assert.Contains("Błąd podczas usuwania wpisu!", app.Send("answer Usuń wpis"));
        app.Send("answer OK");
        app.Send("answer OK");
        app.StartServer();

        // With the default nationwide scope there is no buy advert, and switching to local scope
        // below shows one.
        Assert.Contains("Brak ogłoszeń!", app.Send("pick TypOgloszenia Kupię"));
        app.Send("answer OK");
        screen = app.Send("pick Zasięg Lokalny (tylko nasze KŁ)");
        Assert.Contains("• Kupię sztucer kal. 30-06 |", screen);
        Assert.DoesNotContain("Lornetka", screen);
        // The only local advert is a buy advert, so the sell type with local scope finds none.
        Assert.Contains("Brak ogłoszeń!", app.Send("pick TypOgloszenia Sprzedam"));
        app.Send("answer OK");
        app.Send("pick Zasięg Ogólnopolski");
        // Filtering by voivodeship shows only adverts from that region.
        screen = app.Send("pick Województwo śląskie");
        Assert.Contains("• Lornetka 8x56", screen);
        Assert.DoesNotContain("Szczenięta", screen);

        // My own advert: edit or delete.
        Assert.Contains("[ Edytuj ]  [ Usuń wpis ]", app.Send("select Lornetka 8x56"));
        Assert.Contains("Usunięto wpis!", app.Send("answer Usuń wpis"));
        // Deleting the only advert that matched the filter leaves the list empty.
        Assert.Contains("Brak ogłoszeń!", app.Send("answer OK"));

        // With the server gone, a search by voivodeship finds nothing.
        app.Send("answer OK");
        app.StopServer();
        Assert.Contains("Brak ogłoszeń!", app.Send("pick Województwo mazowieckie"));
    }

    [Fact]
    public void AdvertAddedWithPhotoThenEdited()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123", "102");
        app.Send("menu Kupię/Sprzedam");
        app.WaitFor("• Lornetka 8x56");
        app.Send("tap DODAJ OGŁOSZENIE");
        app.WaitFor("[Kategoria: Broń i amunicja ▾]");
        app.Send("pick Kategoria Optyka");
        app.Send("type Tytul Luneta 3-12x56");
        app.Send("type Cena 2100");
        app.Send("tap DODAJ OGŁOSZENIE");
        // The description, phone and region are still empty, so the save is refused until they are
        // filled.
        app.WaitFor("Uzupełnij wymagane pola!");
        app.Send("answer OK");

        app.Send("type Opis Z podświetlanym krzyżem");
        app.Send("type Telefon 600100200");
        app.Send("pick Wojewodztwo śląskie");
        // The expiry date is chosen 20 days ahead, and the list must show that same date.
        app.Send("pick WazneDo " + DateTime.Today.AddDays(20).ToString("yyyy-MM-dd"));
        app.Send("tap DODAJ ZDJĘCIE");
        app.Send("answer Dodaj zdjęcie");
        app.Send("answer OK");
        app.Send("tap DODAJ OGŁOSZENIE");
        app.WaitFor("Zapisano poprawnie!");
        app.Send("answer OK");
        var screen = app.WaitFor("• Luneta");
        // The uploaded photo is served by the harness under this name, and both the list and the
        // edit form show this address.
        string photo = app.Url + "images/ogloszenie5.jpg";
        Assert.Contains("• Luneta 3-12x56 | (obraz: " + photo + ") | Z podświetlanym krzyżem | Cena: 2100 | Województwo: śląskie", screen);
        Assert.Contains("Ważne do: " + DateTime.Today.AddDays(20).ToString("yyyy-MM-dd"), screen);
        var image = Get(photo);
        Assert.Equal("image/jpeg", image.Content.Headers.ContentType.MediaType);
        // The first two bytes are the JPEG start-of-image marker, so the stored file is a real
        // JPEG.
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, image.Content.ReadAsByteArrayAsync().Result[..2]);

        app.Send("select Luneta 3-12x56");
        app.Send("answer Edytuj");
        screen = app.WaitFor("[Kategoria: Optyka ▾]");
        Assert.Contains("[Tytul: Luneta 3-12x56]", screen);
        Assert.Contains("[Cena: 2100]", screen);
        Assert.Contains("[Wojewodztwo: śląskie ▾]", screen);
        Assert.Contains("(obraz: " + photo + ")", screen);
        // Only the price changes, and the list must show the new price with the other fields kept.
        app.Send("type Cena 1900");
        app.Send("tap ZAPISZ OGŁOSZENIE");
        app.WaitFor("Zapisano poprawnie!");
        app.Send("answer OK");
        Assert.Contains("• Luneta 3-12x56 | (obraz: " + photo + ") | Z podświetlanym krzyżem | Cena: 1900", app.WaitFor("Cena: 1900"));

        // With the server gone, a save says it failed.
        app.Send("select Luneta 3-12x56");
        app.Send("answer Edytuj");
        app.WaitFor("[Kategoria: Optyka ▾]");
        // The server is stopped only after the edit form has loaded, so the failure comes from the
        // save itself.
        app.StopServer();
        app.Send("tap ZAPISZ OGŁOSZENIE");
        app.WaitFor("Błąd podczas dodawania ogłoszenia");
    }

    [Fact]
    public void MyPermitsCountTheGameRecordedInTheRegister()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123", "102");
        // The harvest of his entry 2 is recorded again, now with a roe deer on permit 101/12.
        using (var http = new HttpClient())
        {
            // Harvest rows are numbered by suffix: animals, ilosc, nr_odst, przeznaczenie and
            // datapozyskania ending in 0 or 1 describe the same animal. Here both rows fall under
            // the same permit.
            var form = new Dictionary<string, string>
            {
                ["method"] = "ZapiszWynikPolowania", ["id_book"] = "2", ["nr_obw"] = "101", ["start_pol"] = Today, ["godz_start"] = "05:00", ["end_pol"] = Today,
                ["godz_end"] = "09:00", ["anulowano"] = "N", ["animals0"] = "Dzik", ["ilosc0"] = "1", ["nr_odst0"] = "101/12", ["animals1"] = "Sarna Koza", ["ilosc1"] = "1",
                ["nr_odst1"] = "101/12", ["przeznaczenie0"] = "Punkt skupu", ["przeznaczenie1"] = "Użytek własny", ["datapozyskania0"] = Today, ["datapozyskania1"] = Today
            };
            // The server answers the quoted string OK when the record is accepted.
            Assert.Contains("\"OK\"", http.PostAsync(app.Url + "AndroidCross.php", new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result);
        }
        app.Send("menu Moje odstrzały");
        var screen = app.WaitFor("• Odstrzał nr: 101/15");
        // Each species shows the allowed count, the number taken and the number left. For example,
        // 3 wild boar allowed with 1 taken leaves 2, and 1 roe deer with 1 taken leaves 0.
        Assert.Contains("• Odstrzał nr: 101/12 | Obwód: 101 | Wydano: " + DateTime.Today.AddDays(-60).ToString("yyyy-MM-dd") + " | Ważny do: "
            + DateTime.Today.AddDays(30).ToString("yyyy-MM-dd") + " | Przedłużenie: Nie przedłużano | Dzik | 3 szt | 1 szt | 2 szt | Sarna Koza | 1 szt | 1 szt | 0 szt", screen);
        // This permit expired 10 days ago but still shows because its extension runs 20 more days.
        // It shows 2 allowed, none taken and 2 left.
        Assert.Contains("• Odstrzał nr: 101/15 | Obwód: 101 | Wydano: " + DateTime.Today.AddDays(-90).ToString("yyyy-MM-dd") + " | Ważny do: "
            + DateTime.Today.AddDays(-10).ToString("yyyy-MM-dd") + " | Przedłużenie: " + DateTime.Today.AddDays(20).ToString("yyyy-MM-dd") + " | Lis | 2 szt | 0 szt | 2 szt", screen);
        // The permit that is left out is expected to have neither a current validity date nor an
        // extension.
        Assert.DoesNotContain("101/07", screen);
    }

    [Fact]
    public void BoardMemberWithoutPermitIsToldSo()
    {
        using var app = new Harness();
        app.LogIn("Dąbrowski Tomasz", "tomasz123", "102");
        app.Send("menu Moje odstrzały");
        // A member with no valid permit gets an alert, and the page behind it lists no permits.
        app.WaitFor("Brak ważnych odstrzałów!");
        app.Send("answer OK");
        Assert.DoesNotContain("• Odstrzał nr", app.WaitFor("== Moje odstrzały =="));
    }

    [Fact]
    public void ObservationOfTwoSpeciesIsSavedAndListed()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123", "101");
        app.Send("menu Obserwacje");
        app.WaitFor("• 2. | ");
        app.Send("toolbar Dodaj obserwację");
        app.WaitFor("[Lowisko:  ▾] Dąbrowa | Olszyny | Pod Lasem");
        app.Send("pick Lowisko Olszyny");
        app.Send("pick Gatunek Sarna");
        // A count of zero is refused when the species is added.
        app.Send("type Ilosc 0");
        Assert.Contains("Wprowadz ilosc", app.Send("tap DODAJ GATUNEK"));
        app.Send("answer OK");
        app.Send("type Ilosc 3");
        app.Send("tap DODAJ GATUNEK");
        app.Send("pick Gatunek Lis");
        app.Send("type Ilosc 1");
        var screen = app.Send("tap DODAJ GATUNEK");
        // Added species are listed in the order they were added.
        Assert.Contains("• Sarna | Ilość: 3\n• Lis | Ilość: 1", screen);
        app.Send("type Uwagi Przy paśniku");
        app.Send("pick DataObserwacji " + DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"));
        // A date after today is refused on save.
        Assert.Contains("Data obserwacji większa od obecnej", app.Send("tap ZAPISZ"));
        app.Send("answer OK");
        app.Send("pick DataObserwacji " + Today);
        Assert.Contains("Dodano obserwacje", app.Send("tap ZAPISZ"));
        app.Send("answer OK");
        // The two new entries take numbers 1 and 2, so the seeded entries move down and the fourth
        // becomes visible.
        screen = app.WaitFor("• 4. | ");
        Assert.Contains("• 1. | " + Today + " | Gatunek: Sarna | Ilość: 3 | Miejsce: Olszyny | Obwód: 101 | Obserwator: Kowalski Jan | Uwagi: Przy paśniku", screen);
        Assert.Contains("• 2. | " + Today + " | Gatunek: Lis | Ilość: 1 | Miejsce: Olszyny | Obwód: 101 | Obserwator: Kowalski Jan | Uwagi: Przy paśniku", screen);
        Assert.Contains("• 4. | " + DateTime.Today.AddDays(-6).ToString("yyyy-MM-dd") + " | Gatunek: Jeleń", screen);
    }

    [Fact]
    public void ObservationFormWantsSpeciesCountAndGround()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123", "102");
        app.Send("menu Obserwacje");
        app.WaitFor("== Obserwacje ==");
        app.Send("toolbar Dodaj obserwację");
        app.WaitFor("[Lowisko:  ▾] Zagórze | Bagna");
        // Saving with no species added is refused first.
        Assert.Contains("Wprowadź obserwacje", app.Send("tap ZAPISZ"));
        app.Send("answer OK");
        app.Send("type Ilosc 2");
        // A count without a species is refused, and the count stays filled for the next try.
        Assert.Contains("Wybierz gatunek", app.Send("tap DODAJ GATUNEK"));
        app.Send("answer OK");
        app.Send("pick Gatunek Dzik");
        app.Send("tap DODAJ GATUNEK");
        // The missing hunting ground is checked only after a species is in the list.
        Assert.Contains("Wybierz łowisko", app.Send("tap ZAPISZ"));
        app.Send("answer OK");
        app.Send("pick Lowisko Bagna");
        app.Send("tap ZAPISZ");
        app.Send("answer OK");
        Assert.Contains("• 1. | " + Today + " | Gatunek: Dzik | Ilość: 2 | Miejsce: Bagna | Obwód: 102", app.WaitFor("• 1. |"));
    }

    [Fact]
    public void ProfileSavedAndPasswordChangedForTheNextLogin()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123", "102");
        app.Send("menu Edytuj profil");
        app.WaitFor("[telefon: 600100200]");
        app.Send("type telefon 600999888");
        // The residence district is saved with the phone and must be selected again when the
        // profile is reopened.
        app.Send("pick zamieszkalyokreg 102");
        Assert.Contains("Dane zostały zapisane.", app.Send("tap Zapisz dane"));
        app.Send("answer OK");

        app.Send("type OldPass jan123");
        app.Send("type NewPass nowe456");
        app.Send("type RepeatPass nowe457");
        // The new password and its repeat are compared before anything is sent.
        Assert.Contains("Nowe hasła różnią się", app.Send("tap Zmień hasło"));
        app.Send("answer OK");
        app.Send("type RepeatPass nowe456");
        Assert.Contains("Hasło zostało zmienione", app.Send("tap Zmień hasło"));
        // A successful password change returns to the menu.
        Assert.Contains("== Menu ==", app.Send("answer OK"));

        app.Send("menu Edytuj profil");
        var screen = app.WaitFor("[telefon: 600999888]");
        Assert.Contains("[zamieszkalyokreg: 102 ▾]", screen);
        app.Send("menu Wyloguj");
        app.WaitFor("Zaloguj");
        // After logging out, the districts are refreshed before 102 is picked.
        app.Send("toolbar Odśwież obwody");
        app.Send("pick district 102");
        app.Send("type login Kowalski Jan");
        app.Send("type password jan123");
        // The old password no longer works after the change, and the new one logs in.
        Assert.Contains("Nieprawidłowy login lub hasło", app.Send("tap Zaloguj"));
        app.Send("answer OK");
        app.Send("type password nowe456");
        app.Send("tap Zaloguj");
        app.WaitFor("[ Ewidencja ]");
    }

    [Fact]
    public void WrongOldPasswordKeepsThePage()
    {
        using var app = new Harness();
        app.LogIn("Nowak Piotr", "piotr123", "102");
        app.Send("menu Edytuj profil");
        app.WaitFor("[imie_nazwisko: Nowak Piotr]");
        app.Send("type OldPass piotr999");
        app.Send("type NewPass nowe456");
        app.Send("type RepeatPass nowe456");
        Assert.Contains("Stare hasło jest nieprawidłowe.", app.Send("tap Zmień hasło"));
        // A wrong old password leaves the user on the profile page.
        Assert.Contains("== Edytuj profil ==", app.Send("answer OK"));
    }

    [Fact]
    public void ResolutionAttachmentsOpenAtTheServersAddress()
    {
        using var app = new Harness();
        app.LogIn("Nowak Piotr", "piotr123", "102");
        app.Send("menu Uchwały");
        var screen = app.WaitFor("• " + DateTime.Today.AddDays(-120).ToString("yyyy-MM-dd"));
        // Resolutions are listed newest first, so the entry dated 60 days ago comes before the one
        // dated 120 days ago.
        Assert.Contains("• " + DateTime.Today.AddDays(-60).ToString("yyyy-MM-dd") + " | Zasady wpisów do książki ewidencji | Wpis do książki ewidencji jest obowiązkowy przed wyjściem na polowanie.\n"
            + "• " + DateTime.Today.AddDays(-120).ToString("yyyy-MM-dd") + " | Wysokość składki członkowskiej | Walne zgromadzenie ustala składkę na 450 zł rocznie.", screen);

        screen = app.Send("select Wysokość składki członkowskiej");
        // A resolution's attachments are offered by name, with a cancel option.
        Assert.Contains("[ Protokół walnego zgromadzenia.pdf ]  [ Lista obecności.pdf ]  [ Anuluj ]", screen);
        // The attachment address uses the harness server's address and the attachment id.
        string url = app.Url + "AndroidCross.php?method=PobierzZalacznikUchwaly&id=2";
        Assert.Contains("» przeglądarka: " + url, app.Send("answer Lista obecności.pdf"));
        var file = Get(url);
        Assert.Equal("application/pdf", file.Content.Headers.ContentType.MediaType);
        // The server serves the attachment as a PDF whose text contains this phrase.
        Assert.Contains("Lista obecnosci", file.Content.ReadAsStringAsync().Result);

        app.Send("select Zasady wpisów");
        Assert.Contains("» przeglądarka: " + app.Url + "AndroidCross.php?method=PobierzZalacznikUchwaly&id=3", app.Send("answer Regulamin wpisów.pdf"));
    }

    [Fact]
    public void DamageReportedFromTheListIsListed()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123", "101");
        app.Send("menu Szkody łowieckie");
        app.WaitFor("• Działka 112/3, Kamyk");
        app.Send("toolbar Dodaj szkodę");
        app.WaitFor("== < Nowa szkoda łowiecka ==");
        app.Send("type MiejsceSzkody Pole za stawem");
        app.Send("type ImieNazwisko Wójcik Marian");
        // The district number is checked before the remaining fields are filled.
        Assert.Contains("Uzupełnij numer obwodu", app.Send("tap ZAPISZ SZKODĘ"));
        app.Send("answer OK");
        app.Send("type Obwod 101");
        app.Send("type RodzajUprawy Pszenica");
        app.Send("type GatunekZwierzyny Dzik");
        app.Send("type ObszarUprawy 3.00");
        app.Send("type Zastrzezenia Buchtowanie");
        Assert.Contains("Szkoda łowiecka zapisana poprawnie!", app.Send("tap ZAPISZ SZKODĘ"));
        app.Send("answer OK");
        var screen = app.WaitFor("• Pole za stawem");
        // The new report comes first. The area is shown as typed, 3.00, and a fresh report has
        // zero compensation and no payout date.
        Assert.Contains("• Pole za stawem | Data zgłoszenia: " + Today + " | Zgłaszający: Wójcik Marian | Obwód: 101 | Uprawa: Pszenica | Gatunek: Dzik | Powierzchnia: 3.00 | Odszkodowanie: 0.00 | Data wypłaty: - | Uwagi: Buchtowanie\n• Łąka przy rzece", screen);
        Assert.Contains("• Działka 112/3, Kamyk", screen);
    }

    [Fact]
    public void DamageFormChecksPlaceNameAndDate()
    {
        using var app = new Harness();
        app.LogIn("Kowalski Jan", "jan123", "101");
        app.Send("menu Szkody łowieckie");
        app.WaitFor("• Działka 112/3, Kamyk");
        app.Send("toolbar Dodaj szkodę");
        app.WaitFor("== < Nowa szkoda łowiecka ==");
        app.Send("type Obwod 101");
        // The checks run in order: place, then name, then the date, one alert per save.
        Assert.Contains("Uzupełnij miejsce wystąpienia szkody", app.Send("tap ZAPISZ SZKODĘ"));
        app.Send("answer OK");
        app.Send("type MiejsceSzkody Pole za stawem");
        Assert.Contains("Uzupełnij imię i nazwisko", app.Send("tap ZAPISZ SZKODĘ"));
        app.Send("answer OK");
        app.Send("type ImieNazwisko Wójcik Marian");
        app.Send("pick DataZgloszenia " + DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"));
        Assert.Contains("Maksymalna data zgłoszenia do dnia dzisiejszego", app.Send("tap ZAPISZ SZKODĘ"));
        // After the date alert the form is still open.
        Assert.Contains("== < Nowa szkoda łowiecka ==", app.Send("answer OK"));
    }

    [Fact]
    public void ClubWithoutDamageAddingNorAttachments()
    {
        using var app = new Harness();
        // This member belongs to another club, so the four-argument LogIn gives that club's
        // district and identifier.
        app.LogIn("Zieliński Marek", "marek123", "301", "darzbor");
        app.Send("menu Szkody łowieckie");
        var screen = app.WaitFor("== Szkody łowieckie ==");
        // This club has no toolbar item for adding damages.
        Assert.DoesNotContain("Dodaj szkodę", screen);
        app.Send("menu Uchwały");
        app.WaitFor("Plan polowań zbiorowych");
        // A resolution without files gives an alert instead of a list of attachments.
        Assert.Contains("Brak załączników.", app.Send("select Plan polowań zbiorowych"));
    }

    [Fact]
    public void ZipodLinkOpensTheConfiguredAddress()
    {
        using var app = new Harness();
        app.LogIn("Nowak Piotr", "piotr123", "102");
        var screen = app.Send("menu Zgłoś dzika do WET-u");
        // The link opens an address configured for the harness server, and the app stays on the
        // menu.
        Assert.Contains("» otwiera: " + app.Url + "\n", screen);
        Assert.Contains("== Menu ==", screen);
    }
}
