// Stand-in for the club backend AndroidCross.php: every `method` of shared/notes/protocol.md, computed from one club's data.
using System.Globalization;
using System.Text.Json.Nodes;

namespace Server;

/// <summary>
/// One request to one club's backend. Field names in the data are the wire names, so most replies
/// are the stored rows themselves; counts, balances and occupancy are computed from the rows.
/// </summary>
public class Klub
{
    readonly Dane dane;
    readonly JsonObject k;
    readonly string club;
    readonly IFormCollection f;
    readonly string origin;

    public Klub(Dane dane, JsonObject kolo, string club, IFormCollection form, string origin)
    {
        this.dane = dane;
        k = kolo;
        this.club = club;
        f = form;
        this.origin = origin;
    }

    /// <summary>
    /// The reply of one operation; null for an unknown method, a JSON "" for an empty body.
    /// </summary>
    public JsonNode Wykonaj(string method)
    {
        try
        {
            return method switch
            {
                "Zaloguj" => Zaloguj(),
                "PokazCzas" => new JsonObject { ["status"] = "OK", ["czas"] = Dane.Teraz.ToString(Dane.Inv) },
                "PokazWersje" => new JsonObject { ["status"] = "OK", ["wersja"] = S(dane.Root["wersje"], "android") },
                "PrzypomnijHaslo" => PrzypomnijHaslo(),
                "ZmienHaslo" => ZmienHaslo(),
                "PokazDaneUsera" => PokazDaneUsera(),
                "ZapiszDaneUzytkownika" => ZapiszDaneUzytkownika(),
                "EdycjaWpisu" => EdycjaWpisu(),
                "PokazUS" => Ok(dane.Root["urzedy_skarbowe"].AsArray().Select(u => new JsonObject { ["us_nazwa"] = u.ToString() })),
                "PokazMysliwych" => Ok(T("uzytkownicy").Where(u => S(u, "typ_czlonka") != "Org.kontr.").OrderBy(u => S(u, "imie_nazwisko")).Select(u => Wybierz(u, "imie_nazwisko"))),
                "Urodziny" => Ok(T("uzytkownicy").Where(u => S(u, "data_urodzenia").Length == 10 && S(u, "data_urodzenia")[5..] == Dane.Dzis[5..])
                    .Select(u => Wybierz(u, "imie_nazwisko", "email", "telefon", "id_uzyt"))),

                "PokazObwody" => new JsonObject { ["status"] = "OK", ["obwody"] = new JsonArray(Obwody.Select(o => (JsonNode)Wybierz(o, "nr_obw")).ToArray()) },
                "PokazSzczegolyMapy" => PokazSzczegolyMapy(),
                "PokazLowiska" => Obwod(F("nr_obw")) is { } o1 ? Ok(o1["lowiska"].AsArray().Select(l => Wybierz((JsonObject)l, "nr_low", "nazwa_low", "powiadomienie_sg"))) : NieznanyObwod(),
                "PokazGatunki" => Obwod(F("nr_obw")) is { } o2 ? Ok(o2["gatunki"].AsArray().Select(g => new JsonObject { ["gatunek"] = g.ToString() })) : NieznanyObwod(),
                "PokazAdresLowczego" => k["lowczy"][F("nr_obw")] is JsonArray mails ? Ok(mails.Select(m => new JsonObject { ["email"] = m.ToString() })) : NieznanyObwod(),
                "PokazMape" => PokazMape(),
                "PokazPlan" => PokazPlan(),

                "PokazEwidencje" => Ok(Wpisy.Where(w => S(w, "nr_obw") == F("nr_obw")).OrderByDescending(Start).Select(Rejestr)),
                "PokazEwidencjeAktualne" => Ok(Wpisy.Where(w => S(w, "nr_obw") == F("nr_obw") && Koniec(w) > Dane.Teraz).OrderBy(Start).Select(Rejestr)),
                "PokazZajeteLowiska" => PokazZajeteLowiska(),
                "ZapiszPolowanie" => ZapiszPolowanie(),
                "ProbaDubletu" => ProbaDubletu(),
                "ZapiszWynikPolowania" => ZapiszWynikPolowania(),
                "PokazSzczegolyPolowania" => Ok(Zwierzyna(F("id_book")).Select(p => Wybierz(p, "animals", "ilosc", "dewizowe", "przeznaczenie", "nr_znacznika", "masa",
                    "datapozyskania", "godzinapozyskania", "nr_odst", "zipod", "ZipodEmailConfirm", "plec", "miejscepozyskania", "wiek", "lat", "lon"))),
                "EdytujPolowanie" => EdytujPolowanie(),
                "PokazDaneMysliwego" => PokazDaneMysliwego(),

                "PokazOdstrzaly" => PokazOdstrzaly(),
                "MojeOdstrzaly" => Ok(T("odstrzaly").Where(o => S(o, "imie_nazwisko") == F("login") && Wazny(o)).Select(Odstrzal)),

                "PokazKomunikaty" => Ok(Komunikaty().Select(Komunikat)),
                "PokazKomunikatyzPotwierdzeniem" => Ok(Komunikaty().Where(m => S(m, "wymaga_potwierdzenia") == "1" && string.CompareOrdinal(S(m, "data_do"), Dane.Dzis) > 0
                    && !T("potwierdzenia").Any(p => S(p, "id_info") == S(m, "id_info") && S(p, "login") == F("login"))).Select(Komunikat)),
                "ZapiszPotwierdzeniePrzeczytania" => ZapiszPotwierdzenie(),

                "PokazZbiorowki" => PokazZbiorowki(),
                "ZbiorowkaListaMysliwych" => Uczestnicy(F("id_polowaniazbiorowego")).ToList() is { Count: > 0 } lista
                    ? Ok(lista.Select(u => Wybierz(u, "imie_nazwisko", "potwierdzenie_mysliwego"))) : Blad("Brak uczestników.", "Brak"),
                "ZapiszMysliwego" => ZapiszNaPolowanie(false),
                "ZapiszGoscia" => ZapiszNaPolowanie(true),
                "KasujMysliwego" => Usun("uczestnicy", u => S(u, "id_polowaniazbiorowego") == F("id_polowaniazbiorowego") && S(u, "login") == F("login") && S(u, "imie_nazwisko") == F("login"), "Nie jesteś zapisany(a) na to polowanie."),

                "PokazPlanPrac" => PokazPlanPrac(),
                "PokazPracownikow" => PokazPracownikow(),
                "ZapiszPracownika" => ZapiszPracownika(),
                "KasujPracownika" => Usun("pracownicy", p => S(p, "IdPracyMysliwi") == F("IdPracyMysliwi"), "Nie ma takiego zgłoszenia."),
                "PokazPraceGospodarcze" => PokazPraceGospodarcze(),
                "ZapiszPraceGospodarcza" => ZapiszPraceGospodarcza(),

                "PokazSaldo" => T("kasa").Where(x => S(x, "imie_nazwisko") == F("login")).ToList() is { Count: > 0 } kasa
                    ? Ok(new[] { new JsonObject { ["mysliwy"] = F("login"), ["saldo"] = kasa.Sum(x => Liczba(S(x, "kwota"))).ToString("0.00", Dane.Inv) } })
                    : Blad("Brak rozliczeń.", "Brak"),
                "PokazKase" => T("kasa").Where(x => S(x, "imie_nazwisko") == F("login")).ToList() is { Count: > 0 } dokumenty
                    ? Ok(dokumenty.OrderByDescending(x => S(x, "data")).Select(x => x.DeepClone())) : Blad("Brak dokumentów kasowych.", "Brak"),
                "PokazRozliczeniazPozyskania" => PokazRozliczenia(),

                "PokazSzkody" => Ok(T("szkody").Where(s => S(s, "nr_obw") == F("nr_obw")).OrderByDescending(s => S(s, "data_zgloszenia_szkody")).Select(Szkoda)),
                "ZapiszSzkode" => ZapiszSzkode(),
                "DaneRolnika" => Ok(T("szkody").Where(s => S(s, "nr_obw") == F("nr_obw")).GroupBy(s => S(s, "imie_nazwisko_zglaszajacego")).Select(g => Wybierz(g.Last(),
                    "imie_nazwisko_zglaszajacego", "ulica_rolnika", "kod_rolnika", "miejscowosc_rolnika", "telefon_rolnika"))),
                "PokazObserwacje" => Ok(T("obserwacje").Where(o => S(o, "nr_obw") == F("nr_obw")).OrderByDescending(o => S(o, "data_obserwacji")).Select(o =>
                {
                    var r = (JsonObject)o.DeepClone();
                    r["sezon"] = Dane.Sezon(Data(S(o, "data_obserwacji")));
                    return r;
                })),
                "ZapiszObserwacje" => ZapiszObserwacje(),
                "PokazPomocnaDlon" => Ok(T("pomocna_dlon").Select(PomocnaDlon)),
                "ZapiszPomocnaDlon" => ZapiszPomocnaDlon(),

                "PokazKategorieOgloszen" => Ok(dane.Root["kategorie_ogloszen"].AsArray().Select(c => new JsonObject { ["NazwaKategorii"] = c.ToString() })),
                "PokazOgloszenia" => PokazOgloszenia(),
                "DodajOgloszenie" => ZapiszOgloszenie(null),
                "EdytujOgloszenie" => ZapiszOgloszenie(Ogloszenia.FirstOrDefault(o => S(o, "id_ogloszenia") == F("id_ogloszenia") && WlasneOgloszenie(o))),
                "KasujOgloszenie" => dane.Root["ogloszenia"].AsArray().RemoveAll(o => S(o, "id_ogloszenia") == F("id_ogloszenia") && WlasneOgloszenie((JsonObject)o)) > 0
                    ? new JsonObject { ["status"] = "OK", ["tab"] = "Usunięto poprawnie" } : new JsonObject { ["status"] = "ERR", ["tab"] = "Nie można usunąć tego ogłoszenia" },

                "PokazUchwaly" => Ok(T("uchwaly").OrderByDescending(u => S(u, "data_uchwaly")).Select(u => u.DeepClone())),
                "PokazZalacznikiUchwaly" => Ok(T("zalaczniki").Where(z => S(z, "id_uchwaly") == F("id_uchwaly")).Select(z => Wybierz(z, "id", "NazwaDokumentu"))),
                "ZglosWypadek" => ZglosWypadek(),

                "PokazPolozenie" => Ok(T("polozenia").Where(p => S(p, "identyfikator") == F("identyfikator") && S(p, "login") != F("login"))
                    .Select(p => Wybierz(p, "nazwisko_imie", "typ_usera", "lat", "lon"))),
                "ZapiszPolozenie" => ZapiszPolozenie(),
                "KasujPolozenie" => Usun("polozenia", p => S(p, "identyfikator") == F("identyfikator") && S(p, "login") == F("login"), null),
                "PokazMojePunktyMapy" => Ok(T("punkty").Where(p => S(p, "login") == F("login")).Select(p => p.DeepClone())),
                "PokazPunktyMapy" => F("identyfikator") == "" ? Blad("Brak identyfikatora.")
                    : Ok(T("punkty").Where(p => S(p, "identyfikator") == F("identyfikator")).Select(p => p.DeepClone())),
                "ZapiszPunktyMapy" => ZapiszPunktMapy(),
                "KasujPunktMapy" => Usun("punkty", p => S(p, "login") == F("login") && S(p, "nazwa_sciezki") == F("nazwa_sciezki") && S(p, "nazwa") == F("nazwa"), "Nie ma takiego punktu."),
                "KasujSciezkeMapy" => Usun("punkty", p => S(p, "login") == F("login") && S(p, "nazwa_sciezki") == F("nazwa_sciezki"), "Nie ma takiej ścieżki."),
                _ => null
            };
        }
        catch (Exception e) when (e is FormatException || e is OverflowException)
        {
            return Blad("Błędne dane: " + e.Message);
        }
    }

