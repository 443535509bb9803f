/*
 * Loads the collective hunt plan for the selected district and shows it in the list. It posts a
 * form request, parses the JSON reply and turns each row of its "tab" array into a PolowaniaModel
 * with display strings, an alternating row colour and an icon. The models go into the shared
 * polowania collection, which becomes the list's source. A loading overlay is shown at the start
 * and hidden at the end or before an early return.
 */
using Plugin.LocalNotification;
using Elmevo.Services;
using System.Collections.Specialized;
using Elmevo.ViewModel;

namespace GardaNor;

public partial class Polowania : ContentPage
{
    private async Task GetAsync()
    {
        Loading_Layout.IsVisible = true;
        // Any exception thrown while clearing the previous results is ignored.
        try
        {
            polowania.Clear();
        }
        catch
        {
        }
        using (var wb = new System.Net.WebClient())
        {
            // The server chooses the action from "method" and the district from "nr_obw", taken
            // from selected_district.
            var data = new System.Collections.Specialized.NameValueCollection
            {
                { "method", "PokazZbiorowki" },
                { "nr_obw", selected_district }
            };

            var response = await wb.UploadValuesTaskAsync(address, "POST", data);
            // Parsing into a dynamic JObject lets the fields below be read by name.
            dynamic resultObject = Newtonsoft.Json.Linq.JObject.Parse(System.Text.Encoding.UTF8.GetString(response));

            int position = 0;
            int last_position = 0;

            // When status is not "OK", nothing is added, the cleared collection stays in place and
            // only the overlay is hidden.
            if (resultObject["status"] == "OK")
            {
                int lp = 0;
                // With no "tab" array, the user is alerted and the main page is replaced by the
                // menu page.
                if (resultObject["tab"] == null)
                {
                    Loading_Layout.IsVisible = false;

                    await DisplayAlert("Plan polowań zbiorowych", "Brak wprowadzonego planu polowań.", "OK");
                    Application.Current.MainPage = new GardaNor.Views.MenuPage();
                    return;
                }
                else
                {
                    foreach (var row in resultObject["tab"])
                    {
                        // lp is raised before the row is built, so a row that throws still uses up
                        // a number.
                        lp++;
                        

                        try
                        {
                            var model = new Elmevo.ViewModel.PolowaniaModel()
                            {
                                Lp = lp.ToString(),
                                Data = row["data_polowania"].ToString(),
                                Data2 = "Data: " + row["data_polowania"].ToString(),
                                Gatunki = row["gatunki"].ToString(),
                                Gatunki2 = "Polujemy na: \n" + row["gatunki"].ToString(),
                                Miejsce = row["miejsce_polowania"].ToString(),
                                Miejsce2 = "Miejsce polowania: \n" + row["miejsce_polowania"].ToString(),
                                Prowadzacy = row["prowadzacy"].ToString() + "\n" + row["organizator"].ToString(),
                                Uwagi = row["uwagi"].ToString(),
                                ID = row["id_polowaniazbiorowego"].ToString(),
                                IloscOsob = row["iloscosob"],
                                MaxIloscOsob = row["maxiloscosob"],
                                IloscOsobDisplayed = string.Format("Ilość osób: {0}/{1} (zgł/max)", row["iloscosob"], row["maxiloscosob"]),
                                UwagiDisplayed = (!string.IsNullOrEmpty(row["uwagi"].ToString()) ? string.Format("Uwagi: {0}", row["uwagi"]) : string.Empty),
                            };


                            // Rows alternate by index: position 0 gets the darker colour, 1 the
                            // lighter one (last_position becomes 2), 2 the darker, 3 the lighter,
                            // and so on.
                            if (position == last_position + 1)
                            {
                                model.RowColor = Microsoft.Maui.Graphics.Color.FromArgb("#EDF7F2");
                                last_position = position + 1;
                            }
                            else
                            {
                                model.RowColor = Microsoft.Maui.Graphics.Color.FromArgb("#D3E8D9");
                            }

                            model.HuntingIcon = SetHuntingIcon(model);

                            polowania.Add(model);
                            // position advances only after a successful add, so a failed row does
                            // not break the alternation.
                            position++;
                        }
                        catch (Exception ex)
                        {
                            // A failed row is reported and the loop goes on to the next one.
                            await DisplayAlert("Wszystkie", ex.Message, "OK");
                        }
                    }

                    listView.ItemsSource = polowania;
                }
            }
        }

        Loading_Layout.IsVisible = false;
    }
}
