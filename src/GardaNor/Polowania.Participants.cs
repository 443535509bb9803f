/*
 * Handles the hunt list on this page. Each row is marked closed when the hunt is full, already
 * started or past its sign-up deadline. A tap checks the same date rules and posts a request for
 * that hunt's participant list, which fills a label stack. It then sets the you, guest and delete
 * buttons from two things: whether the hunt is full, and whether the logged-in user is listed and
 * has confirmed. The remaining handlers switch between the list panel (wykaz) and two confirmation
 * panels inside the overlay.
 */
using Elmevo.Constants;
using Elmevo.Models;
using Elmevo.ViewModel;
using Microsoft.Maui.Devices;
using System;
using System.Collections.Specialized;
using System.Net;
using System.Net.Http;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Text;

namespace GardaNor;

public partial class Polowania : ContentPage
{
    /// <summary>
    /// The checks run in order (full, already started, deadline passed) and the first one that
    /// matches returns. A closed hunt also has its RowColor set on the model, while open rows keep
    /// whatever RowColor they already had.
    /// </summary>
    private ImageSource SetHuntingIcon(PolowaniaModel model)
    {
        if (model.IloscOsob >= model.MaxIloscOsob)
        {
            model.RowColor = Color.FromArgb("#F0B2BE");

            return ImageSource.FromFile("userRed");
        }

        // Parses model.Data with Convert.ToDateTime, so the culture's date format applies, and
        // compares the full timestamp against now.
        if (Convert.ToDateTime(model.Data) < DateTime.Now)
        {
            model.RowColor = Color.FromArgb("#F0B2BE");
            return ImageSource.FromFile("userRed");
        }

        // The deadline is DniDoZbiorowki days before the hunt, compared by date only. For a hunt
        // on the 10th with the setting "3", the deadline date is the 7th, so the row is closed
        // from the 7th onward. int.Parse throws if the setting is not numeric.
        if (Convert.ToDateTime(model.Data).AddDays(int.Parse(Settings.DniDoZbiorowki) * -1).Date <= DateTime.Now.Date)
        {
            model.RowColor = Color.FromArgb("#F0B2BE");

            return ImageSource.FromFile("userRed");
        }

        return ImageSource.FromFile("user");
    }

    private async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        var model = e.Item as PolowaniaModel;

        if (Convert.ToDateTime(model.Data) <= DateTime.Now)
        {
            await DisplayAlert("Zgłoszenie na polowanie niemożliwe!", "Polowanie już się odbyło.", "OK");

            return;
        }

        // Uses the same deadline rule as SetHuntingIcon. A full hunt is not stopped here: it opens
        // the overlay with disabled buttons below.
        if (Convert.ToDateTime(model.Data).AddDays(int.Parse(Settings.DniDoZbiorowki) * -1).Date <= DateTime.Now.Date)
        {
            await DisplayAlert("Zgłoszenie na polowanie niemożliwe!", "Upłynął termin zgłoszeń.", "OK");

            return;
        }

        // Shown before the request; a failed request closes it again.
        overlay.IsVisible = true;
        wykaz.IsVisible = true;

        // Stores the tapped hunt's date and ID in page fields, and the ID is sent in the request
        // below.
        data_polowania = model.Data;
        id = model.ID;
        name.Text = model.Data + " " + model.Miejsce;
        prowadzacyPolowanie.Text = model.Prowadzacy;
        uwagi.Text = model.Uwagi;
        string imie_nazwisko = string.Empty;
        string potwierdzenie = string.Empty;

        try
        {
            using (WebClient wb = new WebClient())
            {
                // Form fields posted to address. selected_district, login and address are page
                // fields.
                var data = new NameValueCollection
                {
                    ["method"] = "ZbiorowkaListaMysliwych",
                    ["nr_obw"] = selected_district,
                    ["login"] = login,
                    ["id_polowaniazbiorowego"] = id
                };

                var response = await wb.UploadValuesTaskAsync(address, "POST", data);

                string responseInString = Encoding.UTF8.GetString(response);

                dynamic json = Newtonsoft.Json.Linq.JObject.Parse(responseInString);

                // Runs only after the response has parsed, so the list is rebuilt from scratch for
                // each successful tap.
                uczestnicyStack.Children.Clear();

                // Any status other than "OK" shows a single placeholder label instead of names.
                if (json.status == "OK")
                {
                    foreach (dynamic item in json.tab)
                    {
                        uczestnicyStack.Children.Add(
                            new Label
                            {
                                Text = item.imie_nazwisko,
                                TextColor = (Color)Resources["textColor"],
                                FontSize = 12
                            });

                        // Finds the user's own entry by matching the name against login. If
                        // several entries match, the last one wins, and with no match both locals
                        // stay empty.
                        if (item.imie_nazwisko.ToString() == login)
                        {
                            imie_nazwisko = item.imie_nazwisko.ToString();

                            potwierdzenie = item.potwierdzenie_mysliwego.ToString();
                        }
                    }
                }
                else
                {
                    uczestnicyStack.Children.Add(
                       new Label
                       {
                           Text = "Brak uczestników",
                           TextColor = (Color)Resources["textColor"],
                           FontSize = 12
                       });
                }

            }
        }
        catch
        {
            // Network, parse and missing-field errors all end here. The overlay is closed, so the
            // previous hunt's participants and buttons are not offered for this one.
            overlay.IsVisible = false;
            wykaz.IsVisible = false;
            await DisplayAlert("Bład", "Nie można zapisać. Spróbuj ponownie", "OK");
            return;
        }