    #region helpers

    string F(string key) => f[key].ToString();

    static string S(JsonNode n, string key) => n?[key]?.ToString() ?? "";

    JsonArray A(string name) => (JsonArray)(k[name] ??= new JsonArray());

    IEnumerable<JsonObject> T(string name) => A(name).Cast<JsonObject>();

    IEnumerable<JsonObject> Obwody => T("obwody");

    JsonObject Obwod(string nr) => Obwody.FirstOrDefault(o => S(o, "nr_obw") == nr);

    JsonObject Uzytkownik(string id) => T("uzytkownicy").FirstOrDefault(u => S(u, "id_uzyt") == id);

    JsonObject Czlonek(string imieNazwisko) => T("uzytkownicy").FirstOrDefault(u => S(u, "imie_nazwisko") == imieNazwisko);

    IEnumerable<JsonObject> Ogloszenia => dane.Root["ogloszenia"].AsArray().Cast<JsonObject>();

    public static JsonObject Blad(string info, string status = "ERR") => new JsonObject { ["status"] = status, ["Info"] = info };

    JsonObject NieznanyObwod() => Blad("Nieznany obwód: " + F("nr_obw"));

    static JsonObject OkInfo(string info) => new JsonObject { ["status"] = "OK", ["Info"] = info };

    static JsonObject Ok(IEnumerable<JsonNode> tab) => new JsonObject { ["status"] = "OK", ["tab"] = new JsonArray(tab.ToArray()) };

    static JsonObject Wybierz(JsonObject o, params string[] keys)
    {
        var r = new JsonObject();
        foreach (var key in keys)
            r[key] = o[key]?.DeepClone() ?? "";
        return r;
    }

    static string NoweId(IEnumerable<JsonObject> rows, string key) =>
        (rows.Select(r => int.TryParse(S(r, key), out var i) ? i : 0).DefaultIfEmpty(0).Max() + 1).ToString(Dane.Inv);

