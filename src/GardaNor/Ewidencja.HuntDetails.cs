/*
 * Handles a tap on a hunt record by asking the server for that hunt's details and showing them in
 * an overlay. Two POST requests run in order on one WebClient: the first builds the species text
 * and the second supplies the edit data and the phone number. The phone sets the call and SMS
 * buttons, and the edit data decides whether the Edit button shows. The tapped record then fills
 * the labels and a new Edit object. A failure in either request skips the rest of that block and
 * shows an alert, but the handler still goes on with its default values.
 */
using Elmevo.Constants;
using Elmevo.db;
using Elmevo.Services;
using Elmevo.ViewModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Layouts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.ComponentModel;
using System.Net;
using System.Text;
namespace GardaNor;

public partial class Ewidencja : ContentPage, INotifyPropertyChanged
{
	private async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
	{
		// For this member type the tap does nothing: no request is made and no overlay opens.
		if (Elmevo.Constants.Settings.TypCzlonka == "Org.kontr.")
			return;
        var itm = e.Item as EwidencjaModel;
		string dewizowe = string.Empty;
		// This stays 0 unless the second request succeeds, so the Edit time check below then
		// compares against 0.
		long str_end_pol = 0;
		string anulowano = string.Empty;
		string edycjaWpisu = string.Empty;
		gatunek.Text = string.Empty;

        using (WebClient wc = new WebClient())
        {
			var param = new System.Collections.Specialized.NameValueCollection { 
				{ "method", "PokazSzczegolyPolowania" }, { "id_book", itm.Type}
			};

			try
			{
				byte[] response = wc.UploadValues(address, "POST", param);
				var jsonData = Encoding.UTF8.GetString(response);
				dynamic data = Newtonsoft.Json.Linq.JObject.Parse(jsonData);

				StringBuilder sb = new StringBuilder();
				if (data.status == "OK")
				{
					try
					{
						// Each entry in tab becomes one line such as "deer - 2szt.". A missing or
						// malformed tab falls into the catch, which clears the species text.
						foreach (var tb in data.tab)
						{
							sb.Append(tb.animals + " - " + tb.ilosc + "szt." + Environment.NewLine);
						}

						gatunek.Text = sb.ToString();
						dewizowe = data.tab[0].dewizowe;
					}
					catch
					{
						gatunek.Text = string.Empty;

					}
				}

                var param2 = new System.Collections.Specialized.NameValueCollection { 
				{ "method", "EdytujPolowanie" }, { "id_book", itm.Type }};

                byte[] response2 = wc.UploadValues(address, "POST", param2);
				var jsonData2 = Encoding.UTF8.GetString(response2);
				dynamic data2 = Newtonsoft.Json.Linq.JObject.Parse(jsonData2);

				if (data2.status == "OK")
				{
					// These values replace any from the first call. dewizowe is overwritten by the
					// second response whenever it succeeds.
					edycjaWpisu = data2.tab[0].EdycjaWpisu;
					dewizowe = data2.tab[0].dewizowe;
					phone = data2.tab[0].telefon;
					str_end_pol = data2.tab[0].str_end_pol;
					anulowano = data2.tab[0].anulowano;
					nrOdstrz = data2.tab[0].nr_odst;
				}

				// phone is a page field, so if the second request fails the buttons follow
				// whatever phone value was already held.
				if(string.IsNullOrEmpty(phone))
				{
					call.IsEnabled = false;
                    sms.IsEnabled = false;
                    call.BackgroundColor = Colors.Transparent;
                    sms.BackgroundColor = Colors.Transparent;
                    call.ImageSource = "phoner";
                    sms.ImageSource = "smsr";
				}
				else
				{
					call.IsEnabled = true;
                    sms.IsEnabled = true;
                    call.ImageSource = "phone";
                    sms.ImageSource = "sms";
                }
            }
            catch
			{
				// The alert is not awaited, so the handler carries on and fills the overlay with
				// whatever values were set.
				DisplayAlert("Błąd", "Niepowodzenie autoryzacji - sprawdź internet.", "OK");
			}
		}

		// Edit shows only when the end value is later than server time minus time_change, the
		// record is not cancelled ("T") and wpis is "1". For example, with a server time of 1000,
		// time_change of 300 and str_end_pol of 800, 800 > 700 makes Edit visible.
		if (str_end_pol > long.Parse(await App.ApiService.GetTime()) - time_change && anulowano != "T" && wpis == "1") {
			Edit.IsVisible = true;
        } else {
			Edit.IsVisible = false;
        }

		// When edycjaWpisu is "1", Edit is hidden unless the current login appears, ignoring case,
		// in the record's Name or Login.
		if (edycjaWpisu == "1" && !itm.Name.ToLower().Contains(Elmevo.Constants.Settings.Login.ToLower()) && !itm.Login.ToLower().Contains(Elmevo.Constants.Settings.Login.ToLower())) {
            Edit.IsVisible = false;
        }

		name.Text = itm.Name;
		ilosc_strzalow.Text = itm.Shot_Counter;
		miejsce.Text = itm.Place;
		uwagi.Text = itm.Comments;

        edit = new Edit();
        edit.StartDate = Convert.ToDateTime(itm.Start_data);
        edit.Book = itm.Type;
        edit.Name = itm.Name;
        edit.Date = itm.Date_End;
        if (itm.Hour_End.Hours.ToString() == "24")
        {
            edit.Hour = new TimeSpan(0, itm.Hour_End.Minutes, 0);
        }
        else
        {
            edit.Hour = itm.Hour_End;
        }
        edit.Comments = itm.Comments;
        edit.Shoots = itm.Shot_Counter;
        edit.Miejsce_Pol = itm.Miejsce_Pol;
        edit.Nazwa_Low_Miejsce = itm.Nazwa_Low_Miejsce;

        if (uwagi.Text == string.Empty)
			s4.IsVisible = false;
		else
			s4.IsVisible = true;

		// The Animals and Exhunting flags are strings that reflect only whether the species text
		// and dewizowe are empty.
		if (gatunek.Text == string.Empty)
			edit.Animals = "Nie";
		else
			edit.Animals = "Tak";

		if (dewizowe == string.Empty)
			edit.Exhunting = "False";
		else
			edit.Exhunting = "True";

		overlay.IsVisible = true;

		// With no species, the species sections hide, the overlay shrinks to 250 and the list gets
		// a minimum height of 230. Otherwise the overlay is 440 and the list minimum is 110.
		if (gatunek.Text == string.Empty)
		{
			s1.IsVisible = false;
			s3.IsVisible = false;
			overlay_layout.HeightRequest = 250;
			listViewx.MinimumHeightRequest = 230;
		}
		else
		{
			s1.IsVisible = true;
			s3.IsVisible = true;
			overlay_layout.HeightRequest = 440;
			listViewx.MinimumHeightRequest = 110;
		}
	}
}
