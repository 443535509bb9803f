/*
 * Three button handlers post form values to the API at address with a WebClient: one signs the
 * logged-in hunter up for the group hunt identified by id, one signs up a named guest, and one
 * removes the hunter's sign-up. Each request carries a method name plus selected_district, login
 * and id. The two sign-up handlers also send dog and beater counts and four breed, nickname and
 * beater fields, read from separate sets of entries. After a reply with status "OK", or after any
 * delete request that does not throw, the handler awaits GetAsync and then hides the overlay, the
 * list and both confirmation panels.
 */
using System;
using System.Net;
using System.Collections.Specialized;
using Microsoft.Maui.Controls;
using Newtonsoft.Json.Linq;

namespace GardaNor;

public partial class Polowania : ContentPage {

    async void OKJeden_Clicked(object sender, EventArgs e)
    {
        try
        {
		    using (var wb = new WebClient())
		    {
		        // Assigning through the indexer replaces any earlier value for a key, so each
		        // field is sent once. Entries are read exactly as they stand, with no trimming or
		        // checks.
		        var data = new NameValueCollection();
                data["method"] = "ZapiszMysliwego";
                data["nr_obw"] = selected_district;
                data["login"] = login;
                data["data_polowania"] = data_polowania;
                data["id_polowaniazbiorowego"] = id;
                data["IloscPsow"] = iloscpsow.Text;
                data["IloscNaganiaczy"] = iloscnaganiaczy.Text;
                data["Rasa1"] = rasa1.Text;
                data["Rasa2"] = rasa2.Text;
                data["Rasa3"] = rasa3.Text;
                data["Rasa4"] = rasa4.Text;
                data["Przydomek1"] = przydomek1.Text;
                data["Przydomek2"] = przydomek2.Text;
                data["Przydomek3"] = przydomek3.Text;
                data["Przydomek4"] = przydomek4.Text;
                data["Naganiacz1"] = naganiacz1.Text;
                data["Naganiacz2"] = naganiacz2.Text;
                data["Naganiacz3"] = naganiacz3.Text;
                data["Naganiacz4"] = naganiacz4.Text;
	    
			    // Any network, HTTP or JSON failure, also of the reload, lands in the catch below,
			    // which hides the loading layout and shows the API alert. A reply whose status is
			    // not "OK" changes nothing and shows no message.
			    var response = await wb.UploadValuesTaskAsync(address, "POST", data);
    		
                // The reply bytes are decoded as UTF-8 and must parse as a JSON object, or
                // JObject.Parse throws into the catch. Status is read dynamically and compared
                // with the string "OK".
                dynamic json = JObject.Parse(System.Text.Encoding.UTF8.GetString(response));
                        if (json.status == "OK")
                        {
                            // The reload is awaited before the panels are hidden, so they stay on
                            // screen until GetAsync completes. If the reload throws, they stay
                            // open and the catch runs.
                            await GetAsync();
                            overlay.IsVisible = false;
                            wykaz.IsVisible = false;
                            potwierdzenieJeden.IsVisible = false;
                            potwierdzenieGosc.IsVisible = false;

                        }
		    }
        }
        catch
        {
            // Loading_Layout is hidden only on this failure path; the success path leaves it
            // unchanged.
            Loading_Layout.IsVisible = false;
            await DisplayAlert("Plan polowań", "Brak dostępu do API", "OK");
        }
        
    }

    /// <summary>
    /// Same request as OKJeden_Clicked, but with method ZapiszGoscia, the guest's name, and values
    /// taken from the entries whose names end in h.
    /// </summary>
    async void OKGosc_Clicked(object sender, EventArgs e)
    {
        try
        {
            // The guest name must be longer than four characters: "Jan K" (5) is sent, while "Jan"
            // (3) gets the name-required alert. A null Text throws here and reaches the outer
            // catch, which shows the same alert.
            if (gosc.Text.Length > 4)
            {
                // Network, HTTP and JSON errors are caught by the inner catch and marked in
                // failed. The API alert is shown after that catch, so these errors never reach the
                // outer name-required message.
                int failed=0;
                try
                {
                    using (var wb = new WebClient())
                    {
                        var data = new NameValueCollection();
                        data["method"] = "ZapiszGoscia";
                        data["nr_obw"] = selected_district;
                        data["login"] = login;
                        data["imie_nazwisko_goscia"] = gosc.Text;
                        data["data_polowania"] = data_polowania;
                        data["id_polowaniazbiorowego"] = id;
                        data["IloscPsow"] = iloscpsowh.Text;
                        data["IloscNaganiaczy"] = iloscnaganiaczyh.Text;
                        data["Rasa1"] = rasa1h.Text;
                        data["Rasa2"] = rasa2h.Text;
                        data["Rasa3"] = rasa3h.Text;
                        data["Rasa4"] = rasa4h.Text;
                        data["Przydomek1"] = przydomek1h.Text;
                        data["Przydomek2"] = przydomek2h.Text;
                        data["Przydomek3"] = przydomek3h.Text;
                        data["Przydomek4"] = przydomek4h.Text;
                        data["Naganiacz1"] = naganiacz1h.Text;
                        data["Naganiacz2"] = naganiacz2h.Text;
                        data["Naganiacz3"] = naganiacz3h.Text;
                        data["Naganiacz4"] = naganiacz4h.Text;

                        var response = await wb.UploadValuesTaskAsync(address, "POST", data);

                        dynamic json = JObject.Parse(System.Text.Encoding.UTF8.GetString(response));
                        if (json.status == "OK")
                        {
                            await GetAsync();
                            overlay.IsVisible = false;
                            wykaz.IsVisible = false;
                            potwierdzenieJeden.IsVisible = false;
                            potwierdzenieGosc.IsVisible = false;

                        }
                    }
                }
                catch
                {
                    failed = 1;
                    Loading_Layout.IsVisible = false;
                }
                // The API alert is awaited inside the outer try. If showing it throws, the outer
                // catch shows the name-required alert instead.
                if (failed == 1)
                    await DisplayAlert("Plan polowań zbiorowych", "Brak dostępu do API", "OK");
            }
            else
            {
                await DisplayAlert("Plan polowań zbiorowych", "Nazwisko i imię gościa jest wymagane.", "OK");
            }

        }
        catch
        {
            await DisplayAlert("Plan polowań zbiorowych", "Nazwisko i imię gościa jest wymagane.", "OK");
        }
    }

    async void delete_Clicked(object sender, EventArgs e)
    {
        try
        {
            using (var wb = new WebClient())
            {
                var data = new NameValueCollection();
                // Only district, login and hunt id identify the sign-up to remove; no guest name
                // is sent.
                data["method"] = "KasujMysliwego";
                data["nr_obw"] = selected_district;
                data["login"] = login;
                data["id_polowaniazbiorowego"] = id;


                // The reply body is ignored. Only an exception, such as a WebException for an
                // error HTTP status, keeps the list from being reloaded.
                await wb.UploadValuesTaskAsync(address, "POST", data);



                await GetAsync();
                overlay.IsVisible = false;
                wykaz.IsVisible = false;
                potwierdzenieJeden.IsVisible = false;
                potwierdzenieGosc.IsVisible = false;
            }
        }
        catch
        {
            Loading_Layout.IsVisible = false;
            await DisplayAlert("Plan polowań zbiorowych", "Brak dostępu do API", "OK");
        }
        
    }
}
