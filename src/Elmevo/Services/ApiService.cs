/*
 * Builds every club request as a NameValueCollection and passes it to one of a few private
 * helpers. Post sends the form and yields the body, or null. Json keeps the body only for an OK
 * status. Get and Rows deserialize that body, Ok reduces it to a bool, Info reads the reply's
 * text, and Dynamic returns an ExpandoObject. Failures of the network, HTTP or parsing end inside
 * these helpers as null, false or a fixed error text, so public calls do not throw for them. ZIPOD
 * reports go to a separate address as a JSON body. SaveMeModel is a bindable help-offer row, and
 * PlanModelApi is the raw plan row.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Dynamic;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using Android.Provider;
using Elmevo.db;
using Elmevo.Models;
using Elmevo.ViewModel;
using Elmevo.ViewModels;
using GardaNor.Views;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;


namespace Elmevo.Services
{
    /// <summary>
    /// Club backend calls: every request is a form POST to the club address with the operation in
    /// the "method" field; replies are JSON objects with "status" and usually "tab".
    /// </summary>
    public partial class ApiService : IApiService
    {
        /// <summary>
        /// One client per ApiService instance, reused for club and ZIPOD requests alike.
        /// </summary>
        private HttpClient _client;

        // Created on first use, so the handler comes from the platform service registered by then.
        private HttpClient Client => _client ??= new HttpClient(DependencyService.Get<IMyOwnNetService>().GetHttpClientHandler());

        // Dates stay the server's text (yyyy-MM-dd); Newtonsoft would otherwise turn them into DateTime.
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        // Dynamic results are ExpandoObjects, so their fields are plain strings ("as string" works on them).
        private static readonly JsonSerializerSettings DynamicSettings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None, Converters = { new ExpandoObjectConverter() } };

        /// <summary>
        /// The empty string when no district is stored; calls without a district argument send this
        /// value as nr_obw or akronim.
        /// </summary>
        private static string District => Preferences.Default.Get("district", string.Empty);

        /// <summary>
        /// The address given by the caller, else the one set at login, else the stored preference.
        /// </summary>
        private static string Url(string address)
        {
            // An empty string counts as absent. For example, a null argument with an empty
            // Settings.Address falls through to the stored "address" preference.
            if (!string.IsNullOrEmpty(address))
                return address;
            if (!string.IsNullOrEmpty(Constants.Settings.Address))
                return Constants.Settings.Address;
            return Preferences.Default.Get("address", string.Empty);
        }

        /// <summary>
        /// Returns the reply body, or null on a network error or an HTTP error status.
        /// </summary>
        private async Task<string> Post(string address, NameValueCollection data)
        {
            try
            {
                // Null values are sent as empty strings, so every key in the collection reaches
                // the server.
                var form = new FormUrlEncodedContent(data.AllKeys.Select(k => new KeyValuePair<string, string>(k, data[k] ?? string.Empty)));
                // Any exception here is caught below, including one from an address the client
                // cannot use, such as an empty one.
                var response = await Client.PostAsync(Url(address), form);
                // A non-success status yields null without reading the body.
                return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : null;
            }
            catch
            {
                // Callers cannot tell a network failure from an HTTP error; both give null.
                return null;
            }
        }

        /// <summary>
        /// The reply body when its status is "OK", otherwise null.
        /// </summary>
        private async Task<string> Json(string address, NameValueCollection data)
        {
            var json = await Post(address, data);
            try
            {
                // A null body or non-JSON text fails in the parse and lands in the catch. A
                // missing "status" casts to null and fails the exact, case-sensitive "OK" test.
                // Either way the result is null.
                return (string)JsonConvert.DeserializeObject<JObject>(json, JsonSettings)["status"] == "OK" ? json : null;
            }
            catch
            {
                return null;
            }
        }

        private async Task<T> Get<T>(string address, NameValueCollection data)
        {
            var json = await Json(address, data);
            // The body is parsed a second time, now into T. For a reference type, default is null.
            return json == null ? default : JsonConvert.DeserializeObject<T>(json, JsonSettings);
        }

        private async Task<bool> Ok(string address, NameValueCollection data)
        {
            // True only when the reply's status is exactly "OK".
            return await Json(address, data) != null;
        }

        /// <summary>
        /// The reply's "Info" text, which the callers show as it is.
        /// </summary>
        private async Task<string> Info(string address, NameValueCollection data)
        {
            try
            {
                // The status is not checked, so the server's text is returned for failures as
                // well. A reply without "Info" gives null, while a null or unparsable body gives
                // the fixed message below.
                return (string)JObject.Parse(await Post(address, data))["Info"];
            }
            catch
            {
                return "Błąd połączenia z serwerem.";
            }
        }

        private async Task<dynamic> Dynamic(string address, NameValueCollection data, bool onlyOk)
        {
            try
            {
                // onlyOk false skips the status test, so the reply object is returned whatever its
                // status says. With onlyOk true, a reply lacking "status" makes the dynamic member
                // access throw, which is caught and turned into null.
                dynamic result = JsonConvert.DeserializeObject<ExpandoObject>(await Post(address, data), DynamicSettings);
                return onlyOk && result.status != "OK" ? null : result;
            }
            catch
            {
                return null;
            }
        }

        private async Task<JArray> Rows(string address, NameValueCollection data)
        {
            // Null when the reply is not OK, or when "tab" is missing or is not a JSON array.
            return (await Get<JObject>(address, data))?["tab"] as JArray;
        }

        // Same hash as Login.CalculateMD5Hash: MD5 of the ASCII bytes as lowercase hex.
        private static string Md5(string input)
        {
            // Characters outside ASCII become '?' before hashing, and null is hashed as the empty
            // string. The 16 hash bytes become 32 hex characters.
            return string.Concat(MD5.HashData(Encoding.ASCII.GetBytes(input ?? string.Empty)).Select(b => b.ToString("x2")));
        }

        private static ObservableCollection<UsesDistrictsModel> Uses(JArray rows)
        {
            if (rows == null)
                return null;
            // Only rows whose anulowano is exactly "T" are dropped; a missing or other value keeps
            // the row, and Cancel carries it on.
            return new ObservableCollection<UsesDistrictsModel>(rows.Where(t => (string)t["anulowano"] != "T").Select(t => new UsesDistrictsModel
            {
                User = (string)t["imie_nazwisko"],
                Name = (string)t["nazwa_low"],
                Name_Miejsce = (string)t["miejsce_pol"],
                Start = (string)t["start_pol"],
                End = (string)t["end_pol"],
                StartH = (string)t["godz_start"],
                EndH = (string)t["godz_end"],
                Cancel = (string)t["anulowano"]
            }));
        }

        private static NameValueCollection Advert(string method, AddAdvertPostModel postModel, string typ, string zasieg, string kategoria)
        {
            // Shared by add and edit. id_ogloszenia is sent in both cases, and the expiry date is
            // always sent as yyyy-MM-dd.
            return new NameValueCollection
            {
                ["method"] = method,
                ["id_ogloszenia"] = postModel.IdOgloszenia,
                ["typ_ogloszenia"] = typ,
                ["zasieg"] = zasieg,
                ["kategoria"] = kategoria,
                ["tytul"] = postModel.TytulOgloszenia,
                ["opis"] = postModel.Opis,
                ["cena"] = postModel.Cena,
                ["max_data"] = postModel.WazneDo.ToString("yyyy-MM-dd"),
                ["telefon"] = postModel.Telefon,
                ["email"] = postModel.Email,
                ["wojewodztwo"] = postModel.Woj,
                ["zdjecie"] = postModel.Zdjecie,
                ["nazwa_zdjecia"] = postModel.NazwaZdjecia,
                ["login"] = Constants.Settings.Login,
                ["id_uzyt"] = Constants.Settings.IDUzytkownika,
                ["akronim"] = District
            };
        }

        /// <summary>
        /// Sends the report to ZIPOD as JSON and returns its report number, or null when it fails.
        /// </summary>
        public async Task<string> ZipodSaveBoar(SaveBoarRequest request)
        {
            try
            {
                // Unlike the club calls, this one sends JSON. Only the HTTP status is checked, and
                // a reply without id_zgloszenia gives null.
                var content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
                var response = await Client.PostAsync(Constants.Settings.ZipodAddress + "api/zgloszenie", content);
                if (!response.IsSuccessStatusCode)
                    return null;
                return JsonConvert.DeserializeObject<ZipodResponse>(await response.Content.ReadAsStringAsync())?.id_zgloszenia;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// A null model.login falls back to the logged-in user's login.
        /// </summary>
        public Task<bool> ZapiszObserwacje(ObserwacjaRequestModel model) => Ok(null, new NameValueCollection
        {
            ["method"] = "ZapiszObserwacje",
            ["login"] = model.login ?? Constants.Settings.Login,
            ["data_obserwacji"] = model.data_obserwacji,
            ["miejsce_obserwacji"] = model.miejsce_obserwacji,
            ["gatunek_zwierzyny"] = model.gatunek_zwierzyny,
            ["ilosc_zwierzyny"] = model.ilosc_zwierzyny,
            ["nr_obw"] = model.nr_obw,
            ["uwagi"] = model.uwagi
        });

        /// <summary>
        /// Uses the stored district rather than an argument.
        /// </summary>
        public Task<ObserwacjeRoot> GetObserwacje() => Get<ObserwacjeRoot>(null, new NameValueCollection { ["method"] = "PokazObserwacje", ["nr_obw"] = District });

        /// <summary>
        /// Server time as seconds from 1970-01-01 of its wall clock (DateTimeService's count).
        /// </summary>
        public async Task<string> GetTime()
        {
            // Null when the call fails or the reply has no "czas".
            return (string)(await Get<JObject>(null, new NameValueCollection { ["method"] = "PokazCzas" }))?["czas"];
        }

        /// <summary>
        /// The address is passed in because this call can run before login has set
        /// Settings.Address.
        /// </summary>
        public Task<bool> LostPass(string imie, string nazwisko, string email, string address) => Ok(address, new NameValueCollection
        {
            ["method"] = "PrzypomnijHaslo",
            ["imie"] = imie,
            ["nazwisko"] = nazwisko,
            ["email"] = email
        });

        /// <summary>
        /// Returns null for any failure, like the other Get wrappers.
        /// </summary>
        public Task<PlanPracPracownicyResp> PokazPracownikow(string idPlanu) => Get<PlanPracPracownicyResp>(null, new NameValueCollection { ["method"] = "PokazPracownikow", ["IdPlanu"] = idPlanu });

        public Task<bool> KasujPracownika(string idPracy) => Ok(null, new NameValueCollection { ["method"] = "KasujPracownika", ["IdPracyMysliwi"] = idPracy });

        public Task<bool> ZapiszPracownika(PlanPracResponseValues val) => Ok(null, new NameValueCollection
        {
            ["method"] = "ZapiszPracownika",
            ["IdPlanu"] = val.IdPlanu,
            ["login"] = Constants.Settings.Login,
            ["id_uzyt"] = Constants.Settings.IDUzytkownika,
            ["UwagiMysliwego"] = val.MojeUwagi,
            ["nr_obw"] = val.NrObwodu
        });

        public Task<PlanPracResponse> PokazPlanPrac(string nrObw) => Get<PlanPracResponse>(null, new NameValueCollection { ["method"] = "PokazPlanPrac", ["nr_obw"] = nrObw });

        public Task<PokazKaseResponse> PokazKase(string login, string address) => Get<PokazKaseResponse>(address, new NameValueCollection { ["method"] = "PokazKase", ["login"] = login });

        public Task<PokazRozliczeniazPozyskaniaModel> PokazRozliczeniazPozyskania(string login, string address) => Get<PokazRozliczeniazPozyskaniaModel>(address, new NameValueCollection { ["method"] = "PokazRozliczeniazPozyskania", ["login"] = login });

        public Task<UrodzinyRoot> Urodziny() => Get<UrodzinyRoot>(null, new NameValueCollection { ["method"] = "Urodziny", ["nr_obw"] = District });

        public Task<OdstrzalyModel> MojeOdstrzaly() => Get<OdstrzalyModel>(null, new NameValueCollection { ["method"] = "MojeOdstrzaly", ["login"] = Constants.Settings.Login });

        /// <summary>
        /// The reply object is returned whatever its status, so the caller reads status and message
        /// itself.
        /// </summary>
        public Task<dynamic> EdytujOgloszenie(AddAdvertPostModel postModel, string typ, string zasieg, string kategoria) => Dynamic(null, Advert("EdytujOgloszenie", postModel, typ, zasieg, kategoria), false);

        /// <summary>
        /// Only the advert id and the current user id are sent.
        /// </summary>
        public Task<dynamic> RemoveAd(string adId) => Dynamic(null, new NameValueCollection
        {
            ["method"] = "KasujOgloszenie",
            ["id_ogloszenia"] = adId,
            ["id_uzyt"] = Constants.Settings.IDUzytkownika
        }, false);

        public Task<dynamic> AddAdvert(AddAdvertPostModel postModel, string typ, string zasieg, string kategoria) => Dynamic(null, Advert("DodajOgloszenie", postModel, typ, zasieg, kategoria), false);

        /// <summary>
        /// The caller supplies the login, user id and akronim here instead of the stored values.
        /// </summary>
        public Task<AdvertsResponse> GetAdverts(string typOgloszenia, string zasieg, string kategoria, string nazwiskoImie, string id, string akronim) => Get<AdvertsResponse>(null, new NameValueCollection
        {
            ["method"] = "PokazOgloszenia",
            ["typ_ogloszenia"] = typOgloszenia,
            ["zasieg"] = zasieg,
            ["kategoria"] = kategoria,
            ["login"] = nazwiskoImie,
            ["id_uzyt"] = id,
            ["akronim"] = akronim
        });

        public Task<AdsCategories> GetAdvertCategories() => Get<AdsCategories>(null, new NameValueCollection { ["method"] = "PokazKategorieOgloszen" });

        /// <summary>
        /// The custom TimeSpan format writes hours and minutes as two digits each and ignores days;
        /// for example, 7 hours 5 minutes becomes "07:05". The flags are sent as "1" or "0", and
        /// the caller gets the server's text from Info.
        /// </summary>
        public Task<string> SaveHelpMe(SaveMeModel model) => Info(null, new NameValueCollection
        {
            ["method"] = "ZapiszPomocnaDlon",
            ["login"] = Constants.Settings.Login,
            ["nr_obw"] = District,
            ["godzina_od"] = model.FromDate.ToString(@"hh\:mm"),
            ["godzina_do"] = model.DueDate.ToString(@"hh\:mm"),
            ["postrzalek"] = model.Dog ? "1" : "0",
            ["terenowka"] = model.MountaingVehicle ? "1" : "0",
            ["traktor"] = model.Vehicle ? "1" : "0",
            ["rece"] = model.CanHelp ? "1" : "0",
            ["usun"] = model.Remove ? "1" : "0"
        });

        public Task<Root> GetHelpMe() => Get<Root>(null, new NameValueCollection { ["method"] = "PokazPomocnaDlon", ["nr_obw"] = District });

        /// <summary>
        /// A null us or zamieszkaly value stays null and is sent as an empty field. The birth date
        /// is always formatted as yyyy-MM-dd.
        /// </summary>
        public Task<String> ZapiszDaneUzytkownika(Elmevo.ViewModel.Tab tab) => Info(null, new NameValueCollection
        {
            ["method"] = "ZapiszDaneUzytkownika",
            ["id_uzyt"] = Constants.Settings.IDUzytkownika,
            ["imie_nazwisko"] = tab.imie_nazwisko,
            ["email"] = tab.email,
            ["telefon"] = tab.telefon,
            ["us"] = tab.us?.ToString(),
            ["pesel"] = tab.pesel,
            ["nip"] = tab.nip,
            ["powiat"] = tab.powiat,
            ["poczta"] = tab.poczta,
            ["miasto"] = tab.miasto,
            ["kod"] = tab.kod,
            ["wojewodztwo"] = tab.wojewodztwo,
            ["kraj"] = tab.kraj,
            ["gmina"] = tab.gmina,
            ["nrdomu"] = tab.nrdomu,
            ["nrlokalu"] = tab.nrlokalu,
            ["ulica"] = tab.ulica,
            ["data_urodzenia"] = tab.DataUrodzenia.ToString("yyyy-MM-dd"),
            ["zamieszkalyokreg"] = tab.zamieszkalyokreg?.ToString(),
            ["zamieszkalypowiat"] = tab.zamieszkalypowiat?.ToString()
        });

        public Task<UserModel> PokazDaneUsera(string userId) => Get<UserModel>(null, new NameValueCollection { ["method"] = "PokazDaneUsera", ["id_uzyt"] = userId });

        public Task<UsResponse> PokazUS() => Get<UsResponse>(null, new NameValueCollection { ["method"] = "PokazUS" });

        public Task<SzkodaLowieckaResponse> PokazSzkody(string nrObw) => Get<SzkodaLowieckaResponse>(null, new NameValueCollection { ["method"] = "PokazSzkody", ["nr_obw"] = nrObw });

        /// <summary>
        /// All three dates use the same yyyy-MM-dd text, and the other fields pass through as the
        /// model holds them.
        /// </summary>
        public Task<bool> ZapiszSzkode(SzkodaLowieckaModel model) => Ok(null, new NameValueCollection
        {
            ["method"] = "ZapiszSzkode",
            ["login"] = Constants.Settings.Login,
            ["nr_obw"] = model.Obwod,
            ["miejsce_szkody"] = model.MiejsceSzkody,
            ["imie_nazwisko_zglaszajacego"] = model.ImieNazwisko,
            ["miejscowosc_rolnika"] = model.MiejsceZamieszkania,
            ["telefon_rolnika"] = model.Telefon,
            ["ulica_rolnika"] = model.UlicaRolnika,
            ["kod_rolnika"] = model.KodRolnika,
            ["wojewodztwo"] = model.Wojewodztwo,
            ["powiat"] = model.Powiat,
            ["gmina"] = model.Gmina,
            ["data_zgloszenia_szkody"] = model.DataZgloszenia.ToString("yyyy-MM-dd"),
            ["data_szacowania_wstepnego"] = model.DataOgledzin.ToString("yyyy-MM-dd"),
            ["data_zbioru"] = model.DataZbioru.ToString("yyyy-MM-dd"),
            ["rodzaj_uprawy"] = model.RodzajUprawy,
            ["gatunek_szkodnika"] = model.GatunekZwierzyny,
            ["stan_uprawy"] = model.StanIJakosc,
            ["powierzchnia_ogolna"] = model.ObszarUprawy,
            ["powierzchnia_zredukowana"] = model.SzacunkowyUszkodzonyObszar,
            ["stopien_zniszczenia"] = model.SzacunkowyUszkodzonyProcent,
            ["kom_WODR"] = model.PrzedstawicielWojewodztwa,
            ["kom_KL"] = model.PrzedstawicielDzierzawcy,
            ["kom_POSZK"] = model.PrzedstawicielPoszkodowanego,
            ["uwagi"] = model.Zastrzezenia
        });

        public Task<Rolnicy> DaneRolnika() => Get<Rolnicy>(null, new NameValueCollection { ["method"] = "DaneRolnika", ["nr_obw"] = District });

        public async Task<List<string>> PokazObwody()
        {
            var result = await Get<JObject>(null, new NameValueCollection { ["method"] = "PokazObwody" });
            // Null when the call fails or the reply has no "obwody"; otherwise one nr_obw per
            // entry, in reply order.
            return result?["obwody"]?.Select(x => (string)x["nr_obw"]).ToList();
        }

        public async Task<string> GetVersion()
        {
            return (string)(await Get<JObject>(null, new NameValueCollection { ["method"] = "PokazWersje" }))?["wersja"];
        }

        /// <summary>
        /// Both passwords travel as MD5 hashes, like the login's.
        /// </summary>
        public Task<string> ChangePass(string address, string oldPass, string newPass, string userId) => Info(address, new NameValueCollection
        {
            ["method"] = "ZmienHaslo",
            ["id_uzyt"] = userId,
            ["stare_haslo"] = Md5(oldPass),
            ["nowe_haslo"] = Md5(newPass)
        });

        /// <summary>
        /// Succeeds only on an OK status.
        /// </summary>
        public Task<bool> EdycjaWpisu(string address, string userId, string edycjaWpisu) => Ok(address, new NameValueCollection
        {
            ["method"] = "EdycjaWpisu",
            ["id_uzyt"] = userId,
            ["edycja_wpisu"] = edycjaWpisu
        });

        public async Task<ObservableCollection<Hunters>> PokazAdresLowczego(string address)
        {
            var rows = await Rows(address, new NameValueCollection { ["method"] = "PokazAdresLowczego", ["nr_obw"] = District });
            // Each lowczy's email becomes a Hunters entry's Name.
            return rows == null ? null : new ObservableCollection<Hunters>(rows.Select(x => new Hunters { Name = (string)x["email"] }));
        }

        public async Task<ObservableCollection<Animals>> PokazGatunki(string selectedDistrict)
        {
            var rows = await Rows(null, new NameValueCollection { ["method"] = "PokazGatunki", ["nr_obw"] = selectedDistrict });
            return rows == null ? null : new ObservableCollection<Animals>(rows.Select(x => new Animals { Name = (string)x["gatunek"] }));
        }

        /// <summary>
        /// True when a message of the district is still valid today.
        /// </summary>
        public async Task<bool> IsNewMessage(string login, string selectedDistrict, string address)
        {
            var rows = await Rows(address, new NameValueCollection { ["method"] = "PokazKomunikaty", ["nr_obw"] = selectedDistrict, ["login"] = login });
            // Zero-padded year-month-day text sorts in the same order as the dates, so an ordinal
            // comparison of at least zero means the message is still valid today. A missing
            // data_do compares as less than today and does not count.
            return rows != null && rows.Any(x => string.CompareOrdinal((string)x["data_do"], DateTime.Now.ToString("yyyy-MM-dd")) >= 0);
        }

        public Task<bool> SaveEconomicWork(string login, string desc, string execDate, string hoursCount, string selectedDistrict, string address, string creator) => Ok(address, new NameValueCollection
        {
            ["method"] = "ZapiszPraceGospodarcza",
            ["login"] = login,
            ["opis"] = desc,
            ["data_wykonania"] = execDate,
            ["ilosc_godzin"] = hoursCount,
            ["nr_obw"] = selectedDistrict,
            ["imie_nazwisko"] = creator
        });

        public async Task<EconomicWorkResponse> GetEconomicWork(string login, string selectedDistrict, string address)
        {
            var json = await Json(address, new NameValueCollection { ["method"] = "PokazPraceGospodarcze", ["login"] = login, ["nr_obw"] = selectedDistrict });
            // Json has already required an OK status before the text is handed to FromJson.
            return json == null ? null : EconomicWorkResponse.FromJson(json);
        }

        public async Task<ShowBalanceResponse> ShowBalance(string login, string address)
        {
            var json = await Json(address, new NameValueCollection { ["method"] = "PokazSaldo", ["login"] = login });
            return json == null ? null : ShowBalanceResponse.FromJson(json);
        }

        /// <summary>
        /// The page builds the whole form (method ZapiszPolowanie); the reply's status may also be
        /// "Dublet" or "Pauza", so it is returned whatever it says.
        /// </summary>
        public Task<dynamic> SaveHunting(NameValueCollection data, string address) => Dynamic(address, data, false);

        /// <summary>
        /// Bookings of the district that overlap the given window and are not cancelled.
        /// </summary>
        public async Task<ObservableCollection<UsesDistrictsModel>> GetUsesDistricts(string selected_district, string address, string startPol, string endPol, string godzStart, string godzEnd)
        {
            return Uses(await Rows(address, new NameValueCollection
            {
                ["method"] = "PokazZajeteLowiska",
                ["nr_obw"] = selected_district,
                ["start_pol"] = startPol,
                ["end_pol"] = endPol,
                ["godz_start"] = godzStart,
                ["godz_end"] = godzEnd
            }));
        }

        /// <summary>
        /// The valid permits of the named hunter (login here is the chosen hunter's name), or null
        /// when there is none.
        /// </summary>
        public async Task<dynamic> GetShootNumber(string selected_district, string login, string address)
        {
            // onlyOk true makes any status other than OK give null.
            var result = await Dynamic(address, new NameValueCollection { ["method"] = "PokazOdstrzaly", ["nr_obw"] = selected_district, ["imie_nazwisko"] = login }, true);
            return result?.tab;
        }

        public async Task<ObservableCollection<Hunters>> GetSurnames(string address)
        {
            // This call sends no district; the list is whatever the server returns for the club.
            var rows = await Rows(address, new NameValueCollection { ["method"] = "PokazMysliwych" });
            return rows == null ? null : new ObservableCollection<Hunters>(rows.Select(x => new Hunters { Name = (string)x["imie_nazwisko"] }));
        }

        /// <summary>
        /// Returns the whole reply object, but only when its status is OK.
        /// </summary>
        public Task<dynamic> GetDistricts(string selected_district, string address) => Dynamic(address, new NameValueCollection { ["method"] = "PokazLowiska", ["nr_obw"] = selected_district }, true);

        /// <summary>
        /// The map objects of the chosen hunting ground (their "name" is the place within it).
        /// </summary>
        public async Task<dynamic> GetNewDistricts(string selected_district, string address, bool huntingVisible, string nameHunting1, string nameHunting2)
        {
            var result = await Dynamic(address, new NameValueCollection { ["method"] = "PokazMape", ["nr_obw"] = selected_district }, true);
            // With onlyOk, a null here means the call failed or the status was not OK.
            if (result?.tab == null)
                return null;
            string name = huntingVisible ? nameHunting1 : nameHunting2;
            // ExpandoObjectConverter turns the JSON array into a List of ExpandoObjects. Each one
            // is kept when its nazwa_low equals the first name if huntingVisible, otherwise the
            // second.
            return ((List<object>)result.tab).Cast<dynamic>().Where(x => (string)x.nazwa_low == name).ToList();
        }

        public async Task<ObservableCollection<PlanModel>> GetPlans(string address, string district)
        {
            var rows = await Rows(address, new NameValueCollection { ["method"] = "PokazPlan", ["nr_obw"] = district });
            // ToObject maps the reply fields onto PlanModelApi by name. No is each row's position
            // counting from 1, so the third row gets "3".
            return rows == null ? null : new ObservableCollection<PlanModel>(rows.ToObject<List<PlanModelApi>>().Select((x, i) => new PlanModel
            {
                No = (i + 1).ToString(),
                Animal = x.Gatunek,
                CountPlanned = x.Planowano,
                CountDone = x.Wykonano,
                CountLeft = x.Pozostalo
            }));
        }

        /// <summary>
        /// The same PokazKomunikaty call as IsNewMessage, but the login always comes from settings
        /// and the whole reply object is returned.
        /// </summary>
        public Task<dynamic> GetCommunicates(string address, string district) => Dynamic(address, new NameValueCollection { ["method"] = "PokazKomunikaty", ["nr_obw"] = district, ["login"] = Constants.Settings.Login }, true);

        public async Task<ObservableCollection<UsesDistrictsModel>> GetActualEvidence(string address, string district)
        {
            // Uses the same row filter and mapping as GetUsesDistricts, with no time window sent.
            return Uses(await Rows(address, new NameValueCollection { ["method"] = "PokazEwidencjeAktualne", ["nr_obw"] = district }));
        }

        /// <summary>
        /// The same request as GetNewDistricts, without filtering by hunting ground.
        /// </summary>
        public Task<dynamic> ShowMap(string selectedDistrict, string address) => Dynamic(address, new NameValueCollection { ["method"] = "PokazMape", ["nr_obw"] = selectedDistrict }, true);

        public async Task<ShowDetailedMapModel> GetDetailedMap(string selectedDistrict, string address)
        {
            var json = await Json(address, new NameValueCollection { ["method"] = "PokazSzczegolyMapy", ["nr_obw"] = selectedDistrict });
            return json == null ? null : ShowDetailedMapModel.FromJson(json);
        }

        public Task<Boolean> ReportDetectedAccident(String nameAndFamilyName, String alarmPhoneNumber, double lat, double lon) => Ok(null, new NameValueCollection
        {
            ["method"] = "ZglosWypadek",
            ["login"] = nameAndFamilyName,
            ["telefon"] = alarmPhoneNumber,
            ["lat"] = lat.ToString(CultureInfo.InvariantCulture),
            ["lon"] = lon.ToString(CultureInfo.InvariantCulture)
        });

        /// <summary>
        /// Null unless the reply is OK and deserializes into the root type.
        /// </summary>
        public Task<ResolutionsRoot> ShowResolutions() => Get<ResolutionsRoot>(null, new NameValueCollection { ["method"] = "PokazUchwaly" });

        public Task<ResolutionAttachmentsRoot> ShowResolutionAttachments(string resolutionId) => Get<ResolutionAttachmentsRoot>(null, new NameValueCollection { ["method"] = "PokazZalacznikiUchwaly", ["id_uchwaly"] = resolutionId });
    }

    /// <summary>
    /// One help-offer entry that a page can bind to. Each setter raises a property change, and
    /// SaveHelpMe sends its times and flags.
    /// </summary>
    public class SaveMeModel : BaseViewModel
    {
        [Newtonsoft.Json.JsonIgnore]
        public string nazwisko_imie { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public string telefon { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        private TimeSpan _fromDate;
        [Newtonsoft.Json.JsonIgnore]
        private TimeSpan _dueDate;
        [Newtonsoft.Json.JsonIgnore]
        private bool _dog;
        [Newtonsoft.Json.JsonIgnore]
        private bool _vehicle;
        [Newtonsoft.Json.JsonIgnore]
        private bool _canHelp;
        [Newtonsoft.Json.JsonIgnore]
        private bool _mountainVehicle;
        /// <summary>
        /// SaveHelpMe sends only the hours and minutes of this value.
        /// </summary>
        public TimeSpan FromDate
        {
            get => _fromDate;
            set
            {
                _fromDate = value;
                RaisePropertyChanged(nameof(FromDate));
            }
        }

        public TimeSpan DueDate
        {
            get => _dueDate;
            set
            {
                _dueDate = value;
                RaisePropertyChanged(nameof(DueDate));
            }
        }

        public bool Dog
        {
            get => _dog;
            set
            {
                _dog = value;
                RaisePropertyChanged(nameof(Dog));
            }
        }

        public bool Vehicle
        {
            get => _vehicle;
            set
            {
                _vehicle = value;
                RaisePropertyChanged(nameof(Vehicle));
            }
        }

        public bool CanHelp
        {
            get => _canHelp;
            set
            {
                _canHelp = value;
                RaisePropertyChanged(nameof(CanHelp));
            }
        }

        /// <summary>
        /// Sent by SaveHelpMe as the terenowka flag.
        /// </summary>
        public bool MountaingVehicle
        {
            get => _mountainVehicle;
            set
            {
                _mountainVehicle = value;
                RaisePropertyChanged(nameof(MountaingVehicle));
            }
        }
        
        /// <summary>
        /// No change notification is raised; SaveHelpMe sends this value as usun.
        /// </summary>
        public bool Remove { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public Command ContactCommand
        {
            get
            {
                // Each read creates a new Command. Cancelling or dismissing the sheet matches
                // neither choice, so nothing happens.
                return new Command(async () =>
                {
                    string result = await Application.Current.MainPage.DisplayActionSheet("Wybierz akcję", "Anuluj", "", "Zadzwoń", "SMS");
                    if (result == "Zadzwoń")
                    {
                        // Calling is attempted only on Android; on other platforms the call choice
                        // does nothing.
                        if (DeviceInfo.Platform == DevicePlatform.Android)
                            await Launcher.OpenAsync(new Uri("tel:" + telefon));
                    }

                    else if (result == "SMS" && Sms.Default.IsComposeSupported)
                    {
                        // Opens the SMS composer with an empty body addressed to telefon, and only
                        // where composing is supported.
                        SmsMessage message = new SmsMessage("", telefon);
                        await Sms.Default.ComposeAsync(message);
                    }


                }
                );
            }
        }
    }

    /// <summary>
    /// The raw shape of a PokazPlan row; every count stays as text and is copied into PlanModel
    /// unchanged.
    /// </summary>
    public class PlanModelApi
    {
        public string Gatunek { get; set; }
        public string Planowano { get; set; }
        public string Wykonano { get; set; }
        public string Pozostalo { get; set; }
    }
}
