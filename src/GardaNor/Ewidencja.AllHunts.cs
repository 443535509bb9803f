/*
 * Loads the hunt register for the selected district from the server and fills the page's list with
 * one row model per entry. GetAsync posts the district number, parses the JSON reply, and for each
 * record in its tab array builds an EwidencjaModel with display text, dates and hours, a row
 * color, icon flags and font styling. Each model is appended to the shared ewidencja collection,
 * which is then bound to listViewx. The busy flag and Loading_Layout are set while the request
 * runs. A record that fails to convert is reported in an alert and left out of the list.
 */
using CommunityToolkit.Maui.Views;
using Elmevo.Constants;
using Elmevo.ViewModel;
using static Elmevo.Services.DateTimeService;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Storage;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.ComponentModel;
using static Microsoft.Maui.ApplicationModel.Permissions;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Platform;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;

namespace GardaNor;

public partial class Ewidencja : ContentPage, INotifyPropertyChanged
{


    async Task GetAsync()
    {

        try
        {
            // The busy flag stays set for the whole request and is cleared on both the success
            // path and the outer catch.
            busy = true;
            Loading_Layout.IsVisible = true;

            try
            {
                // The collection is emptied before refilling, so rows from an earlier load do not
                // remain. A failure here is ignored and loading goes on.
                ewidencja.Clear();
            }
            catch { }

            using (WebClient wb = new WebClient())
            {
                // Sent as form fields in a POST body: the method name selects the register query
                // and nr_obw carries the chosen district.
                NameValueCollection data = new NameValueCollection
                {
                    ["method"] = "PokazEwidencje",
                    ["nr_obw"] = selected_district
                };
                // The reply bytes are decoded as UTF-8 and parsed as a JObject. A network or parse
                // failure jumps to the outer catch, which only resets the busy state.
                var response = await wb.UploadValuesTaskAsync(address, "POST", data);

                dynamic json =
                JObject.Parse(Encoding.UTF8.GetString(response));

                int position = 0;
                int last_position = 0;
                // When the status is not OK, nothing is added and ItemsSource is not reassigned,
                // so the list stays cleared.
                if (json.status == "OK")
                {

                    try
                    {
                        foreach (var item in json.tab)
                        {
                            try
                            {

                                // tworzymy czas do porownania
                                long end_time = item.str_end_pol;
                                // The current time is converted per record and compared with the
                                // record's str_end_pol value to decide whether the entry has not
                                // yet ended.
                                long actual_time = ConvertToUnixTime(DateTime.Now.ToLocalTime());


                                object login;

                                // For the "Org.kontr." member type, both the login and the shown
                                // name come from nr_odst and become null when that field is
                                // missing. Other member types use the login field.
                                if (Elmevo.Constants.Settings.TypCzlonka == "Org.kontr.")
                                {
                                    object nr_odst1 = item.nr_odst;
                                    login = (nr_odst1 == null ? null : nr_odst1.ToString());
                                }
                                else
                                {
                                    login = item.login.ToString();
                                }
                                object displayed_name;

                                if (Elmevo.Constants.Settings.TypCzlonka == "Org.kontr.")
                                {
                                    object nr_odst1 = item.nr_odst;
                                    displayed_name = (nr_odst1 == null ? null : nr_odst1.ToString());
                                }
                                else
                                {

                                    // Shown as the full name, a slash and nr_odst. For example,
                                    // nr_odst 12 gives "<name> / 12", and a missing nr_odst leaves
                                    // just "<name> / ".
                                    displayed_name = (item.imie_nazwisko.ToString() + " / " + (item.nr_odst == null ? null : ((object)item.nr_odst).ToString()));
                                }


                                // Each hour text has its last three characters cut off, so
                                // "06:30:00" is shown as "06:30". A value shorter than three
                                // characters throws, and that record is skipped with an alert.
                                EwidencjaModel model = new EwidencjaModel
                                {
                                    Login = (string)login,
                                    Name = (string)displayed_name,

                                    Place = item.nazwa_low.ToString(),
                                    Place2 = item.nazwa_low_miejsce.ToString(),

                                    Start_godzina = item.godz_start.ToString().Remove(item.godz_start.ToString().Length - 3),
                                    Start_data = item.start_pol.ToString(),
                                    End_godzina = item.godz_end.ToString().Remove(item.godz_end.ToString().Length - 3),
                                    End_data = item.end_pol.ToString(),
                                    Get_Counter = item.IlePozyskal.ToString(),
                                    Shot_Counter = item.ilosc_shot.ToString(),
                                    Comments = item.info.ToString(),
                                    Type = item.id_book.ToString(),
                                    Nazwa_Low_Miejsce = item.nazwa_low_miejsce.ToString(),
                                    Miejsce_Pol = item.miejsce_pol.ToString(),
                                    Pozyskanie = (string)item.pozyskanie
                                };
                                TimeSpan hour_start = TimeSpan.Parse(item.godz_start.ToString());
                                DateTime.ParseExact(item.start_pol.ToString(), "yyyy-MM-dd", CultureInfo.InvariantCulture);

                                TimeSpan hour_end = TimeSpan.Parse(item.godz_end.ToString());
                                // The end date must be exactly in yyyy-MM-dd form, read with the
                                // invariant culture. Any other form throws, and the record is
                                // skipped.
                                DateTime date_end = DateTime.ParseExact(item.end_pol.ToString(), "yyyy-MM-dd", CultureInfo.InvariantCulture);


                                // The end date and end hour are stored as separate values on the
                                // model.
                                model.Date_End = date_end;
                                model.Hour_End = hour_end;
                                date_end.Add(hour_end);
                                date_end.Add(hour_end);
                                // kazdy  drugi rekord
                                if (position == (last_position + 1))
                                {
                                    // Rows alternate in color. Position 0 fails the test (0 != 1)
                                    // and gets the darker shade. Position 1 matches, gets the
                                    // light shade and moves last_position to 2. Position 2 then
                                    // fails and position 3 matches again.
                                    model.RowColor = Microsoft.Maui.Graphics.Color.FromArgb("#EDF7F2");
                                    last_position = position + 1;
                                }
                                else
                                {
                                    model.RowColor = Microsoft.Maui.Graphics.Color.FromArgb("#D3E8D9");
                                }


                                // An entry that has not yet ended and is not cancelled is drawn in
                                // the highlight color, replacing the alternating shade.
                                if (end_time > actual_time && item.anulowano != "T")
                                {
                                    model.RowColor = Microsoft.Maui.Graphics.Color.FromArgb("#F0B2BE");
                                }


                                try
                                {
                                    long end = item.str_end_pol;

                                    // The icon window reaches time_change units past the end. If
                                    // time_change exceeds 500, an entry whose end is 500 below the
                                    // current value still shows the icon. A failure here leaves
                                    // ShowIcon at its default.
                                    var actual_time2 = ConvertToUnixTime(DateTime.Now.ToLocalTime()) - time_change;
                                    if (end > actual_time2 && item.anulowano != "T")
                                    {
                                        model.ShowIcon = true;



                                    }
                                    else
                                    {
                                        model.ShowIcon = false;


                                    }
                                }
                                catch
                                { }


                                // OkIcon marks entries that carry a harvest (pozyskanie) value.
                                if (item.pozyskanie != "")
                                {
                                    model.OkIcon = 1;
                                }
                                else
                                {
                                    model.OkIcon = 0;
                                }

                                // NoIcon marks entries with a shot count other than empty or "0"
                                // but no harvest. Shots "2" with an empty harvest gives 1.
                                if (item.ilosc_shot != "" && item.pozyskanie == "" && item.ilosc_shot != "0")
                                {
                                    model.NoIcon = 1;
                                }
                                else
                                {
                                    model.NoIcon = 0;
                                }

                                // anulowany wpis - czcionka przekreslona

                                if (item.anulowano == "T")
                                {

                                    // styl dla ios
                                    if (Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.iOS)
                                    {
                                        // Cancelled entries get a strikethrough font chosen per
                                        // platform. Other platforms get no font override.
                                        model.Font = "BPtypewriteStrikethrough";
                                    }

                                    // styl dla android
                                    else if (Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.Android)
                                    {
                                        model.Font = "strike.ttf#strike";


                                    }
                                    else
                                    {
                                        model.Font = null;
                                    }

                                    // Cancelled entries are drawn in regular weight, and active
                                    // ones in bold.
                                    model.FontAttrib = FontAttributes.None;




                                }

                                else
                                {
                                    model.FontAttrib = FontAttributes.Bold;
                                }



                                ewidencja.Add(model);
                                // The position advances only after a model is added. A skipped
                                // record therefore does not break the color alternation.
                                position++;

                            }
                            catch (Exception ex)
                            {
                                // Per-record errors are shown in an alert, and the loop continues
                                // with the next record.
                                await DisplayAlert("Alert", ex.Message, "OK");
                            }
                        }
                        // The filled collection is bound to the list through the page's dispatcher
                        // after every record has been processed.
                        Dispatcher.Dispatch(() =>
                        {
                            listViewx.ItemsSource = ewidencja;



                        });


                    }
                    catch (Exception ex)
                    {
                        // A failure while walking the tab array, such as the field being absent,
                        // is only written to the console.
                        Console.WriteLine(ex.Message);
                    }
                }


            }

            // busy and the loading layout are reset here and, after a network or parse failure,
            // in the catch below.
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