    static decimal Liczba(string s) => decimal.TryParse(s?.Replace(',', '.'), NumberStyles.Number, Dane.Inv, out var d) ? d : 0;

    static DateTime Data(string s) => DateTime.ParseExact(s, "yyyy-MM-dd", Dane.Inv);

    JsonObject Usun(string name, Func<JsonObject, bool> warunek, string gdyBrak)
    {
        int ile = A(name).RemoveAll(n => warunek((JsonObject)n));
        return ile > 0 || gdyBrak == null ? new JsonObject { ["status"] = "OK" } : Blad(gdyBrak);
    }

    string Adres(string url) => url.StartsWith("~/") ? origin + url[2..] : url;

    #endregion

    #region members

    JsonNode Zaloguj()
    {
        var u = Czlonek(F("login").Trim());
        if (u == null || S(u, "haslo") != F("haslo").ToLowerInvariant())
            return Blad("Nieprawidłowy login lub hasło");
        var r = Wybierz(u, "id_uzyt", "imie_nazwisko", "typ_czlonka", "zarzad");
        foreach (var p in k["ustawienia"].AsObject())
            r[p.Key] = p.Value.DeepClone();
        r["EdycjaWpisu"] = S(u, "edycja_wpisu");
        r["Reklamy"] = k["reklamy"] is JsonObject reklamy
            ? new JsonObject(reklamy.Select(p => KeyValuePair.Create(p.Key, (JsonNode)Adres(p.Value.ToString()))))
            : null;
        return Ok(new[] { r });
    }

    JsonNode PrzypomnijHaslo()
    {
        var u = T("uzytkownicy").FirstOrDefault(x => string.Equals(S(x, "imie_nazwisko"), $"{F("nazwisko")} {F("imie")}", StringComparison.OrdinalIgnoreCase)
            && S(x, "email") != "" && string.Equals(S(x, "email"), F("email"), StringComparison.OrdinalIgnoreCase));
        return u == null ? Blad("Nie znaleziono członka koła o tych danych.") : OkInfo("Hasło zostało wysłane na adres " + S(u, "email"));
    }

    JsonNode ZmienHaslo()
    {
        var u = Uzytkownik(F("id_uzyt"));
        if (u == null)
            return Blad("Nieznany użytkownik.");
        if (S(u, "haslo") != F("stare_haslo").ToLowerInvariant())
            return Blad("Stare hasło jest nieprawidłowe.");
        if (F("nowe_haslo").Length != 32)
            return Blad("Nowe hasło ma zły format.");
        u["haslo"] = F("nowe_haslo").ToLowerInvariant();
        return OkInfo("Hasło zostało zmienione");
    }

    static readonly string[] Profil = { "imie_nazwisko", "email", "telefon", "us", "pesel", "nip", "powiat", "poczta", "miasto", "kod", "wojewodztwo", "kraj",
        "gmina", "nrdomu", "nrlokalu", "ulica", "data_urodzenia", "zamieszkalyokreg", "zamieszkalypowiat" };

    JsonNode PokazDaneUsera() => Uzytkownik(F("id_uzyt")) is { } u ? Ok(new[] { Wybierz(u, Profil) }) : Blad("Nieznany użytkownik.");

    JsonNode ZapiszDaneUzytkownika()
    {
        var u = Uzytkownik(F("id_uzyt"));
        if (u == null)
            return Blad("Nieznany użytkownik.");
        Data(F("data_urodzenia"));
        // The name is the login, so it is kept.
        foreach (var key in Profil.Skip(1))
            u[key] = F(key);
        return OkInfo("Dane zostały zapisane.");
    }

    JsonNode EdycjaWpisu()
    {
        var u = Uzytkownik(F("id_uzyt"));
        if (u == null || (F("edycja_wpisu") != "0" && F("edycja_wpisu") != "1"))
            return Blad("Nie zapisano ustawienia.");
        u["edycja_wpisu"] = F("edycja_wpisu");
        return OkInfo("Zapisano.");
    }

    #endregion

    #region districts and map

    JsonNode PokazSzczegolyMapy()
    {
        var o = Obwod(F("nr_obw"));
        if (o == null)
            return NieznanyObwod();
        var r = Wybierz(o, "LAT", "LON", "powiekszenie_mapy");
        r["status"] = "OK";
        return r;
    }

    /// <summary>
    /// Map objects with "overlays" as JSON text that always holds extraData; a district with its
    /// map switched off answers tab null.
    /// </summary>
    JsonNode PokazMape()
    {
        var o = Obwod(F("nr_obw"));
        if (o == null)
            return NieznanyObwod();
        if (o["mapa"] is not JsonArray mapa)
            return new JsonObject { ["status"] = "OK", ["tab"] = null };
        return Ok(mapa.Cast<JsonObject>().Select(m =>
        {
            var r = Wybierz(m, "type", "nazwa_low", "name", "nr_low", "kategoria");
            var overlays = (JsonObject)m["overlays"].DeepClone();
            overlays["extraData"] ??= new JsonObject();
            r["overlays"] = overlays.ToJsonString();
            return r;
        }));
    }

    /// <summary>
    /// The district's plan for this hunting season; done counts the game of the season's entries.
    /// </summary>
    JsonNode PokazPlan()
    {
        var o = Obwod(F("nr_obw"));
        if (o == null || o["plan"] is not JsonArray plan || plan.Count == 0)
            return Blad("Brak planu.", "Brak");
        string sezon = Dane.Sezon(DateTime.Today);
        var gra = Pozyskane.Where(x => S(x.w, "nr_obw") == F("nr_obw") && Dane.Sezon(Data(S(x.p, "datapozyskania"))) == sezon).ToList();
        return Ok(plan.Cast<JsonObject>().Select(p =>
        {
            var gatunki = p["sklad"] is JsonArray sklad ? sklad.Select(g => g.ToString()).ToList() : new List<string> { S(p, "Gatunek") };
            int wykonano = gra.Where(x => gatunki.Contains(S(x.p, "animals"))).Sum(x => Ilosc(x.p));
            int planowano = int.Parse(S(p, "Planowano"), Dane.Inv);
            return new JsonObject
            {
                ["Gatunek"] = S(p, "Gatunek"),
                ["Planowano"] = planowano.ToString(Dane.Inv),
                ["Wykonano"] = wykonano.ToString(Dane.Inv),
                ["Pozostalo"] = (planowano - wykonano).ToString(Dane.Inv)
            };
        }));
    }

    #endregion

    #region register (hunting entries and their game)

    IEnumerable<JsonObject> Wpisy => T("wpisy");

    JsonObject Wpis(string id) => Wpisy.FirstOrDefault(w => S(w, "id_book") == id);

    static bool Aktywny(JsonObject w) => S(w, "anulowano") != "T";

    static long Start(JsonObject w) => (long)w["str_start_pol"];

