/*
 * Handlers for the hunt list page: buttons open the new entry, map entry and edit pages, the
 * pickers reload the hunt list, and phone reaches the dialer or SMS composer.
 */
using Microsoft.Maui.Storage;
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Newtonsoft.Json;


namespace GardaNor;

public partial class Ewidencja
{
    private async void Nowy_Wpis_Clicked(object sender, EventArgs e)
    {
        // Both keys are reset to empty strings before the page is pushed, so values from earlier
        // use are not left in them.
        Preferences.Default.Set<string>("odst", string.Empty);
        Preferences.Default.Set<string>("name1", string.Empty);
        await Navigation.PushAsync(new Nowy_Wpis());
    }
    private void Nowy_Wpis_Mapy_Clicked(object sender, EventArgs e)
    {
        Navigation.PushAsync(new Wpis_Mapy());
    }

    private void District_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The district is saved first, then the hunt-picker handler is reused to reload under its
        // current filter.
        selected_district = district.SelectedItem.ToString();
        Hunts_SelectedIndexChangedAsync(sender, e);
    }

    private async void Hunts_SelectedIndexChangedAsync(object sender, EventArgs e)
    {
        // "Wszystkie" loads all hunts of the district, any other entry only the current ones.
        if (hunts.Items[hunts.SelectedIndex] == "Wszystkie")
            await GetAsync();
        else
            await GetNowAsync();
    }

    private async void Edit_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new Edycja(edit.StartDate, nrOdstrz) { BindingContext = edit });
    }

    private void call_Clicked(object sender, EventArgs e)
    {
        PhoneDialer.Default.Open(phone);
    }

    private async void sms_Clicked(object sender, EventArgs e)
    {
        // The message starts with an empty body, addressed to the same number the call button
        // dials.
        await Sms.Default.ComposeAsync(new SmsMessage("", phone));
    }
}
