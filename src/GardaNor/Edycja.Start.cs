/*
 * Loads the edit page for one hunt-book entry. It first fetches the species for the selected
 * district and the shoot numbers. If the entry records animals, it fetches the hunt's details and
 * fills one set of per-animal controls for each returned record. It then reads the hunter's
 * contact data and the district register, whose start and end times decide the toolbar, the Finish
 * button, Stack2 and whether the end fields are dimmed. Last, it loads the hunt-master email list
 * into hunterMails.
 */
using Elmevo.Constants;
using Elmevo.db;
using Elmevo.ViewModels;
using Elmevo.Views;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace GardaNor;

public partial class Edycja : ContentPage
{
    /// <summary>
    /// Runs its steps in a fixed order because later steps read fields set by earlier ones, such as
    /// dataStart and hourStart, which the register loop sets and the Stack2 check then parses.
    /// </summary>
    private async Task Start()
    {
        // One WebClient serves all three form POSTs to address and is disposed when Start ends.
        using (var wb = new System.Net.WebClient())
        {
            try
            {
                _animals = await App.ApiService.PokazGatunki(selected_district);
                // If species cannot be loaded, by a null result or an exception, an alert is shown
                // and the page is popped before anything else loads.
                if(_animals == null) 
                {
                    await DisplayAlert("Błąd - gatunki", "Niepowodzenie autoryzacji lub błąd API", "OK");
                    await Navigation.PopAsync();
                    return;
                }
            }
            catch (Exception ex)
            {
                // The exception is reported with its stack trace as an extra property, then the
                // same alert and navigation back follow.
                Crashes.TrackError(ex, new Dictionary<string, string> {
                    { "stacktrace", ex.StackTrace },
                });
                await DisplayAlert("Błąd - gatunki", "Niepowodzenie autoryzacji lub błąd API", "OK");
                await Navigation.PopAsync();
                return;
            }

                // Uses the district stored in preferences rather than selected_district, and this
                // call is outside any try in this method. A null result leaves nrOdstrzalu as it
                // was.
                var shootNumbers = await App.ApiService.GetShootNumber(Preferences.Default.Get("district", string.Empty), name.Text, Elmevo.Constants.Settings.Address);
                

                if (shootNumbers != null)
                {
                    foreach (var nrOdst in shootNumbers)
                    {
                        string s = nrOdst.nr_odst;
                        nrOdstrzalu.Add(s);
                    }

                }

                // Saved animals are loaded only when animal.Text is exactly "Tak".
                if (animal.Text == "Tak")
                {
                    var values = new NameValueCollection
                    {
                        { "method", "PokazSzczegolyPolowania" },
                        { "id_book", idbook.Text }
                    };


                    try
                    {
                        var response = await wb.UploadValuesTaskAsync(address, "POST", values);
                        // The form reply is decoded as UTF-8 and parsed as JSON into a dynamic
                        // object, so member names such as status and tab are resolved at run time.
                        dynamic reply = JObject.Parse(Encoding.UTF8.GetString(response));

                        if (reply.status == "OK")
                        {
                            // id walks the per-animal control lists in step with the records, and
                            // New_Animal is called once per record before the controls at index id
                            // are filled.
                            int id = 0;
                            foreach (var m in reply.tab)
                            {
                                // Overwritten for every record, so after the loop it holds the
                                // last record's value.
                                _emailZipod = m.ZipodEmailConfirm;

                                New_Animal();


                                // Selects each index in turn and stops at the first item equal to
                                // the record's species. With items A, B, C, the value B stops at
                                // index 1, while an unmatched value leaves index 2 selected. Empty
                                // Items leaves the selection unchanged.
                                for (int i = 0; i < _type[id].Items.Count; i++)
                                {
                                    _type[id].SelectedIndex = i;
                                    if (_type[id].Items[_type[id].SelectedIndex] == m.animals.ToString())
                                    {
                                        break;
                                    }
                                }
                                _count[id].Text = m.ilosc.ToString();

                                for (int i = 0; i < _destination[id].Items.Count; i++)
                                {
                                    _destination[id].SelectedIndex = i;
                                    if (_destination[id].Items[_destination[id].SelectedIndex] == m.przeznaczenie.ToString())
                                    {
                                        break;
                                    }
                                }
                                _marker[id].Text = m.nr_znacznika.ToString();
                                _weight[id].Text = m.masa.ToString();
                                // Dashes in the date are replaced with dots before DateTime.Parse,
                                // which reads the string with the current culture.
                                _datePickers[id].Date = DateTime.Parse(m.datapozyskania.ToString().Replace('-', '.'));
                                _timePickers[id].Time = TimeSpan.Parse(m.godzinapozyskania.ToString());

                                // The shoot number is matched only when OdstrzałyJednoznaczne is
                                // "1". The same select-until-equal loop is used as for species.
                                if (Elmevo.Constants.Settings.OdstrzałyJednoznaczne == "1")
                                {
                                    for (int i = 0; i < _nrOdstrz[id].Items.Count; i++)
                                    {
                                        _nrOdstrz[id].SelectedIndex = i;
                                        if (_nrOdstrz[id].Items[_nrOdstrz[id].SelectedIndex] == m.nr_odst.ToString())
                                        {
                                            break;
                                        }
                                    }
                                }
                            
                            #region POZYSKANIE

                                // The extra wild-boar fields apply only when the setting is on and
                                // the species picker's selected Animals item is named "Dzik". This
                                // depends on the selection made by the loop above.
                                if (Elmevo.Constants.Settings.DodatkoweInfoDziki)
                                {
                                    if ((_type[id].SelectedItem as Animals)?.Name == "Dzik")
                                    {
                                        // A non-empty zipod number is collected, and wpisyZipod
                                        // keeps the index of the latest record that had one.
                                        if (m.zipod != "") 
                                        {
                                            zipodNr.Add(m.zipod.ToString());
                                            wpisyZipod = id;
                                        }

                                        _placeEntry[id].IsVisible = true;
                                        _plec[id].IsVisible = true;
                                        _latEntry[id].IsVisible = true;
                                        _wiek[id].IsVisible = _infoDziki[id].IsVisible = _latStack[id].IsVisible = _btns2[id].IsVisible = true;
                                        _lonStack[id].IsVisible = _btns1[id].IsVisible = true;
                                        if (Elmevo.Constants.Settings.SendZipod)
                                            btnZipod[id].IsVisible = true;

                                        _plec[id].SelectedItem = m.plec.ToString();
                                        _placeEntry[id].Text = m.miejscepozyskania.ToString();
                                        _wiek[id].Text = m.wiek.ToString();
                                        // Dots become commas, so a latitude of 52.1 is shown as
                                        // 52,1.
                                        _latEntry[id].Text = m.lat.ToString().Replace('.', ',');
                                        _lonEntry[id].Text = m.lon.ToString().Replace('.', ',');
                                    }
                                }
                                
                                #endregion

                                id++;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure shows its message, and controls filled for earlier records
                        // stay as they are.
                        await DisplayAlert("Błąd edycji", ex.Message, "OK");
                    }

                }

                try
                {
                    var values1 = new NameValueCollection
                    {
                        { "method", "PokazDaneMysliwego" },
                        { "id_book", idbook.Text }
                    };

                    byte[] response = await wb.UploadValuesTaskAsync(address, "POST", values1);
                    dynamic daneMysliwego = JObject.Parse(Encoding.UTF8.GetString(response));
                    // Email and phone come from the first element of tab. On any failure,
                    // including an empty tab, both become empty strings.
                    emailMysliwego = daneMysliwego.tab[0].EmailMysliwego;
                    telefonMysliwego = daneMysliwego.tab[0].TelefonMysliwego;
                }
                catch
                {
                    emailMysliwego = "";
                    telefonMysliwego = "";
                }


                // The district's register is scanned for the row whose id_book equals idbook.Text.
                var values2 = new NameValueCollection
            {
                { "method", "PokazEwidencje" },
                { "nr_obw", selected_district }
            };

                try
                {
                    var response = await wb.UploadValuesTaskAsync(address, "POST", values2);

                    dynamic reply = JObject.Parse(Encoding.UTF8.GetString(response));
                    if (reply.status == "OK")
                    {
                        foreach (var m in reply.tab)
                        {
                            if (m.id_book == idbook.Text)
                            {
                                dataStart = m.start_pol;
                                hourStart = m.godz_start;

                                // The start moment is the date plus only the hours and minutes of
                                // the time, so seconds are dropped: a time of 07:30:15 gives
                                // 07:30.
                                TimeSpan timeSpanStart = TimeSpan.Parse(hourStart);
                                DateTime combinedDateTimeStart = DateTime.Parse(dataStart);
                                combinedDateTimeStart = combinedDateTimeStart.AddHours(timeSpanStart.Hours);
                                combinedDateTimeStart = combinedDateTimeStart.AddMinutes(timeSpanStart.Minutes);

                                var end_pol = m.end_pol;
                                var godz_end = m.godz_end;

                                // The end moment is built the same way from end_pol and godz_end.
                                var endDT = DateTime.Parse(end_pol.ToString()).AddHours(TimeSpan.Parse(godz_end.ToString()).Hours);
                                endDT = endDT.AddMinutes(TimeSpan.Parse(godz_end.ToString()).Minutes);

                                // When BlokujCzas is "1" and the end has passed, the hunt is
                                // flagged as finished, the original end date and time are kept,
                                // and the end fields are dimmed and greyed.
                                if (BlokujCzas == "1" && DateTime.Now > endDT)
                                {
                                    _polowanieZakonczone = true;
                                    _originalEndDate = endDT.Date;
                                    _originalEndTime = endDT.TimeOfDay;
                                    data_end.Opacity = 0.6;
                                    Hours2.Opacity = 0.6;
                                    data_end.BackgroundColor = Color.FromArgb("#f0f0f0");
                                    Hours2.BackgroundColor = Color.FromArgb("#f0f0f0");
                                }

                                // Once the start has passed, the toolbar is replaced with a single
                                // add item wired to Add_Clicked.
                                if (DateTime.Now > combinedDateTimeStart)
                                {
                                    ToolbarItems.Clear();
                                    ToolbarItem ti = new ToolbarItem
                                    {
                                        IconImageSource = ImageSource.FromFile("add25")
                                    };
                                    ti.Clicked += Add_Clicked;
                                    ToolbarItems.Add(ti);

                                }
                                // Finish is always made visible. Outside the start-to-end window
                                // it is disabled, and inside the window IsEnabled is left as it
                                // was.
                                if (DateTime.Now > combinedDateTimeStart && DateTime.Now < endDT)
                                {
                                    Finish.IsVisible = true;
                                }
                                else
                                {
                                    Finish.IsEnabled = false;
                                    Finish.IsVisible = true;

                                }
                                // Only the first matching row is used.
                                break;
                            }
                        }
                    }
                    else
                    {
                        await DisplayAlert("Błąd lowczy", "Niepowodzenie autoryzacji lub błąd API", "OK");
                    }
                    // Binds _mails as it is at this point; the list is bound again after it is
                    // refreshed below.
                    hunterMails.ItemsSource= _mails;
                    hunterMails.ItemDisplayBinding = new Binding("Name");

                }
                catch
                {
                }


                // Stack2 is hidden once the start has passed. This check parses the raw date and
                // time strings joined by a space, not the combined value built above.
                if (DateTime.Parse(dataStart + " " + hourStart) <= DateTime.Now)
                {
                    Stack2.IsVisible = false;
                }
                else
                {
                    Stack2.IsVisible = true;
                }
                try
                {
                    // Exceptions here are ignored, leaving _mails as it was. For any theme other
                    // than "light", a "Wybierz e-mail" placeholder is put at index 0.
                    _mails = await App.ApiService.PokazAdresLowczego(address);
                    if(theme != "light")
                    {
                        Hunters placeholder = new Hunters();
                        placeholder.Name = "Wybierz e-mail";
                        _mails.Insert(0, placeholder);
                    }
                    
                }
                catch { }
                hunterMails.ItemsSource = _mails;
                hunterMails.ItemDisplayBinding = new Binding("Name");
                // Index 0 is selected when powiadom is "1" or the theme is not "light". In the
                // light theme that index is the first real address, because no placeholder was
                // added.
                if(powiadom == "1")
                {
                hunterMails.SelectedIndex = 0;
                }
                if(theme != "light")
                {
                    hunterMails.SelectedIndex = 0;
                }
            
        }
    }
}