    static long Koniec(JsonObject w) => (long)w["str_end_pol"];

    IEnumerable<JsonObject> Zwierzyna(string idBook) => T("pozyskania").Where(p => S(p, "id_book") == idBook);

    static int Ilosc(JsonObject p) => int.TryParse(S(p, "ilosc"), out var i) ? i : 0;

    /// <summary>
    /// Game rows of entries that are not cancelled, each with its entry.
    /// </summary>
    IEnumerable<(JsonObject w, JsonObject p)> Pozyskane =>
        from p in T("pozyskania") join w in Wpisy.Where(Aktywny) on S(p, "id_book") equals S(w, "id_book") select (w, p);

    /// <summary>
    /// A register row: the stored entry plus how much game it took.
    /// </summary>
    JsonObject Rejestr(JsonObject w)
    {
        var r = (JsonObject)w.DeepClone();
        var gra = Zwierzyna(S(w, "id_book")).ToList();
        r["IlePozyskal"] = gra.Sum(Ilosc).ToString(Dane.Inv);
        r["pozyskanie"] = string.Join(", ", gra.Select(p => S(p, "animals") + " " + S(p, "ilosc")));
        return r;
    }

    /// <summary>
    /// The hunter of an edited entry: the app sends the register row's name, "Nazwisko Imię / nr_odst".
    /// </summary>
    static string Mysliwy(string imieNazwisko) => imieNazwisko.Split(" / ")[0];

    static string Opis(JsonObject w) =>
        $"{S(w, "imie_nazwisko")}, {S(w, "nazwa_low")} {S(w, "miejsce_pol")}, {S(w, "start_pol")} {S(w, "godz_start")[..5]} - {S(w, "end_pol")} {S(w, "godz_end")[..5]}";

    /// <summary>
    /// Sets a start or end of an entry: the time given, else from the form the seconds count when sent, else the date
    /// and hour; all three stored forms are written from the one time.
    /// </summary>
    void UstawCzas(JsonObject w, string ktory, DateTime? czas = null)
    {
        DateTime t = czas ?? (long.TryParse(F($"str_{ktory}_pol"), NumberStyles.Integer, Dane.Inv, out var s) ? Dane.ZSekund(s) : Dane.Czas(F($"{ktory}_pol"), F($"godz_{ktory}")));
        w[$"{ktory}_pol"] = t.ToString("yyyy-MM-dd", Dane.Inv);
        w[$"godz_{ktory}"] = t.ToString("HH:mm:ss", Dane.Inv);
        w[$"str_{ktory}_pol"] = Dane.Sekundy(t);
    }

    /// <summary>
    /// The "Dublet" answer when, in the given time, the hunter has another entry; null when not. A
    /// place taken by another hunter is shared with their consent (the app's Pozwolenie page).
    /// </summary>
    JsonObject Kolizja(JsonObject w, long start, long koniec)
    {
        foreach (var x in Wpisy.Where(x => S(x, "id_book") != S(w, "id_book") && Aktywny(x) && Start(x) < koniec && start < Koniec(x)))
        {
            if (S(x, "imie_nazwisko") == S(w, "imie_nazwisko"))
                return Blad($"Myśliwy ma już wpis w tym czasie: {Opis(x)}.", "Dublet");
        }
        return null;
    }

    JsonNode ZapiszPolowanie()
    {
        var o = Obwod(F("nr_obw"));
        if (o == null)
            return NieznanyObwod();
        var w = new JsonObject { ["id_book"] = NoweId(Wpisy, "id_book") };
        foreach (var key in new[] { "nr_obw", "login", "imie_nazwisko", "nr_odst", "nr_low", "nazwa_low_miejsce", "miejsce_pol", "info", "dewizowe",
            "powiadomsg", "powiadomienie_sg", "nr_rejestracyjny", "miejscowosc", "marka_pojazdu" })
            w[key] = F(key);
        // The ground's name comes from its number; the map flow sends no number, only the name.
        var lowisko = o["lowiska"].AsArray().FirstOrDefault(l => F("nr_low") != "" && S(l, "nr_low") == F("nr_low"));
        w["nazwa_low"] = lowisko != null ? S(lowisko, "nazwa_low") : F("nazwa_low_miejsce");
        UstawCzas(w, "start");
        UstawCzas(w, "end");
        // An end at 00:00 not later than the start is the midnight that ends the start's day.
        if (Koniec(w) <= Start(w) && S(w, "godz_end") == "00:00:00")
            UstawCzas(w, "end", Dane.ZSekund(Start(w)).Date.AddDays(1));
        w["anulowano"] = "N";
        w["ilosc_shot"] = "";
        foreach (var key in new[] { "smsinfo", "poprawial", "adres_lowczego" })
            w[key] = "";
        w["powiadom_lowczego"] = "0";

        if (S(w, "imie_nazwisko").Trim() == "" || S(w, "nazwa_low") == "")
            return Blad("Brak myśliwego lub łowiska.");
        if (Koniec(w) <= Start(w))
            return Blad("Koniec polowania musi być później niż jego początek.");
        var kolizja = Kolizja(w, Start(w), Koniec(w));
        if (kolizja != null)
            return kolizja;
        if (S(k["ustawienia"], "BlokujCzasPoPolowaniu") == "1")
        {
            long pauza = long.Parse(S(k["ustawienia"], "pauza"), Dane.Inv);
            if (Wpisy.Any(x => Aktywny(x) && S(x, "imie_nazwisko") == S(w, "imie_nazwisko") && S(x, "nr_obw") == S(w, "nr_obw") && S(x, "nazwa_low") == S(w, "nazwa_low")
                && Koniec(x) <= Start(w) && Start(w) < Koniec(x) + pauza))
                return Blad("Po zakończeniu polowania w tym łowisku obowiązuje przerwa: ", "Pauza");
        }
        A("wpisy").Add(w);
        return OkInfo($"Wpis nr {S(w, "id_book")} został zapisany. ");
    }

    /// <summary>
    /// Moving an entry's end: an empty body when the new end clashes with nothing.
    /// </summary>
    JsonNode ProbaDubletu()
    {
        var w = Wpis(F("id_book"));
        if (w == null)
            return "";
        var proba = (JsonObject)w.DeepClone();
        proba["imie_nazwisko"] = Mysliwy(F("imie_nazwisko"));
        return (JsonNode)Kolizja(proba, Start(w), long.Parse(F("str_end_pol"), Dane.Inv)) ?? "";
    }

