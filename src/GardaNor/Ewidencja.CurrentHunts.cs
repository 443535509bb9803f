/*
 * Loads the hunts currently recorded for the selected district and fills the page's list with one
 * row per hunt. It posts a form request to the server, parses the JSON reply and builds a display
 * model for each entry in its "tab" array, deriving times, icons and fonts from the raw fields.
 * The shared busy flag and loading panel bracket the whole call, and a failing row raises an alert
 * without stopping the rows after it.
 */
using System.Net;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Text;
using Newtonsoft.Json.Linq;
using static Elmevo.Services.DateTimeService;
using Elmevo.ViewModel;
using Elmevo.Constants;

namespace GardaNor;

public partial class Ewidencja : ContentPage, INotifyPropertyChanged
{
    private async Task GetNowAsync()
    {
        try
        {
            // The busy flag is set before any work and cleared on both the success and failure
            // paths at the end of the method.
            busy = true;
            overlay.IsVisible = false;
            Loading_Layout.IsVisible = true;

            try
            {
                // Clearing first means a failed or non-OK reply leaves the list empty rather than
                // showing the previous district's rows.
                ewidencja.Clear();
            }
            catch { }

            using (var wb = new WebClient())
            {
                var data = new NameValueCollection
                {
                    ["method"] = "PokazEwidencjeAktualne",
                    ["nr_obw"] = selected_district
                };

                // The server chooses the query from the "method" field and filters by the district
                // number sent in "nr_obw".
                var response = await wb.UploadValuesTaskAsync(address, "POST", data);
                dynamic json = JObject.Parse(Encoding.UTF8.GetString(response));

                // Any status other than "OK" skips row building, so the list stays cleared.
                if (json["status"] == "OK")
                {
                    try
                    {
                        foreach (var t in json["tab"])
                        {
                            try
                            {
                                EwidencjaModel ewidencja_aktual = new EwidencjaModel();

                                // For the "Org.kontr." member type, both login and name come from
                                // nr_odst alone; other types show the name as "imie_nazwisko /
                                // nr_odst".
                                if (Settings.TypCzlonka == "Org.kontr.")
                                    ewidencja_aktual.Login = t.nr_odst?.ToString();
                                else
                                    ewidencja_aktual.Login = t.login.ToString();

                                if (Settings.TypCzlonka == "Org.kontr.")
                                    ewidencja_aktual.Name = t.nr_odst?.ToString();
                                else
                                    ewidencja_aktual.Name = t.imie_nazwisko.ToString() + " / " + t.nr_odst?.ToString();

                                ewidencja_aktual.Place = t.nazwa_low.ToString();
                                ewidencja_aktual.Place2 = t.nazwa_low_miejsce.ToString();
                                // Drops the last three characters of the time text, so "08:30:00"
                                // becomes "08:30"; text shorter than three characters throws and
                                // is reported by the row's alert.
                                ewidencja_aktual.Start_godzina = t.godz_start.ToString().Remove(t.godz_start.ToString().Length - 3);
                                ewidencja_aktual.Start_data = t.start_pol.ToString();
                                ewidencja_aktual.End_godzina = t.godz_end.ToString().Remove(t.godz_end.ToString().Length - 3);
                                ewidencja_aktual.End_data = t.end_pol.ToString();
                                ewidencja_aktual.Get_Counter = t.IlePozyskal.ToString();
                                ewidencja_aktual.Shot_Counter = t.ilosc_shot.ToString();
                                ewidencja_aktual.Comments = t.info.ToString();
                                ewidencja_aktual.Type = t.id_book.ToString();
                                ewidencja_aktual.Nazwa_Low_Miejsce = t.nazwa_low_miejsce.ToString();
                                ewidencja_aktual.Miejsce_Pol = t.miejsce_pol.ToString();
                                ewidencja_aktual.Pozyskanie = t.pozyskanie;

                                // The raw time and date strings are parsed separately, and the
                                // date must match "yyyy-MM-dd" exactly or the row fails.
                                TimeSpan hour_start = TimeSpan.Parse(t.godz_start.ToString());
                                DateTime date_start = DateTime.ParseExact(t.start_pol.ToString(), "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);

                                TimeSpan hour_end = TimeSpan.Parse(t.godz_end.ToString());
                                DateTime date_end = DateTime.ParseExact(t.end_pol.ToString(), "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);

                                ewidencja_aktual.Date_End = date_end;
                                ewidencja_aktual.Hour_End = hour_end;

                                date_end.Add(hour_end);
                                date_end.Add(hour_end);
                                ewidencja_aktual.Date_End = date_end;
                                ewidencja_aktual.Hour_End = hour_end;

                                ewidencja_aktual.RowColor = Color.FromArgb("#F0B2BE");

                                try
                                {
                                    long end_pol = t.str_end_pol;
                                    // Current Unix time is shifted by time_change so it can be
                                    // compared with the server's str_end_pol timestamp.
                                    long now = ConvertToUnixTime(DateTime.Now.ToLocalTime()) - time_change;
                                    // The action icon shows only for hunts that end after now and
                                    // are not cancelled; if reading either value throws, ShowIcon
                                    // keeps its default.
                                    if (end_pol > now && t.anulowano != "T")
                                        ewidencja_aktual.ShowIcon = true;
                                    else
                                        ewidencja_aktual.ShowIcon = false;
                                }
                                catch { }

                                // OkIcon is 1 when any harvest text is recorded, for example a
                                // non-empty pozyskanie.
                                if (t.pozyskanie != "")
                                    ewidencja_aktual.OkIcon = 1;
                                else
                                    ewidencja_aktual.OkIcon = 0;

                                // NoIcon marks hunts with shots recorded but no harvest, so at
                                // most one of OkIcon and NoIcon is 1 for a row.
                                if (t.ilosc_shot != "" && t.pozyskanie == "")
                                    ewidencja_aktual.NoIcon = 1;
                                else
                                    ewidencja_aktual.NoIcon = 0;

                                // Cancelled hunts get a strikethrough font that differs per
                                // platform and lose the bold weight; on other platforms the font
                                // is null.
                                if (t.anulowano == "T")
                                {
                                    ewidencja_aktual.Font = (DeviceInfo.Platform == DevicePlatform.iOS) ? "BPtypewriteStrikethrough"
                                        : (DeviceInfo.Platform == DevicePlatform.Android) ? "strike.ttf#strike" : null;
                                    ewidencja_aktual.FontAttrib = FontAttributes.None;
                                }
                                else
                                {
                                    ewidencja_aktual.FontAttrib = FontAttributes.Bold;
                                }

                                ewidencja.Add(ewidencja_aktual);
                            }
                            catch (Exception er)
                            {
                                // The alert is awaited inside the loop, so each bad row pauses
                                // processing until the user dismisses it.
                                await DisplayAlert("Alert", er.Message, "OK");
                            }

                            // The list is rebound on the UI dispatcher after every entry, so rows
                            // appear as they are built.
                            Dispatcher.Dispatch(() =>
                            {
                                listViewx.ItemsSource = ewidencja;
                            });
                        }
                    }
                    catch
                    {
                    }
                }
            }
            // The loading panel is hidden here and in the catch below, so the page never stays
            // stuck on the loader after an exception.
            busy = false;
            Loading_Layout.IsVisible = false;
        }
        catch
        {
            busy = false;
            Loading_Layout.IsVisible = false;
        }
    }
}
