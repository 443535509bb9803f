/*
 * Saves the edited result of a hunt by sending two POST requests to the same address, with checks
 * before and between them that can stop the save with an alert. The first request asks the server
 * whether the new end time would create a duplicate. Only when it does not is the full record
 * built: form fields, photos, and one numbered set of keys for each shot animal row. That record
 * goes out as the second request. With the ZIPOD setting on, boar rows may first be sent to ZIPOD,
 * and each returned value is stored in the record. Each handled exit hides the overlay and
 * spinner, and a reply with status OK moves on to the Ewidencja page.
 */
using Microsoft.Maui.Controls.Shapes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using Elmevo.Constants;
using Elmevo.Services;

namespace GardaNor;

public partial class Edycja : ContentPage
{
    /// <summary>
    /// zakonczTeraz ends the hunt at the current moment instead of at the picked end time.
    /// </summary>
    async Task SaveHuntResult(bool zakonczTeraz)
    {
        // When ToNine is "1" and the hunt runs past its start day, the end hour is capped. Only
        // the two hour digits of the time string are compared: "10:15:00" gives 10 and is refused,
        // while "09:45:00" gives 9 and passes.
        if (ToNine.Equals("1") && data_end.Date > StartDate.Date)
        {
            if (int.Parse(Hours2.Time.ToString().Substring(0, 2)) > 9)
            {
                OverlayShadow.IsVisible = false; Spinner.IsVisible = false;
                await DisplayAlert("Edycja", "Możesz ustawić polowanie maksymalnie do godziny 9:00.", "OK");
                Hours2.TextColor = Colors.Red;
                return;
            }
        }
        
        // One client serves both requests and is disposed when the method returns.
        using var client = new WebClient();// Utwórz nowy klient

        var godzinaKoncowa = Hours2.Time.ToString();

        // With zakonczTeraz the end time becomes the current clock time. The duplicate check below
        // pairs it with data_end's date, while values2 sends today's date and the current time
        // instead.
        if (zakonczTeraz)
        {
            godzinaKoncowa = DateTime.Now.ToString("HH:mm:ss");
        }

        //dublety


        var values = new NameValueCollection
        {
            { "method", "ProbaDubletu" },
            { "str_end_pol", DateTimeService.ConvertToUnixTime(DateTime.Parse($"{data_end.Date.Value.ToString("yyyy-MM-dd")} {godzinaKoncowa}")).ToString() },
            { "imie_nazwisko", name.Text },
            { "id_book", idbook.Text }
        };



        // A check that cannot be made (no connection, a server error or an unreadable reply)
        // stops the save with a message.
        try
        {
            // Odbierz odpowiedź w postaci tablicy bajtów
            var response = await client.UploadValuesTaskAsync(address, "POST", values);

            // Dekoduj tablicę bajtów jako string z formatowaniem UTF-8
            var responseInString = string.Empty;
            responseInString = Encoding.UTF8.GetString(response);
            // An empty reply counts as no duplicate, and any status other than "Dublet" lets the
            // save go on.
            if (responseInString != "")
            {
                dynamic dyn = JObject.Parse(responseInString);
                // dyn.Info carries the server's explanation, shown as the alert text.
                if (dyn.status.ToString() == "Dublet")
                {
                    OverlayShadow.IsVisible = false; Spinner.IsVisible = false;
                    await DisplayAlert("Błąd zmiany zakończenia polowania", dyn.Info.ToString(), "OK");
                    return;
                }
            }
        }
        catch
        {
            OverlayShadow.IsVisible = false; Spinner.IsVisible = false;
            await DisplayAlert("Edycja", "Niepowodzenie autoryzacji lub błąd API", "OK");
            return;
        }

        // str_end_pol and str_start_pol are Unix times from DateTimeService, and end_pol and
        // start_pol are plain dates. login is sent both as the author and as the corrector
        // (poprawial).
        var values2 = new NameValueCollection
        {
            { "method", "ZapiszWynikPolowania" },
            { "str_end_pol", !zakonczTeraz ? DateTimeService.ConvertToUnixTime(DateTime.Parse($"{data_end.Date.Value.ToString("yyyy-MM-dd")} {godzinaKoncowa}")).ToString() : DateTimeService.ConvertToUnixTime(DateTime.Now).ToString() },
            { "str_start_pol", DateTimeService.ConvertToUnixTime(DateTime.Parse($"{StartDate.Date.ToString("yyyy-MM-dd")} {hourStart}")).ToString() },
            { "start_pol", StartDate.Date.ToString("yyyy-MM-dd") },
            { "end_pol", !zakonczTeraz ? data_end.Date.Value.ToString("yyyy-MM-dd") : DateTime.Now.ToString("yyyy-MM-dd") },
            { "login", login },
            { "nr_obw", selected_district },
            { "ilosc_shot", shoots.Text },
            { "info", comments.Text },
            { "smsinfo", sms },
            { "nr_rejestracyjny", plate },
            { "miejscowosc", city },
            { "marka_pojazdu", mark },
            { "id_book", idbook.Text },
            { "imie_nazwisko", name.Text },
            { "poprawial", login },
            { "miejsce_pol", miejsce_pol.Text },
            { "nazwa_low_miejsce", nazwa_low_miejsce.Text },
        };





        // Each entry's photos take a block of three keys, so entry 1's second photo becomes Photo4
        // (1*3+1).
        for (int i = 0; i < zdjeciaZipod.Count; i++)
        {
            var innerList = zdjeciaZipod[i];
            for (int j = 0; j < innerList.Count; j++)
            {
                var photo = innerList[j];
                var key = $"Photo{i * 3 + j}";
                values2[key] = photo;
            }
        }

        // Dropping the last three characters turns "14:30:00" into "14:30". A string shorter than
        // three characters, such as an empty time, makes Remove throw, and the save stops here.
        try { values2["godz_end"] = godzinaKoncowa.Remove(godzinaKoncowa.Length - 3); }
        catch
        {
            OverlayShadow.IsVisible = false; Spinner.IsVisible = false;
            await DisplayAlert("Edycja", "Formularz jest nie poprawnie wypełniony. Godzina końcowa nie została poprawnie uzupełniona", "OK");
            return;
        }
        try { values2["godz_start"] = hourStart.Remove(hourStart.Length - 3); }
        catch
        {
            OverlayShadow.IsVisible = false; Spinner.IsVisible = false;
            await DisplayAlert("Edycja", "Formularz jest nie poprawnie wypełniony. Problem z pobraniem godziny startowej, spróbuj ponownie.", "OK");
            return;
        }

        // With nothing picked, SelectedIndex is -1, the lookup throws and the address is sent
        // empty.
        try { values2["adres_lowczego"] = hunterMails.Items[hunterMails.SelectedIndex]; }
        catch { values2["adres_lowczego"] = string.Empty; }
        values2["dewizowe"] = hunt_ex.IsToggled ? "dewizowe" : string.Empty;
        values2["anulowano"] = cancel.IsToggled ? "T" : "N";
        values2["powiadom_lowczego"] = mail.IsToggled ? "1" : "0";

        // zipodIndex counts the boar rows that pass through the ZIPOD step, separately from the
        // row index i. sendToZipod stays null until the user is asked, so one answer covers all
        // rows of this save.
        int zipodIndex = 0;
        bool? sendToZipod = null;

        //ZIPOD

        for (int i = 0; i <= _type.Count - 1; i++)
        {
            // Rows with no animal picked, or with an empty item, add no keys, so the row numbers
            // in the keys can have gaps.
            if (_type[i].SelectedIndex != -1)
            {
                if (_type[i].Items[_type[i].SelectedIndex].ToString() != string.Empty)
                {
                    // The values come from parallel lists indexed by row, so _count, _destination,
                    // _marker, _weight and both picker lists must have an entry for every _type
                    // row.
                    values2[$"animals{i}"] = _type[i].Items[_type[i].SelectedIndex].ToString();
                    values2[$"ilosc{i}"] = _count[i].Text;
                    values2[$"przeznaczenie{i}"] = _destination[i].Items[_destination[i].SelectedIndex].ToString();

                    // A shot number is required and sent only when the setting reads "1".
                    if (Settings.OdstrzałyJednoznaczne == "1")
                        values2[$"nr_odst{i}"] = _nrOdstrz[i].Items[_nrOdstrz[i].SelectedIndex].ToString();

                    values2[$"nr_znacznika{i}"] = _marker[i].Text;
                    values2[$"masa{i}"] = _weight[i].Text;
                    values2[$"datapozyskania{i}"] = _datePickers[i].Date.Value.ToString("yyyy-MM-dd");
                    // The date and time of the kill come from the row's own pickers, with the time
                    // formatted as "hh:mm".
                    values2[$"godzinapozyskania{i}"] = _timePickers[i].Time.Value.ToString(@"hh\:mm");
                    //ZIPOD
                    if (Settings.DodatkoweInfoDziki && (_type[i].SelectedItem as Elmevo.db.Animals)?.Name == "Dzik")
                    {
                        // A boar row needs an age before anything else is checked.
                        if (string.IsNullOrEmpty(_wiek[i].Text))
                        {
                            OverlayShadow.IsVisible = false; Spinner.IsVisible = false;
                            await DisplayAlert("Edycja", "Brak podanego wieku dzika.", "OK");
                            return;
                        }

                        // Coordinates that cannot be read as numbers stop the save as well; the
                        // entry's own check has already shown them in red.
                        if (!string.IsNullOrEmpty(_latEntry[i].Text) && !double.TryParse(_latEntry[i].Text.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _)
                            || !string.IsNullOrEmpty(_lonEntry[i].Text) && !double.TryParse(_lonEntry[i].Text.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _))
                        {
                            OverlayShadow.IsVisible = false; Spinner.IsVisible = false;
                            await DisplayAlert("Edycja", "Formularz jest nie poprawnie wypełniony. Wprowadź lokalizację.", "OK");
                            return;
                        }

                        values2[$"wiek{i}"] = _wiek[i].Text;
                        // Sex is optional here; with nothing selected, the value is null.
                        values2[$"plec{i}"] = _plec[i].SelectedItem?.ToString();
                        values2[$"miejscepozyskania{i}"] = _placeEntry[i].Text;
                        // A decimal comma is read as a dot, as the entry's own check reads it, and the
                        // number is printed with any decimal comma made a dot, so "52,1" and "52.1"
                        // are both sent as "52.1". An empty label is sent as "0".
                        values2[$"lat{i}"] = !string.IsNullOrEmpty(_latEntry[i].Text) ? double.Parse(_latEntry[i].Text.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture).ToString().Replace(',', '.') : "0";
                        values2[$"lon{i}"] = !string.IsNullOrEmpty(_lonEntry[i].Text) ? double.Parse(_lonEntry[i].Text.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture).ToString().Replace(',', '.') : "0";

                        try
                        {
                            // If zipodNr has no value for this row, the exception is ignored and
                            // the key is not set here.
                            values2[$"zipod{zipodIndex}"] = zipodNr[i];
                        }
                        catch
                        {
                        }



                        // Settings.SendZipod gates the whole ZIPOD step; with it off, zipodIndex
                        // never advances.
                        if (Settings.SendZipod)
                        {
                            // Only rows whose zipodIndex is above wpisyZipod are offered to ZIPOD.
                            // With wpisyZipod = 1, the boar rows at zipodIndex 0 and 1 only
                            // advance the counter, and the next one is sent.
                            if (wpisyZipod < zipodIndex)
                            {
                                //ustawienie zapytania o zgodę na zapis pozyskania w zipodzie - wspólnie dla wszystkich pozyskań
                                if (sendToZipod == null)
                                {

                                    // The question is asked on the app's main page at most once
                                    // per save; later rows reuse the answer.
                                    sendToZipod = await Application.Current.MainPage.DisplayAlert($"Zapis do ZIPOD",
                                                           $"Czy chcesz wysłać dane do ZIPOD?", "Tak", "Nie");
                                    
                                    
                                }

                                //jesli true wysylamy do Zipoda
                                if (sendToZipod.HasValue && sendToZipod.Value)
                                {
                                    // Both coordinates must be filled in here, whereas the earlier
                                    // check only refused text that is not a number.
                                    if (!string.IsNullOrEmpty(_latEntry[i].Text) &&
                                        !string.IsNullOrEmpty(_lonEntry[i].Text))
                                    {
                                        // ZIPOD submission also needs at least one photo for this
                                        // row.
                                        if (zdjeciaZipod[i].Count == 0)
                                        {
                                            OverlayShadow.IsVisible = false;
                                            Spinner.IsVisible = false;
                                            await DisplayAlert("Edycja",
                                                "Formularz jest nie poprawnie wypełniony. Dodaj zdjęcia.",
                                                "OK");
                                            return;
                                        }

                                        // The request is built from the row. A district containing
                                        // "s" is reported as a sanitary cull, with the "s" removed
                                        // from the district number. The weight is rounded to a
                                        // whole number, so 85.5 gives 86. The e-mail falls back
                                        // from the hunter's address to the settings' address, then
                                        // to empty.
                                        var pozyskaniezipod = new SaveBoarRequest()
                                        {
                                            opis = comments.Text,
                                            client_id = Guid.NewGuid().ToString(),
                                            data = _datePickers[i].Date.Value.ToString("yyyy-MM-dd"),
                                            godzina = _timePickers[i].Time.Value.ToString(@"hh\:mm"),
                                            lat = string.IsNullOrEmpty(_latEntry[i].Text)
                                                ? 0f
                                                : float.Parse(_latEntry[i].Text.Replace(',', '.'),
                                                    System.Globalization.CultureInfo.InvariantCulture),
                                            lng = string.IsNullOrEmpty(_lonEntry[i].Text)
                                                ? 0f
                                                : float.Parse(_lonEntry[i].Text.Replace(',', '.'),
                                                    System.Globalization.CultureInfo.InvariantCulture),
                                            dzik = "odstrzelony",
                                            typ_odstrzalu = selected_district.Contains("s") ? "sanitarny" : "polowanie",
                                            wiek = ZipodWiek(_wiek[i].Text),
                                            plec = ZipodPlec(_plec[i].SelectedItem?.ToString()),
                                            zgoda = 1,
                                            created = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                                            objawy_chorobowe = "nie",
                                            zdjecia = zdjeciaZipod[i].Count == 0
                                                ? new string[3]
                                                : zdjeciaZipod[i].ToArray(),
                                            waga = Convert.ToInt32(float.Parse(_weight[i].Text.Replace(',', '.'),
                                                System.Globalization.CultureInfo.InvariantCulture)),
                                            nr_znacznika = _marker[i].Text,
                                            imie_nazwisko = name.Text,
                                            nr_obwodu = selected_district.Replace("s", ""),
                                            email = !string.IsNullOrEmpty(emailMysliwego)
                                                ? emailMysliwego
                                                : !string.IsNullOrEmpty(Settings.ZipodEmail)
                                                    ? Settings.ZipodEmail
                                                    : "",
                                            tel = !string.IsNullOrEmpty(telefonMysliwego)
                                                ? telefonMysliwego
                                                : "123456789",
                                        };

                                        // The returned string replaces any zipodNr value stored
                                        // under this zipod key. An empty result is still stored,
                                        // but no confirmation is shown.
                                        var resultzipod = await App.ApiService.ZipodSaveBoar(pozyskaniezipod);
                                        values2[$"zipod{zipodIndex}"] = resultzipod;

                                        if (!string.IsNullOrEmpty(resultzipod))
                                        {
                                            await Application.Current.MainPage.DisplayAlert(
                                            "Zgłoszenie ZIPOD",
                                            "Zapisano poprawnie w systemie ZIPOD. Naciśnij OK i poczekaj na kolejny komunikat... ",
                                            "OK");
                                        }
                                    }
                                    else
                                    {
                                        //Nie wprowadzono danych
                                        OverlayShadow.IsVisible = false; Spinner.IsVisible = false;
                                        await DisplayAlert("Edycja", "Formularz jest nie poprawnie wypełniony. Wprowadź lokalizację.", "OK");
                                        return;
                                    }

                                }
                                else
                                {
                                    // Declining skips the increment below, so the next boar row
                                    // uses the same zipodIndex.
                                    continue;
                                }
                            }
                            zipodIndex++;
                        }
                    }

                }
            }
        }


        try
        {
            // Only a reply with status "OK" is reported as saved. Another status shows the
            // server's Info, and an unreadable reply the message below.
            var response2 = await client.UploadValuesTaskAsync(address, "POST", values2);

            // Dekoduj tablicę bajtów jako string z formatowaniem UTF-8
            var responseInString2 = string.Empty;
            responseInString2 = Encoding.UTF8.GetString(response2);
            dynamic dyn2 = JObject.Parse(responseInString2);
            if (dyn2.status.ToString() != "OK")
            {
                OverlayShadow.IsVisible = false; Spinner.IsVisible = false;
                await DisplayAlert("Edycja", dyn2.Info.ToString(), "OK");
                return;
            }

            OverlayShadow.IsVisible = false; Spinner.IsVisible = false;
            await this.DisplayAlert("Edycja", "Zapisano poprawnie.", "OK");

            // After a successful save, a new Ewidencja page is pushed onto the navigation stack.
            await Navigation.PushAsync(new Ewidencja(null));
        }
        catch (Exception ex)
        {
            // A failed request, an unparsable reply or a reply without a status all end here with
            // the same form message.
            OverlayShadow.IsVisible = false; Spinner.IsVisible = false;
            await DisplayAlert("Edycja", "Formularz jest nie poprawnie wypełniony.", "OK");
            return;
        }
    }
}