        // Decides among the button states. For example, a listed user with potwierdzenie "1" on a
        // hunt that is not full gets you hidden, guest enabled and delete shown.
        if (imie_nazwisko == login)
        {
            // A confirmed user never sees the you button, but delete is shown whether or not the
            // hunt is full.
            if (potwierdzenie == "1")
            {
                // When the hunt is full, the black icon variants are used and the buttons are
                // disabled before the alert, so the panel is already correct while the alert is
                // open.
                if (model.IloscOsob >= model.MaxIloscOsob)
                {
                    you.ImageSource = "jedenCzarny";
                    you.Text = "Potwierdź";
                    you.IsEnabled = false;
                    you.IsVisible = false;

                    guest.ImageSource = "dwaCzarny";
                    guest.IsEnabled = false;
                    guest.IsVisible = true;

                    delete.IsVisible = true;

                    await DisplayAlert("Zgłoszenie na polowanie niemożliwe!", "Brak wolnych miejsc na tym polowaniu.", "OK");
                }
                else
                {
                    you.ImageSource = "jeden";
                    you.Text = "Potwierdź";
                    you.IsEnabled = true;
                    you.IsVisible = false;

                    guest.ImageSource = "dwa";
                    guest.IsEnabled = true;
                    guest.IsVisible = true;

                    delete.IsVisible = true;
                }
            }
            else
            {
                // A listed but unconfirmed user gets the same button states as an unlisted one,
                // with you visible and delete hidden.
                if (model.IloscOsob >= model.MaxIloscOsob)
                {
                    you.ImageSource = "jedenCzarny";
                    you.Text = "Potwierdź";
                    you.IsEnabled = false;
                    you.IsVisible = true;

                    guest.ImageSource = "dwaCzarny";
                    guest.IsEnabled = false;
                    guest.IsVisible = true;

                    delete.IsVisible = false;

                    await DisplayAlert("Zgłoszenie na polowanie niemożliwe!", "Brak wolnych miejsc na tym polowaniu.", "OK");
                }
                else
                {
                    you.ImageSource = "jeden";
                    you.Text = "Potwierdź";
                    you.IsEnabled = true;
                    you.IsVisible = true;

                    guest.ImageSource = "dwa";
                    guest.IsEnabled = true;
                    guest.IsVisible = true;

                    delete.IsVisible = false;
                }

            }
        }
        else
        {
            // The user is not on the list. Only capacity decides whether you and guest are
            // enabled.
            if (model.IloscOsob >= model.MaxIloscOsob)
            {
                you.ImageSource = "jedenCzarny";
                you.Text = "Potwierdź";
                you.IsEnabled = false;
                you.IsVisible = true;

                guest.ImageSource = "dwaCzarny";
                guest.IsEnabled = false;
                guest.IsVisible = true;

                delete.IsVisible = false;

                await DisplayAlert("Zgłoszenie na polowanie niemożliwe!", "Brak wolnych miejsc na tym polowaniu.", "OK");
            }
            else
            {
                you.ImageSource = "jeden";
                you.Text = "Potwierdź";
                you.IsEnabled = true;
                you.IsVisible = true;

                guest.ImageSource = "dwa";
                guest.IsEnabled = true;
                guest.IsVisible = true;

                delete.IsVisible = false;
            }
        }


    }
    /// <summary>
    /// Swaps the participant list for the guest confirmation panel while the overlay stays open.
    /// </summary>
    private void guest_Clicked(object sender, EventArgs e)
    {
        wykaz.IsVisible = false;
        potwierdzenieJeden.IsVisible = false;
        potwierdzenieGosc.IsVisible = true;
    }

    /// <summary>
    /// Swaps the participant list for the single-person confirmation panel.
    /// </summary>
    private void you_Clicked(object sender, EventArgs e)
    {
        wykaz.IsVisible = false;
        potwierdzenieJeden.IsVisible = true;
        potwierdzenieGosc.IsVisible = false;
    }

    /// <summary>
    /// Hides the overlay and all three panels, returning to the hunt list.
    /// </summary>
    private void Close_Clicked(object sender, EventArgs e)
    {
        overlay.IsVisible = false;
        wykaz.IsVisible = false;
        potwierdzenieJeden.IsVisible = false;
        potwierdzenieGosc.IsVisible = false;
    }

    /// <summary>
    /// Returns from a confirmation panel to the participant list without fetching it again.
    /// </summary>
    private void CloseJeden_Clicked(object sender, EventArgs e)
    {
        wykaz.IsVisible = true;
        potwierdzenieJeden.IsVisible = false;
        potwierdzenieGosc.IsVisible = false;
    }

    /// <summary>
    /// Same return path as CloseJeden_Clicked, but for the guest panel.
    /// </summary>
    private void CloseGosc_Clicked(object sender, EventArgs e)
    {
        wykaz.IsVisible = true;
        potwierdzenieJeden.IsVisible = false;
        potwierdzenieGosc.IsVisible = false;
    }
}