    /// <summary>
    /// An edited entry: its data as sent, and its game rows replaced by the rows animals{i}...
    /// </summary>
    JsonNode ZapiszWynikPolowania()
    {
        var w = Wpis(F("id_book"));
        if (w == null)
            return Blad("Nie ma wpisu nr " + F("id_book"));
        UstawCzas(w, "start");
        UstawCzas(w, "end");
        foreach (var key in new[] { "ilosc_shot", "info", "smsinfo", "nr_rejestracyjny", "miejscowosc", "marka_pojazdu", "imie_nazwisko", "poprawial",
            "miejsce_pol", "nazwa_low_miejsce", "adres_lowczego", "dewizowe", "anulowano", "powiadom_lowczego" })
            if (f.ContainsKey(key))
                w[key] = key == "imie_nazwisko" ? Mysliwy(F(key)) : F(key);

        string id = S(w, "id_book");
        A("pozyskania").RemoveAll(p => S(p, "id_book") == id);
        int dzik = 0;
        foreach (int i in f.Keys.Where(x => x.StartsWith("animals")).Select(x => int.Parse(x["animals".Length..], Dane.Inv)).OrderBy(i => i))
        {
            var p = new JsonObject { ["id_book"] = id };
            foreach (var key in new[] { "animals", "ilosc", "przeznaczenie", "nr_odst", "nr_znacznika", "masa", "datapozyskania", "godzinapozyskania",
                "wiek", "plec", "miejscepozyskania", "lat", "lon" })
                p[key] = F(key + i);
            Data(S(p, "datapozyskania"));
            // ZIPOD numbers come per boar, in the order of the boar rows.
            p["zipod"] = S(p, "animals") == "Dzik" ? F("zipod" + dzik++) : "";
            p["ZipodEmailConfirm"] = "";
            p["dewizowe"] = S(w, "dewizowe");
            p["zdjecia"] = new JsonArray(Enumerable.Range(i * 3, 3).Select(j => F("Photo" + j)).Where(z => z != "").Select(z => (JsonNode)z).ToArray());
            A("pozyskania").Add(p);
        }
        return new JsonObject { ["status"] = "OK" };
    }

    JsonNode EdytujPolowanie()
    {
        var w = Wpis(F("id_book"));
        if (w == null)
            return Blad("Nie ma wpisu nr " + F("id_book"));
        var r = Wybierz(w, "dewizowe", "str_end_pol", "anulowano", "nr_odst");
        // Whether only its writer may edit it is the writer's own setting.
        r["EdycjaWpisu"] = S(Czlonek(S(w, "login")), "edycja_wpisu");
        r["telefon"] = S(Czlonek(S(w, "imie_nazwisko")), "telefon");
        return Ok(new[] { r });
    }

    JsonNode PokazDaneMysliwego()
    {
        var u = Czlonek(S(Wpis(F("id_book")), "imie_nazwisko"));
        if (u == null)
            return Blad("Brak danych myśliwego.");
        return Ok(new[] { new JsonObject { ["EmailMysliwego"] = S(u, "email"), ["TelefonMysliwego"] = S(u, "telefon") } });
    }

    /// <summary>
    /// Entries of the district not cancelled and not ended; with a window sent, only those that
    /// overlap it.
    /// </summary>
    JsonNode PokazZajeteLowiska()
    {
        long teraz = Dane.Teraz, od = teraz, @do = long.MaxValue;
        if (F("start_pol") != "")
        {
            od = Dane.Sekundy(Dane.Czas(F("start_pol"), F("godz_start")));
            @do = Dane.Sekundy(Dane.Czas(F("end_pol"), F("godz_end")));
        }
        return Ok(Wpisy.Where(w => S(w, "nr_obw") == F("nr_obw") && Aktywny(w) && Koniec(w) > teraz && Start(w) < @do && od < Koniec(w)).OrderBy(Start).Select(Rejestr));
    }

    #endregion

    #region cull permits

    static bool Wazny(JsonObject o)
    {
        string dzis = Dane.Dzis, przedluzenie = S(o, "data_waznosci_przedluzenie");
        string koniec = string.CompareOrdinal(przedluzenie, S(o, "data_waznosci")) > 0 ? przedluzenie : S(o, "data_waznosci");
        return string.CompareOrdinal(S(o, "data_wydania_odstrzalu"), dzis) <= 0 && string.CompareOrdinal(dzis, koniec) <= 0;
    }

    JsonNode PokazOdstrzaly()
    {
        var lista = T("odstrzaly").Where(o => S(o, "nr_obw") == F("nr_obw") && S(o, "imie_nazwisko") == Mysliwy(F("imie_nazwisko")) && Wazny(o)).ToList();
        return lista.Count == 0 ? Blad("Brak ważnego odstrzału.", "Brak") : Ok(lista.Select(o => Wybierz(o, "id_odst", "nr_odst")));
    }

    /// <summary>
    /// A permit with its items; done counts the game taken on it (a game row's own permit number,
    /// else one of its entry's numbers).
    /// </summary>
    JsonObject Odstrzal(JsonObject o)
    {
        string nr = S(o, "nr_odst");
        var gra = Pozyskane.Where(x => S(x.w, "imie_nazwisko") == S(o, "imie_nazwisko") && (S(x.p, "nr_odst") == nr
            || S(x.p, "nr_odst") == "" && S(x.w, "nr_odst").Split(',').Contains(nr))).ToList();
        var r = Wybierz(o, "id_odst", "nr_odst", "imie_nazwisko", "nr_obw", "data_wydania_odstrzalu", "data_waznosci", "data_waznosci_przedluzenie");
        r["Odstrzal"] = new JsonArray(o["Odstrzal"].AsArray().Cast<JsonObject>().Select(x =>
        {
            int ile = int.Parse(S(x, "Ilosc_w_dokumencie"), Dane.Inv);
            int wykonano = gra.Where(g => S(g.p, "animals") == S(x, "Gatunek")).Sum(g => Ilosc(g.p));
            return (JsonNode)new JsonObject
            {
                ["Gatunek"] = S(x, "Gatunek"),
                ["Ilosc_w_dokumencie"] = ile.ToString(Dane.Inv),
                ["Wykonano"] = wykonano.ToString(Dane.Inv),
                ["Pozostalo"] = (ile - wykonano).ToString(Dane.Inv)
            };
        }).ToArray());
        return r;
    }

    #endregion

    #region messages

    IEnumerable<JsonObject> Komunikaty() => T("komunikaty").Where(m => S(m, "nr_obw") == F("nr_obw")).OrderBy(m => S(m, "data_do"));

    JsonObject Komunikat(JsonObject m)
    {
        var r = Wybierz(m, "id_info", "info", "login", "data_do", "kolor", "Link1", "OpisLinku1", "Link2", "OpisLinku2", "Link3", "OpisLinku3");
        foreach (var key in new[] { "Link1", "Link2", "Link3" })
            r[key] = Adres(S(r, key));
        return r;
    }

    JsonNode ZapiszPotwierdzenie()
    {
        if (!T("komunikaty").Any(m => S(m, "id_info") == F("id_info")))
            return Blad("Nie ma takiego komunikatu.");
        if (!T("potwierdzenia").Any(p => S(p, "id_info") == F("id_info") && S(p, "login") == F("login")))
            A("potwierdzenia").Add(new JsonObject { ["id_info"] = F("id_info"), ["login"] = F("login"), ["data"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", Dane.Inv) });
        return OkInfo("Potwierdzono przeczytanie.");
    }

    #endregion

    #region collective hunts

    IEnumerable<JsonObject> Uczestnicy(string id) => T("uczestnicy").Where(u => S(u, "id_polowaniazbiorowego") == id);

    /// <summary>
    /// Without a hunt in the district the reply has no tab (the app says there is no plan).
    /// </summary>
    JsonNode PokazZbiorowki()
    {
        var lista = T("zbiorowki").Where(z => S(z, "nr_obw") == F("nr_obw")).OrderBy(z => S(z, "data_polowania")).ToList();
        if (lista.Count == 0)
            return new JsonObject { ["status"] = "OK" };
        return Ok(lista.Select(z =>
        {
            var r = (JsonObject)z.DeepClone();
            r["iloscosob"] = Uczestnicy(S(z, "id_polowaniazbiorowego")).Count();
            return r;
        }));
    }

    JsonNode ZapiszNaPolowanie(bool gosc)
    {
        var z = T("zbiorowki").FirstOrDefault(x => S(x, "id_polowaniazbiorowego") == F("id_polowaniazbiorowego"));
        if (z == null)
            return Blad("Nie ma takiego polowania.");
        string imie = gosc ? F("imie_nazwisko_goscia").Trim() : F("login");
        if (imie.Length < (gosc ? 5 : 1))
            return Blad("Nazwisko i imię jest wymagane.");
        if (string.CompareOrdinal(S(z, "data_polowania"), Dane.Dzis) <= 0)
            return Blad("Polowanie już się odbyło.");
        if (Data(S(z, "data_polowania")).AddDays(-int.Parse(S(k["ustawienia"], "DniDoZbiorowki"), Dane.Inv)) <= DateTime.Today)
            return Blad("Upłynął termin zgłoszeń.");
        var lista = Uczestnicy(S(z, "id_polowaniazbiorowego")).ToList();
        if (lista.Any(u => S(u, "imie_nazwisko") == imie))
            return Blad(imie + " jest już zapisany(a) na to polowanie.");
        if (lista.Count >= (int)z["maxiloscosob"])
            return Blad("Brak wolnych miejsc na tym polowaniu.");
        var n = new JsonObject
        {
            ["id_polowaniazbiorowego"] = S(z, "id_polowaniazbiorowego"),
            ["login"] = F("login"),
            ["imie_nazwisko"] = imie,
            ["gosc"] = gosc ? "1" : "0",
            ["potwierdzenie_mysliwego"] = gosc ? "0" : "1"
        };
        foreach (var key in new[] { "IloscPsow", "IloscNaganiaczy", "Rasa1", "Rasa2", "Rasa3", "Rasa4", "Przydomek1", "Przydomek2", "Przydomek3", "Przydomek4",
            "Naganiacz1", "Naganiacz2", "Naganiacz3", "Naganiacz4" })
            n[key] = F(key);
        A("uczestnicy").Add(n);
        return OkInfo("Zapisano na polowanie.");
    }

    #endregion

    #region works

    IEnumerable<JsonObject> Pracownicy(string idPlanu) => T("pracownicy").Where(p => S(p, "IdPlanu") == idPlanu);

    JsonObject Plan(string idPlanu) => T("plan_prac").FirstOrDefault(p => S(p, "IdPlanu") == idPlanu);

    JsonNode PokazPlanPrac()
    {
        var lista = T("plan_prac").Where(p => S(p, "NrObwodu") == F("nr_obw")).OrderBy(p => S(p, "DataPracy")).ToList();
        if (lista.Count == 0)
            return Blad("Brak planu prac.", "Brak");
        return Ok(lista.Select(p =>
        {
            var r = Wybierz(p, "IdPlanu", "NrObwodu", "OpisPracy", "DataPracy", "MaxIloscOsob", "Uwagi");
            r["IloscPracownikow"] = Pracownicy(S(p, "IdPlanu")).Count().ToString(Dane.Inv);
            r["sezon"] = Dane.Sezon(Data(S(p, "DataPracy")));
            return r;
        }));
    }

    JsonNode PokazPracownikow()
    {
        var plan = Plan(F("IdPlanu"));
        if (plan == null)
            return Blad("Nie ma takiej pracy.");
        return Ok(Pracownicy(F("IdPlanu")).Select(p =>
        {
            var r = Wybierz(p, "IdPracyMysliwi", "IdPlanu", "imie_nazwisko_mysliwego", "potwierdzenie_mysliwego", "UwagiMysliwego");
            r["DataPracy"] = S(plan, "DataPracy");
            r["NrObwodu"] = S(plan, "NrObwodu");
            return r;
        }));
    }

    JsonNode ZapiszPracownika()
    {
        var plan = Plan(F("IdPlanu"));
        if (plan == null)
            return Blad("Nie ma takiej pracy.");
        if (string.CompareOrdinal(S(plan, "DataPracy"), Dane.Dzis) < 0)
            return Blad("Ta praca już się odbyła.");
        var lista = Pracownicy(F("IdPlanu")).ToList();
        if (lista.Any(p => S(p, "imie_nazwisko_mysliwego") == F("login")))
            return Blad("Jesteś już zapisany(a) na tę pracę.");
        if (lista.Count >= int.Parse(S(plan, "MaxIloscOsob"), Dane.Inv))
            return Blad("Brak wolnych miejsc.");
        A("pracownicy").Add(new JsonObject
        {
            ["IdPracyMysliwi"] = NoweId(T("pracownicy"), "IdPracyMysliwi"),
            ["IdPlanu"] = F("IdPlanu"),
            ["imie_nazwisko_mysliwego"] = F("login"),
            ["potwierdzenie_mysliwego"] = "1",
            ["UwagiMysliwego"] = F("UwagiMysliwego")
        });
        return OkInfo("Zapisano.");
    }

    /// <summary>
    /// The member's works in the district, and the hours approved in this season.
    /// </summary>
    JsonNode PokazPraceGospodarcze()
    {
        string login = F("login"), sezon = Dane.Sezon(DateTime.Today);
        var prace = T("prace_gospodarcze").Where(p => S(p, "nr_obw") == F("nr_obw")).ToList();
        var r = Ok(prace.Where(p => S(p, "mysliwy") == login || S(p, "kto_dodal") == login).OrderByDescending(p => S(p, "data_wykonania")).Select(p =>
        {
            var w = (JsonObject)p.DeepClone();
            w["imie_nazwisko"] = S(p, "mysliwy");
            w["sezon"] = Dane.Sezon(Data(S(p, "data_wykonania")));
            w["saldo"] = "";
            return w;
        }));
        r["IloscZaliczonychGodzin"] = prace.Where(p => S(p, "mysliwy") == login && S(p, "status") == "1" && Dane.Sezon(Data(S(p, "data_wykonania"))) == sezon)
            .Sum(p => Liczba(S(p, "ilosc_godzin")));
        return r;
    }

    JsonNode ZapiszPraceGospodarcza()
    {
        if (Obwod(F("nr_obw")) == null)
            return NieznanyObwod();
        if (F("opis").Trim() == "" || Czlonek(F("imie_nazwisko")) == null)
            return Blad("Brak opisu pracy lub wykonawcy.");
        if (Liczba(F("ilosc_godzin")) <= 0)
            return Blad("Ilość godzin musi być liczbą większą od zera.");
        if (Data(F("data_wykonania")) > DateTime.Today)
            return Blad("Data wykonania nie może być z przyszłości.");
        A("prace_gospodarcze").Add(new JsonObject
        {
            ["id_pracy"] = NoweId(T("prace_gospodarcze"), "id_pracy"),
            ["nr_obw"] = F("nr_obw"),
            ["mysliwy"] = F("imie_nazwisko"),
            ["data_wykonania"] = F("data_wykonania"),
            ["opis"] = F("opis"),
            ["ilosc_godzin"] = Liczba(F("ilosc_godzin")).ToString(Dane.Inv),
            ["wartosc_prac"] = "0.00",
            ["zatwierdzil"] = "",
            ["kto_dodal"] = F("login"),
            ["kiedy_dodal"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", Dane.Inv),
            ["status"] = "0"
        });
        return OkInfo("Zapisano.");
    }

    #endregion

    #region finances

    /// <summary>
    /// Game of the member's entries sold to the buying point, priced by the club's price list
    /// (per kilogram, or per head when flat-rate), with the hunter's share.
    /// </summary>
    JsonNode PokazRozliczenia()
    {
        var lista = (from x in Pozyskane
                     where S(x.w, "imie_nazwisko") == F("login") && S(x.p, "przeznaczenie") == "Punkt skupu"
                     let c = T("cennik").FirstOrDefault(c => S(c, "Gatunek") == S(x.p, "animals"))
                     where c != null
                     orderby S(x.p, "datapozyskania") descending
                     select Rozliczenie(x.w, x.p, c)).ToList();
        return lista.Count == 0 ? Blad("Brak rozliczeń z pozyskania.", "Brak") : Ok(lista);
    }

    static JsonObject Rozliczenie(JsonObject w, JsonObject p, JsonObject c)
    {
        decimal cena = Liczba(S(c, "Cena"));
        decimal tusza = S(c, "Ryczalt") == "1" ? cena * Ilosc(p) : cena * Liczba(S(p, "masa"));
        decimal zwrot = tusza * Liczba(S(c, "Zwrot")) / 100;
        return new JsonObject
        {
            ["id_book"] = S(w, "id_book"),
            ["NazwiskoImie"] = S(w, "imie_nazwisko"),
            ["DataPozyskania"] = S(p, "datapozyskania"),
            ["Ryczalt"] = S(c, "Ryczalt"),
            ["NrObwodu"] = S(w, "nr_obw"),
            ["GatunekZwierzyny"] = S(p, "animals"),
            ["Masa"] = S(p, "masa"),
            ["Cena"] = S(c, "Cena"),
            ["Zwrot"] = S(c, "Zwrot"),
            ["Waluta"] = S(c, "Waluta"),
            ["Przeznaczenie"] = S(p, "przeznaczenie"),
            ["wartosc_tuszy"] = tusza.ToString("0.00", Dane.Inv),
            ["wartosc_zwrotu"] = zwrot.ToString("0.00", Dane.Inv)
        };
    }

    #endregion

    #region damages, observations, helping hand

    static JsonObject Szkoda(JsonObject s)
    {
        var r = (JsonObject)s.DeepClone();
        r["sezon"] = Dane.Sezon(Data(S(s, "data_zgloszenia_szkody")));
        return r;
    }

    JsonNode ZapiszSzkode()
    {
        if (Obwod(F("nr_obw")) == null)
            return NieznanyObwod();
        var s = new JsonObject { ["id_szkody"] = NoweId(T("szkody"), "id_szkody") };
        foreach (var key in new[] { "nr_obw", "data_zgloszenia_szkody", "imie_nazwisko_zglaszajacego", "miejsce_szkody", "data_szacowania_wstepnego", "data_zbioru",
            "rodzaj_uprawy", "gatunek_szkodnika", "powierzchnia_ogolna", "stopien_zniszczenia", "powierzchnia_zredukowana", "ulica_rolnika", "kod_rolnika",
            "miejscowosc_rolnika", "telefon_rolnika", "kom_WODR", "kom_KL", "kom_POSZK", "uwagi", "wojewodztwo", "powiat", "gmina", "stan_uprawy" })
            s[key] = F(key);
        var zgloszenie = Data(F("data_zgloszenia_szkody"));
        Data(F("data_szacowania_wstepnego"));
        Data(F("data_zbioru"));
        if (zgloszenie > DateTime.Today)
            return Blad("Data zgłoszenia nie może być z przyszłości.");
        s["nr_protokolu"] = $"{S(s, "id_szkody")}/{zgloszenie.Year}";
        s["data_szacowania_ostatecznego"] = "0000-00-00";
        s["wysokosc_odszkodowania"] = "0.00";
        s["data_wyplaty"] = "0000-00-00";
        s["kto_dodal"] = F("login");
        s["kiedy_dodal"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", Dane.Inv);
        foreach (var key in new[] { "nr_konta_bankowego", "sad", "sadwyrok" })
            s[key] = "";
        A("szkody").Add(s);
        return OkInfo("Szkoda została zapisana.");
    }

    JsonNode ZapiszObserwacje()
    {
        if (Obwod(F("nr_obw")) == null)
            return NieznanyObwod();
        if (!int.TryParse(F("ilosc_zwierzyny"), out var ile) || ile <= 0 || F("gatunek_zwierzyny") == "")
            return Blad("Podaj gatunek i liczbę zwierząt.");
        if (Data(F("data_obserwacji")) > DateTime.Today)
            return Blad("Data obserwacji nie może być z przyszłości.");
        A("obserwacje").Add(new JsonObject
        {
            ["id_obserwacji"] = NoweId(T("obserwacje"), "id_obserwacji"),
            ["nr_obw"] = F("nr_obw"),
            ["data_obserwacji"] = F("data_obserwacji"),
            ["obserwator"] = F("login"),
            ["miejsce_obserwacji"] = F("miejsce_obserwacji"),
            ["gatunek_zwierzyny"] = F("gatunek_zwierzyny"),
            ["ilosc_zwierzyny"] = ile.ToString(Dane.Inv),
            ["uwagi"] = F("uwagi")
        });
        return OkInfo("Zapisano.");
    }

    static readonly (string pole, string opis)[] Pomoc = { ("postrzalek", "pies do postrzałków"), ("terenowka", "samochód terenowy"), ("traktor", "ciągnik"), ("rece", "pomoc przy zwierzynie") };

    JsonObject PomocnaDlon(JsonObject p)
    {
        var r = Wybierz(p, "nazwisko_imie", "godzina_od", "godzina_do", "postrzalek", "terenowka", "traktor", "rece");
        r["zakres"] = string.Join(", ", Pomoc.Where(x => S(p, x.pole) == "1").Select(x => x.opis));
        r["telefon"] = S(Czlonek(S(p, "nazwisko_imie")), "telefon");
        return r;
    }

    JsonNode ZapiszPomocnaDlon()
    {
        A("pomocna_dlon").RemoveAll(p => S(p, "nazwisko_imie") == F("login"));
        if (F("usun") == "1")
            return OkInfo("Usunięto Cię z listy pomocnej dłoni.");
        var od = TimeSpan.Parse(F("godzina_od"), Dane.Inv);
        var @do = TimeSpan.Parse(F("godzina_do"), Dane.Inv);
        var p = new JsonObject { ["nazwisko_imie"] = F("login"), ["godzina_od"] = od.ToString(@"hh\:mm"), ["godzina_do"] = @do.ToString(@"hh\:mm") };
        foreach (var x in Pomoc)
            p[x.pole] = F(x.pole) == "1" ? "1" : "0";
        A("pomocna_dlon").Add(p);
        return OkInfo("Zapisano. Dziękujemy za gotowość do pomocy!");
    }

    #endregion

    #region adverts (shared by all clubs)

    bool WlasneOgloszenie(JsonObject o) => S(o, "akronim") == club && S(o, "id_uzyt") == F("id_uzyt");

    /// <summary>
    /// Range "1" gives the nationwide adverts of every club, any other range this club's own.
    /// Expired adverts are left out.
    /// </summary>
    JsonNode PokazOgloszenia()
    {
        return Ok(Ogloszenia.Where(o => S(o, "typ_ogloszenia") == F("typ_ogloszenia") && S(o, "zasieg") == F("zasieg") && (F("zasieg") == "1" || S(o, "akronim") == club)
                && (F("kategoria") == "Wszystkie" || S(o, "kategoria") == F("kategoria")) && string.CompareOrdinal(S(o, "max_data"), Dane.Dzis) >= 0)
            .OrderByDescending(o => S(o, "data_dodania")).Select(o =>
            {
                var r = (JsonObject)o.DeepClone();
                r["zdjecie"] = Adres(S(o, "zdjecie"));
                return r;
            }));
    }

    /// <summary>
    /// Adds an advert (o null) or changes one's own; a new photo (base64) is stored with the
    /// images and the advert points at it, a photo URL keeps the one it has.
    /// </summary>
    JsonNode ZapiszOgloszenie(JsonObject o)
    {
        static JsonObject Odp(string status, string ret) => new JsonObject { ["status"] = status, ["ret"] = ret };
        if (o == null && F("method") == "EdytujOgloszenie")
            return Odp("ERR", "Nie znaleziono ogłoszenia.");
        if (F("tytul").Trim() == "" || !DateTime.TryParseExact(F("max_data"), "yyyy-MM-dd", Dane.Inv, DateTimeStyles.None, out _))
            return Odp("ERR", "Uzupełnij tytuł i datę ważności.");
        byte[] zdjecie = null;
        if (F("zdjecie") != "" && !F("zdjecie").StartsWith("http") && (zdjecie = Zdjecie(F("zdjecie"))) == null)
            return Odp("ERR", "Zdjęcie ma zły format.");
        bool nowe = o == null;
        if (nowe)
        {
            o = new JsonObject { ["id_ogloszenia"] = NoweId(Ogloszenia, "id_ogloszenia"), ["akronim"] = club, ["id_uzyt"] = F("id_uzyt"), ["user"] = F("login"),
                ["data_dodania"] = Dane.Dzis, ["zdjecie"] = "" };
            dane.Root["ogloszenia"].AsArray().Add(o);
        }
        foreach (var key in new[] { "zasieg", "typ_ogloszenia", "kategoria", "tytul", "opis", "cena", "max_data", "telefon", "email" })
            o[key] = F(key);
        o["wojewodztwo"] = F("wojewodztwo").Trim();
        if (zdjecie != null)
        {
            string nazwa = $"ogloszenie{S(o, "id_ogloszenia")}.jpg";
            dane.Root["obrazy"][nazwa] = Convert.ToBase64String(zdjecie);
            o["zdjecie"] = "~/images/" + nazwa;
        }
        return Odp("OK", nowe ? "Dodano poprawnie" : "Zmieniono poprawnie");
    }

    static byte[] Zdjecie(string base64)
    {
        var bufor = new byte[base64.Length];
        return Convert.TryFromBase64String(base64, bufor, out int ile) ? bufor[..ile] : null;
    }

    #endregion

    #region map points, positions, accidents

    JsonNode ZapiszPunktMapy()
    {
        Wspolrzedne();
        var p = new JsonObject();
        foreach (var key in new[] { "identyfikator", "login", "lat", "lon", "nazwa", "typ_usera", "rodzaj_punktu", "lp", "nazwa_sciezki", "udostepnij" })
            p[key] = F(key);
        A("punkty").Add(p);
        return new JsonObject { ["status"] = "OK" };
    }

    /// <summary>
    /// One position per member and group: a new one replaces the old.
    /// </summary>
    JsonNode ZapiszPolozenie()
    {
        Wspolrzedne();
        A("polozenia").RemoveAll(p => S(p, "identyfikator") == F("identyfikator") && S(p, "login") == F("login"));
        A("polozenia").Add(new JsonObject
        {
            ["identyfikator"] = F("identyfikator"),
            ["login"] = F("login"),
            ["nazwisko_imie"] = F("login"),
            ["lat"] = F("lat"),
            ["lon"] = F("lon"),
            ["typ_usera"] = F("typ_usera")
        });
        return new JsonObject { ["status"] = "OK" };
    }

    JsonNode ZglosWypadek()
    {
        Wspolrzedne();
        A("wypadki").Add(new JsonObject
        {
            ["login"] = F("login"),
            ["telefon"] = F("telefon"),
            ["lat"] = F("lat"),
            ["lon"] = F("lon"),
            ["czas"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", Dane.Inv)
        });
        // The backend texts the alarm phone; the stand-in prints that SMS.
        Console.WriteLine($"{DateTime.Now:HH:mm:ss} ZglosWypadek: SMS do {F("telefon")}: {F("login")} - możliwy wypadek, ostatnie położenie {F("lat")}, {F("lon")}");
        return OkInfo("Zgłoszenie wypadku przyjęte.");
    }

    // Coordinates come with "." or ",": anything else is refused (FormatException).
    void Wspolrzedne()
    {
        double.Parse(F("lat").Replace(',', '.'), NumberStyles.Float, Dane.Inv);
        double.Parse(F("lon").Replace(',', '.'), NumberStyles.Float, Dane.Inv);
    }

    #endregion
}
